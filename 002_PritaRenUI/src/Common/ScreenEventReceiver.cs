/*
 * Broadcast receiver that tracks whether the screen is on. It assumes on until a screen-off
 * broadcast arrives and ignores any other action.
 */
using Android.Content;

namespace PritaRen.UI.Common
{
    class ScreenEventReceiver : BroadcastReceiver
    {
        public bool WasScreenOn { get; set; } = true;

        public override void OnReceive(Context context, Intent intent)
        {
            if (intent.Action == Intent.ActionScreenOff)
            {
                WasScreenOn = false;
            }
            else if (intent.Action == Intent.ActionScreenOn)
            {
                WasScreenOn = true;
            }
        }
    }
}
