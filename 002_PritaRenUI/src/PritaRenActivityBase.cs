/*
 * Supplies the lifecycle plumbing shared by the app's MvvmCross activities. App and
 * IMessageService are resolved in OnCreate, each lifecycle step is forwarded to App, and the view
 * model is told when it is shown and hidden. OnResume also records the activity as
 * PritaRenActivityManager.CurrentActivity. A partial wake lock created in OnCreate is held briefly
 * in OnStop while settings persistence is announced.
 */
using Android.App;
using Android.Views;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Core.Platform;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.FullFragging.Caching;
using MvvmCross.Droid.Shared.Caching;
using MvvmCross.Platform;
using PritaRen.Core;
using PritaRen.Core.Services;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Common;
using PritaRen.UI.Dialogs;
using System;

namespace PritaRen.UI
{

    /// <summary>
    /// Base for every PritaRen screen: it keeps the display on while shown and reports each
    /// lifecycle step to App.
    /// </summary>
    public abstract class PritaRenActivityBase<TViewModel> : MvxCachingFragmentActivity<TViewModel> where TViewModel : PritaRenViewModel
    {
        private App _app;
        private Android.OS.PowerManager.WakeLock _wakeLock;
        private IMessageService _messageSvc;

        /// <summary>
        /// Error dialog that finishes the activity on any dismissal, whatever result it carries.
        /// </summary>
        protected void ShowCPError()
        {
            var yesNoFragment = new DialogYesNoFragment()
            {
                YesButtonText = Resource.String.dialog_error_ok,
                Message = Resource.String.rectype_cp_error_body,
            };

            yesNoFragment.Dismissed += new Action<DialogResultEventArgs>((_) => { this.Finish(); });
            yesNoFragment.Show(this.FragmentManager, "Error");
        }
 

        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            _app = Mvx.Resolve<App>();
            _messageSvc = Mvx.Resolve<IMessageService>();

            // KeepScreenOn keeps the display on while this window is visible; the partial wake
            // lock is only created here, not acquired.
            this.Window.AddFlags(WindowManagerFlags.KeepScreenOn);
            var powerManager = (Android.OS.PowerManager) GetSystemService(Android.Content.Context.PowerService);
            _wakeLock = powerManager.NewWakeLock(Android.OS.WakeLockFlags.Partial, "PritaRen");
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            _app.NotifyAppStateChanged(this, AppStateEventType.Destroy);
        }

        protected override void OnStart()
        {
            base.OnStart();
            _app.NotifyAppStateChanged(this, AppStateEventType.Start);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // OnViewShowing here and OnViewHiding in OnPause bracket the time the screen is in the
            // foreground.
            this.ViewModel.OnViewShowing();
            _app.NotifyAppStateChanged(this, AppStateEventType.Resume);
            PritaRenActivityManager.CurrentActivity = this;
        }

        protected override void OnPause()
        {
            base.OnPause();
            this.ViewModel.OnViewHiding();
            _app.NotifyAppStateChanged(this, AppStateEventType.Paused);
        }

        protected override void OnStop()
        {
            base.OnStop();
            _app.NotifyAppStateChanged(this, AppStateEventType.Stop);
            // Acquire(1000) keeps the CPU awake for at most one second and then releases itself,
            // covering the SettingsPersistedMessage publish that follows.
            _wakeLock.Acquire(1000);
            _messageSvc.Publish(new SettingsPersistedMessage());
        }

        protected override void OnUserLeaveHint()
        {
            base.OnUserLeaveHint();
            _app.NotifyAppStateChanged(this, AppStateEventType.UserLeaveHint);
        }

        /// <summary>
        /// Every cached-fragment navigation replaces both the fragment and its view model.
        /// </summary>
        protected override FragmentReplaceMode ShouldReplaceCurrentFragment(IMvxCachedFragmentInfo newFragment, IMvxCachedFragmentInfo currentFragment, Android.OS.Bundle replacementBundle)
        {
            return FragmentReplaceMode.ReplaceFragmentAndViewModel;
        }
    }
}
