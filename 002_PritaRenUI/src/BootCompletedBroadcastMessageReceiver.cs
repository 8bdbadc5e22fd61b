/*
 * On the boot-completed broadcast, shows a toast and launches the splash screen activity, unless
 * the splash screen reports it has already started, in which case it only logs.
 */
using System;
using Android.App;
using Android.Content;
using Android.Widget;  

namespace PritaRen.UI
{
    [BroadcastReceiver]
    [IntentFilter(new[] { "android.intent.action.BOOT_COMPLETED" }, Priority = 1000)]
    class BootCompletedBroadcastMessageReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            if (intent.Action == "android.intent.action.BOOT_COMPLETED")
            {
                if (!SplashScreenActivity.IsSplashStarted)
                {
                    Toast.MakeText(context, "Starting PritaRen", ToastLength.Long).Show();
                    var splashIntent = new Intent(context, typeof(SplashScreenActivity));
                    // A start from a receiver's context has no activity task to join, so Android
                    // requires the NewTask flag here.
                    splashIntent.AddFlags(ActivityFlags.NewTask);
                    context.StartActivity(splashIntent);
                }
                else
                    System.Console.WriteLine("Syvania PritaRen - Already Started");
            }
        }
    }
}
