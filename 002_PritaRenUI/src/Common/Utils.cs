using System.Linq;
using Android.App;
using Android.Bluetooth;
using Android.Net.Wifi;
using Java.IO;
using MvvmCross.Platform;
using PritaRen.Core.Services;

namespace PritaRen.UI.Common
{
    /// <summary>
    /// Small static helpers for radio, Wi-Fi, Bluetooth and removable storage state.
    /// </summary>
    public class Utils
    {
        /// <summary>
        /// The radio's state as the app last set it; the CP starts with it on.
        /// </summary>
        private static bool _rfEnabled = true;

        public static bool IsRFEnabled()
        {
            return _rfEnabled;
        }

        public static void SetRFEnable(bool enabled)
        {
            var cp = Mvx.Resolve<ICPService>();
            if (enabled)
                cp.EnableRadio();
            else
                cp.DisableRadio();
            _rfEnabled = enabled;
        }

        public static bool IsWifiEnabled()
        {
            return ((WifiManager)Application.Context.GetSystemService(Android.Content.Context.WifiService)).IsWifiEnabled;
        }

        public static void SetWiFiEnable(bool enabled)
        {
            ((WifiManager)Application.Context.GetSystemService(Android.Content.Context.WifiService)).SetWifiEnabled(enabled);
        }

        public static bool IsBluetoothEnabled()
        {
            // DefaultAdapter is null on a device without Bluetooth, so this call and
            // SetBluetoothEnable need Bluetooth hardware.
            return BluetoothAdapter.DefaultAdapter.IsEnabled;
        }

        public static void SetBluetoothEnable(bool enabled)
        {
            var adapter = BluetoothAdapter.DefaultAdapter;
            if (enabled)
                adapter.Enable();
            else
                adapter.Disable();
        }

        /// <summary>
        /// True only when the app has more than one external files directory, taking any entry
        /// after the first as removable storage; an unmounted volume gives a null entry.
        /// </summary>
        public static bool IsSDCardPresent()
        {
            File[] fileDirs = Application.Context.GetExternalFilesDirs(null);

            if (((1 < fileDirs.Count()) && fileDirs.Skip(1).Any(d => d != null)))
            {
                // Looking for a second storage device, because the firt one is the internal storage.
                return true;
            }

            return false;
        }
    }
}
