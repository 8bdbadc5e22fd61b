using System;
using System.Runtime.InteropServices;
using PritaRen.Core;

namespace PritaRen.UI
{
    /// <summary>
    /// Specific to MvvmCross.  Needed to send data to registered listeners.  Must be
    /// a struct in order to marshal properly.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 2)]
    [Serializable]
    public struct ButtonEvent
    {
        public ECPSIDS SwitchID;
        public byte Position;
    }
}
