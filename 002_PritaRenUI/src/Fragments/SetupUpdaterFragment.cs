/*
 * Shows the CP firmware version and opens the updater. The update button's click handler is
 * attached once when the view is created and starts UpdaterActivity. The version label is filled
 * on every resume from ICPService, so coming back from the updater shows the version read at that
 * moment.
 */
using System;
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.FullFragging.Fragments;
using MvvmCross.Droid.Shared.Attributes;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Common;
using PritaRen.UI.Views;
using MvvmCross.Platform;
using PritaRen.Core.Services;
using PritaRen.UI.Activities;
using Android.Runtime;

namespace PritaRen.UI.Fragments
{
    [MvxFragment(typeof(MainViewModel), Resource.Id.content_frame)]
    [Register("pritaren.ui.fragments.SetupUpdaterFragment")]
    public class SetupUpdaterFragment : PritaRenFragmentBase<SetupUpdaterViewModel>
    {
        private Button _cpUpdateButton;
        private TextView _cpVersionLabel;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            MainView = this.BindingInflate(Resource.Layout.fragment_setup_updater, null);

            _cpUpdateButton = MainView.FindViewById<Button>(Resource.Id.cp_updatebutton);
            _cpVersionLabel = MainView.FindViewById<TextView>(Resource.Id.titlebar_version);
            _cpUpdateButton.Click += OnCpUpdateButtonClicked;

            return MainView;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
        }

        public override void OnResume()
        {
            base.OnResume();

            // Show current version
            var cpVersion = Mvx.Resolve<ICPService>().GetVersionData();
            // Minor and build are padded to two digits: major 2, minor 5 and build 7 give CP
            // Version: 2.05.07.
            _cpVersionLabel.Text = (String.Format("CP Version: {0}.{1:D2}.{2:D2}",
                cpVersion.FirmwareMajor,
                cpVersion.FirmwareMinor,
                cpVersion.FirmwareBuild));
        }

        private void OnCpUpdateButtonClicked(object sender, EventArgs args)
        {
            // Starts the updater as a separate activity from the hosting activity.
            this.Activity.StartActivity(typeof(UpdaterActivity));
        }
    }
}
