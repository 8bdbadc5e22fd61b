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
    public struct TelemetryQosEvent
    {
        public byte ID;
        public byte SecondaryID;
        public ushort A;
        public ushort B;
        public ushort L;
        public ushort R;
        public ushort F;
        public ushort H;
        public ushort ReceiverVoltage;
    }
}
