using System;

namespace PritaRen.Core.Models
{
    /// <summary>
    /// Which control of the transmitter was used, and how.
    /// </summary>
    public class ClickEventArgs : EventArgs
    {
        public ClickType ClickType { get; set; }

        public Trimmer Trimmer { get; set; }
    }
}
