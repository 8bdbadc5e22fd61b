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
    public struct TelemetryRawEvent
    {
        public byte ID;
        public byte SecondaryID;
        public byte Byte2;
        public byte Byte3;
        public byte Byte4;
        public byte Byte5;
        public byte Byte6;
        public byte Byte7;
        public byte Byte8;
        public byte Byte9;
        public byte Byte10;
        public byte Byte11;
        public byte Byte12;
        public byte Byte13;
        public byte Byte14;
        public byte Byte15;
    };
}
