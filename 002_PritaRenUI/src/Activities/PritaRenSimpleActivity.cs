/*
 * Base activity that keeps the screen awake and in sticky immersive full-screen mode. OnResume
 * sets the flags on this window and listens for system-UI changes. When a change leaves the
 * navigation bar visible, the flags are reapplied half a second later to the activity
 * PritaRenActivityManager reports as current.
 */
using Android.App;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using System;


namespace PritaRen.UI.Activities
{
    public class PritaRenSimpleActivity : FragmentActivity, View.IOnSystemUiVisibilityChangeListener
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Created with the activity, so posted callbacks run on the looper of the thread that
        /// constructs it.
        /// </summary>
        Android.OS.Handler _Handler = new Android.OS.Handler();

        protected override void OnResume()
        {
            base.OnResume();

            // Set the IMMERSIVE flag.
            // Set the content to appear under the system bars so that the content
            // doesn't resize when the system bars hide and show.
            var decorView = Window.DecorView;
            var newUiOptions = (int)(SystemUiFlags.ImmersiveSticky | SystemUiFlags.LayoutFullscreen | SystemUiFlags.LayoutHideNavigation | SystemUiFlags.LayoutStable | SystemUiFlags.Fullscreen | SystemUiFlags.HideNavigation);
            decorView.SystemUiVisibility = (Android.Views.StatusBarVisibility)newUiOptions;
            decorView.SetOnSystemUiVisibilityChangeListener(this);
            // KeepScreenOn holds the display awake only while this window is shown.
            this.Window.AddFlags(Android.Views.WindowManagerFlags.KeepScreenOn);
        }

        public void OnSystemUiVisibilityChange(StatusBarVisibility visibility)
        {
            try
            {
                // A clear HideNavigation bit means the bars are visible again, and only then is a
                // reapply scheduled.
                if ((((int)visibility) & (int)Android.Views.SystemUiFlags.HideNavigation) == 0)
                {
                    _Handler.PostDelayed(UpdateDecorSettings, 500);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("On System Visibility Change" + e.Message);
            }


        }

        /// <summary>
        /// Static, so it holds no reference to the activity that scheduled it. It reapplies the
        /// same flags to whichever activity is current when it runs, skipping null, finishing or
        /// windowless ones, and logs any exception instead of throwing.
        /// </summary>
        static void UpdateDecorSettings()
        {
            try
            {
                if (Common.PritaRenActivityManager.CurrentActivity != null &&
                    !Common.PritaRenActivityManager.CurrentActivity.IsFinishing &&
                    Common.PritaRenActivityManager.CurrentActivity.Window != null)
                {
                    Android.Views.View decorView = Common.PritaRenActivityManager.CurrentActivity.Window.DecorView;

                    if (decorView != null)
                    {
                        var newUiOptions = (int)(SystemUiFlags.ImmersiveSticky | SystemUiFlags.LayoutFullscreen | SystemUiFlags.LayoutHideNavigation | SystemUiFlags.LayoutStable | SystemUiFlags.Fullscreen | SystemUiFlags.HideNavigation);
                        decorView.SystemUiVisibility = (StatusBarVisibility)newUiOptions;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("UpdateDecorSettings: " + ex.Message);
            }
        }

        public override bool DispatchTouchEvent(MotionEvent ev)
        {
            return base.DispatchTouchEvent(ev);
        }

        protected override void OnStop()
        {
            base.OnStop();
        }

        protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Android.Content.Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

        }
    }
}
