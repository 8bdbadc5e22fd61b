/*
 * Carries the received model JSON out of the dialog when the receiver presses OK.
 */
using Android.Bluetooth;
using Java.Util;

namespace PritaRen.UI.Dialogs
{
    public class DialogBluetoothFragmentEventArgs : DialogResultEventArgs
    {
        public string modelJSON { get; set; }
    }
}
