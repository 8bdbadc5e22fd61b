using PritaRen.Core;
using System;
using System.Runtime.InteropServices;

namespace PritaRen.UI
{
    /// <summary>
    /// Specific to MvvmCross.  Needed to send data to registered listeners.  Must be
    /// a struct in order to marshal properly.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 5)]
    [Serializable]
    public struct TrimEvent
    {
        public ECPSIDS SwitchID;
        public sbyte Direction;
        public short UpdatedValue;
        public sbyte UpdatedPercent;
    }
}
