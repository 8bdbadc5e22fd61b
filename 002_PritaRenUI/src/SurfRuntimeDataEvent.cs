using System;
using System.Runtime.InteropServices;

namespace PritaRen.UI
{
    /// <summary>
    /// Specific to MvvmCross.  Needed to send data to registered listeners.  Must be
    /// a struct in order to marshal properly.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 38)]
    [Serializable]
    public struct SurfRuntimeDataEvent
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16, ArraySubType = UnmanagedType.U2)]
        public ushort[] ChannelData;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3, ArraySubType = UnmanagedType.I2)]
        public short[] OutputValue;
    }
}
