using System.ComponentModel;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.FullFragging.Fragments;
using PritaRen.Core.ViewModels;
using Android.App;
using MvvmCross.Droid.Shared.Attributes;
using PritaRen.UI.Views;

namespace PritaRen.UI.Fragments
{
    [MvxFragment(typeof(MainViewModel), Resource.Id.content_frame)]
    [Android.Runtime.Register("pritaren.ui.fragments.SetupTextGenFragment")]
    public class SetupTextGenFragment : PritaRenFragmentBase<SetupTextGenViewModel>
    {
        private Heading _heading;
        private TextView _lblLine1;
        private TextView _lblLine2;
        private TextView _lblLine3;
        private TextView _lblLine4;
        private TextView _lblLine5;
        private TextView _lblLine6;
        private TextView _lblLine7;
        private TextView _lblLine8;
        private TextView _lblLine9;
        private TextView _lblLine10;
        private TextView _lblLine11;
        private TextView _lblLine12;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            MainView = this.BindingInflate(Resource.Layout.fragment_setup_textgen, null);
            FindControls(MainView);
            return MainView;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
        }


        protected void FindControls(View view)
        {
            _heading = view.FindViewById<Heading>(Resource.Id.setup_scanparams_heading);
            _lblLine1 = view.FindViewById<TextView>(Resource.Id.scanparams_line1);
            _lblLine2 = view.FindViewById<TextView>(Resource.Id.scanparams_line2);
            _lblLine3 = view.FindViewById<TextView>(Resource.Id.scanparams_line3);
            _lblLine4 = view.FindViewById<TextView>(Resource.Id.scanparams_line4);
            _lblLine5 = view.FindViewById<TextView>(Resource.Id.scanparams_line5);
            _lblLine6 = view.FindViewById<TextView>(Resource.Id.scanparams_line6);
            _lblLine7 = view.FindViewById<TextView>(Resource.Id.scanparams_line7);
            _lblLine8 = view.FindViewById<TextView>(Resource.Id.scanparams_line8);
            _lblLine9 = view.FindViewById<TextView>(Resource.Id.scanparams_line9);
            _lblLine10 = view.FindViewById<TextView>(Resource.Id.scanparams_line10);
            _lblLine11 = view.FindViewById<TextView>(Resource.Id.scanparams_line11);
            _lblLine12 = view.FindViewById<TextView>(Resource.Id.scanparams_line12);
        }

        public override void OnResume()
        {
            base.OnResume();
            // Refreshes at once, so text that changed while paused appears before the next
            // notification.
            UpdateUI();
            // Removing before adding keeps a single subscription of this handler even if OnResume
            // runs twice without OnPause in between.
            ViewModel.MonitorStatus.TextGenPropertyChanged -= OnTextGenUpdate;
            ViewModel.MonitorStatus.TextGenPropertyChanged += OnTextGenUpdate;
        }

        public override void OnPause()
        {
            base.OnPause();
            ViewModel.MonitorStatus.TextGenPropertyChanged -= OnTextGenUpdate;
        }


        /// <summary>
        /// The flag is cleared right after Post returns, so it only rejects a notification raised
        /// while Post itself is running; the posted UpdateUI runs later and is not covered by it.
        /// </summary>
        private bool _isInEvent = false;
        private void OnTextGenUpdate(object sender, PropertyChangedEventArgs e)
        {
            if (_isInEvent)
            {
                return;
            }
            _isInEvent = true;
            // Post queues the work and returns; several quick notifications each queue their own
            // UpdateUI, and every one rereads all lines.
            Android.App.Application.SynchronizationContext.Post((_) =>
            {
                UpdateUI();
            }, null);
            _isInEvent = false;
        }

        /// <summary>
        /// Called directly from OnResume and through the posted callback. It reads TextGenData once
        /// per line and sets view properties, so it has to run on the UI thread.
        /// </summary>
        protected void UpdateUI()
        {
            // Update display
            _heading.Title = ViewModel.MonitorStatus.TextGenData.Line(0);
            _lblLine1.Text = ViewModel.MonitorStatus.TextGenData.Line(1);
            _lblLine2.Text = ViewModel.MonitorStatus.TextGenData.Line(2);
            _lblLine3.Text = ViewModel.MonitorStatus.TextGenData.Line(3);
            _lblLine4.Text = ViewModel.MonitorStatus.TextGenData.Line(4);
            _lblLine5.Text = ViewModel.MonitorStatus.TextGenData.Line(5);
            _lblLine6.Text = ViewModel.MonitorStatus.TextGenData.Line(6);
            _lblLine7.Text = ViewModel.MonitorStatus.TextGenData.Line(7);
            _lblLine8.Text = ViewModel.MonitorStatus.TextGenData.Line(8);
            _lblLine9.Text = ViewModel.MonitorStatus.TextGenData.Line(9);
            _lblLine10.Text = ViewModel.MonitorStatus.TextGenData.Line(10);
            _lblLine11.Text = ViewModel.MonitorStatus.TextGenData.Line(11);
            _lblLine12.Text = ViewModel.MonitorStatus.TextGenData.Line(12);
        }
    }
}
