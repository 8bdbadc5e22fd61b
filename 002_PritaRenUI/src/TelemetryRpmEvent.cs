using System;
using System.Runtime.InteropServices;

namespace PritaRen.UI
{
    /// <summary>
    /// Specific to MvvmCross.  Needed to send data to registered listeners.  Must be
    /// a struct in order to marshal properly.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    [Serializable]
    public struct TelemetryRpmEvent
    {
        public byte ID;
        public byte SecondaryID;
        public ushort Microseconds;
        public ushort FlightPackVolts;
        public short Temperature;
    }
}
