/*
 * Throttle and brake setup page built on the shared channel-group layout.
 * ChannelGroupCurveViewHelper drives the curve, using labels whose first entry is replaced by the
 * brake string. Input monitoring is switched on while the view exists and off in OnDestroyView.
 * The AWD and idle-up sections appear only for models with dual electric motors or gas/nitro
 * power.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Shared.Attributes;
using MvvmCross.Platform;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Common;
using PritaRen.UI.Views;

namespace PritaRen.UI.Fragments
{
    [MvxFragment(typeof(MainViewModel), Resource.Id.content_frame, false)]
    [Register("pritaren.ui.fragments.SetupThrottleBrakeFragment")]
    public class SetupThrottleBrakeFragment : PritaRenFragmentBase<SetupThrottleBrakeViewModel>
    {
        private ChannelGroupViewHelper _helper;

        private LinearLayout _awdLayout;
        private LinearLayout _idleUpLayout;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            MainView = this.BindingInflate(Resource.Layout.setup_channel_group, null);

            // The first curve label is replaced with the brake wording from
            // ModelFeatureStringService.
            string[] labels = Resources.GetStringArray(Resource.Array.chanGrpCurveLabels);
            labels[0] = Mvx.Resolve<ModelFeatureStringService>().BrakeString;
            _helper = new ChannelGroupCurveViewHelper(ViewModel, this, MainView, labels);
            // Input values are requested only while this view exists, and OnDestroyView turns the
            // request off again.
            ViewModel.MonitorStatus.InputValuesNeeded = true;

            FormatStrings(MainView);
            SetFeatureLayoutVisibility(MainView);

            return MainView;
        }

        /// <summary>
        /// This code only ever shows these sections and never hides them, so in every other case
        /// the visibility set in the layout applies.
        /// </summary>
        private void SetFeatureLayoutVisibility(View view)
        {
            _awdLayout = view.FindViewById<LinearLayout>(Resource.Id.awdLayout);
            _idleUpLayout = view.FindViewById<LinearLayout>(Resource.Id.idleUpLayout);

            if (ViewModel.CurrentModel.DualElecMotors)
            {
                _awdLayout.Visibility = ViewStates.Visible;
            }

            if (ViewModel.CurrentModel.Power == Core.Models.PowerSystem.GasNitro)
            {
                _idleUpLayout.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Fills the reversing, idle-up heading and slider texts through FormatBrakeString, so they
        /// use the same brake wording as the curve label.
        /// </summary>
        private static void FormatStrings(View view)
        {
            var formatter = Mvx.Resolve<ModelFeatureStringService>();
            view.FindViewById<TextView>(Resource.Id.txtReverseSteeringEnable).Text = formatter.FormatBrakeString(Resource.String.reversing_enable);
            view.FindViewById<Heading>(Resource.Id.txtIdleUpChanLblHeading).Title = formatter.FormatBrakeString(Resource.String.Brake);
            view.FindViewById<Slider>(Resource.Id.sliderIdleUp).Label = formatter.FormatBrakeString(Resource.String.Brake);
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            ViewModel.MonitorStatus.InputValuesNeeded = false;
        }
    }
}
