using System;
using System.Runtime.InteropServices;

namespace PritaRen.UI
{
    /// <summary>
    /// Specific to MvvmCross.  Needed to send data to registered listeners.  Must be
    /// a struct in order to marshal properly.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    [Serializable]
    public struct TelemetryTextGenEvent
    {
        public byte ID;
        public byte SecondaryID;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)]
        public byte[] pkt;
    }
}
