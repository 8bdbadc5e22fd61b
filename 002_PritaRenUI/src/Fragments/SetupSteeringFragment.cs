/*
 * Shows the steering setup screen, plus the AWS controls when the current model's ElecAws flag is
 * set. OnCreateView builds the curve helper, asks the monitor for live input values and finds the
 * AWS layout and both rate sliders. It then drives slider visibility from three sources: the
 * initial mode, property changes on the current drive mode's Steering object, and drive-mode
 * activation from the DriveModeManager. OnDestroyView undoes each subscription and turns the
 * input-value request off.
 */
using System.ComponentModel;
using Android.Text;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.FullFragging.Fragments;
using PritaRen.Core;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Common;
using PritaRen.UI.Views;
using MvvmCross.Droid.Shared.Attributes;
using MvvmCross.Platform;
using PritaRen.Core.Services;
using PritaRen.Core.Models;
using System;

namespace PritaRen.UI.Fragments
{
    [MvxFragment(typeof(MainViewModel), Resource.Id.content_frame)]
    [Android.Runtime.Register("pritaren.ui.fragments.SetupSteeringFragment")]
    public class SetupSteeringFragment : PritaRenFragmentBase<SetupSteeringViewModel>
    {
        //Channel Groups
        private ChannelGroupViewHelper _helper;
        private LinearLayout _awsLayout;
        private Slider _frontRate;
        private Slider _rearRate;
        private DriveModeManager _dmManager;
        private SteeringSettings _awsSteering;
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            MainView = this.BindingInflate(Resource.Layout.fragment_setup_steering, null);

            // Setup curve layout
            var curveNames = this.Resources.GetStringArray(Resource.Array.steering_mode_names);
            _helper = new ChannelGroupCurveViewHelper(this.ViewModel, this, MainView, curveNames);

            // We need input values
            this.ViewModel.MonitorStatus.InputValuesNeeded = true;
            // FindViews must run before ConditionallySetupAws, which writes to the sliders and the
            // AWS layout.
            FindViews(MainView);
            ConditionallySetupAws();
            WireUpAwsMode(MainView);
            WireUpDriveModeChanged();
            return MainView;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // Unhooks from the same Steering object that was hooked earlier, even if the current
            // drive mode has changed since then.
            if (_awsSteering != null)
                _awsSteering.PropertyChanged -= HandleAwsModeChangedEvent;
            ViewModel.MonitorStatus.InputValuesNeeded = false;
            _dmManager.DriveModeActivated -= HandleDriveModeActivated;
        }


        #region Initialiation
        private void ConditionallySetupAws()
        {
            // Without ElecAws the AWS layout keeps its layout-defined visibility and no Steering
            // subscription is made, so _awsSteering stays null.
            if (ViewModel.CurrentModel.ElecAws)
            {
                _frontRate.Label = this.Resources.GetString(Resource.String.setup_steering_front_rate);
                _awsLayout.Visibility = ViewStates.Visible;
                HandleAwsModeChanged(ViewModel.CurrentModel.CurrentDriveMode.Steering.AwsMode);
                _awsSteering = ViewModel.CurrentModel.CurrentDriveMode.Steering;
                _awsSteering.PropertyChanged += HandleAwsModeChangedEvent;
            }
        }

        private void FindViews(View view)
        {
            _awsLayout = view.FindViewById<LinearLayout>(Resource.Id.steering_layout_aws);
            _frontRate = view.FindViewById<Slider>(Resource.Id.steering_aws_front);
            _rearRate = view.FindViewById<Slider>(Resource.Id.steering_aws_rear);
        }

        #region Event Handlers

        void HandleAwsModeChangedEvent(object sender, PropertyChangedEventArgs e)
        {
            // Contains matches any property name holding that text, and the mode is read from the
            // current drive mode rather than from the sender.
            if (e.PropertyName.Contains("AwsMode"))
            {
                HandleAwsModeChanged(ViewModel.CurrentModel.CurrentDriveMode.Steering.AwsMode);
            }
        }

        private void HandleAwsModeChanged(EAWSMode awsMode)
        {
            // Resulting visibility: UseRear shows only the front slider, UseBoth hides both, and
            // every other mode shows both.
            bool showRear = awsMode != EAWSMode.UseRear && awsMode != EAWSMode.UseBoth;
            bool showFront = awsMode != EAWSMode.UseBoth;

            _frontRate.Visibility = showFront ? ViewStates.Visible : ViewStates.Gone;
            _rearRate.Visibility = showRear ? ViewStates.Visible : ViewStates.Gone;

            if (showRear && !showFront)
            {
                // Since the front rate is hidden, adjust rear view positioning
                (_rearRate.LayoutParameters as ViewGroup.MarginLayoutParams).TopMargin = 5;
            }
            else
            {
                // Default spacing back
                (_rearRate.LayoutParameters as ViewGroup.MarginLayoutParams).TopMargin = 15;
            }
        }

        private void WireUpAwsMode(View view)
        {
            var spinner = view.FindViewById<Spinner>(Resource.Id.steering_spinner_mode);
            // Spinner positions come from steering_aws_modes, and position i is treated as the
            // EAWSMode with integer value i, in both directions.
            var adapter = ArrayAdapter.CreateFromResource(spinner.Context, Resource.Array.steering_aws_modes, Resource.Layout.spinner_setup_item);
            adapter.SetDropDownViewResource(Resource.Layout.spinner_setup_dropdown_item);
            spinner.Adapter = adapter;
            // The initial selection comes from Values.AwsMode, while slider visibility follows
            // CurrentDriveMode.Steering.AwsMode.
            spinner.SetSelection((int) this.ViewModel.Values.AwsMode);
            spinner.ItemSelected += (s, e) => ViewModel.Values.AwsMode = (EAWSMode)e.Position;
        }

        private void WireUpDriveModeChanged()
        {
            // Resolved from the MvvmCross container and kept, so OnDestroyView unsubscribes from
            // the same instance.
            _dmManager = Mvx.Resolve<DriveModeManager>();
            _dmManager.DriveModeActivated += HandleDriveModeActivated;
        }

        private void HandleDriveModeActivated(object sender, EventArgs e)
        {
            // Posts to the UI thread before touching views, since the event may be raised on
            // another thread.
            this.Activity.RunOnUiThread(() =>
            {
                // Only visibility is refreshed here; the PropertyChanged subscription is not moved
                // to the newly active mode's Steering object.
                HandleAwsModeChanged(ViewModel.CurrentModel.CurrentDriveMode.Steering.AwsMode);
            });
        }
        #endregion

        #endregion
    }
}
