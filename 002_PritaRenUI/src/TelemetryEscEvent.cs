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
    public struct TelemetryEscEvent
    {
        public byte identifier;
        public byte sID;
        public ushort rpm;
        public ushort voltsInput;
        public ushort tempFET;
        public ushort currentMotor;
        public ushort tempBEC;
        public byte currentBEC;
        public byte voltsBEC;
        public byte throttle;
        public byte powerOut;
    }
}
