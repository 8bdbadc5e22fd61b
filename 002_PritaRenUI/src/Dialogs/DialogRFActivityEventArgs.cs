/*
 * Carries the four switch states that the RF activity dialog sends back along with its result.
 */
namespace PritaRen.UI.Dialogs
{
    public class DialogRFActivityEventArgs : DialogResultEventArgs
    {
        public bool RfEnabled { get; set; }
        public bool ScreenEnabled { get; set; }
        public bool WifiEnabled { get; set; }
        public bool BluetoothEnabled { get; set; }
    }
}
