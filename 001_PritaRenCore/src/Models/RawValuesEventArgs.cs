/*
 * Event data carrying an array of unsigned 16-bit values, stored as given without copying.
 */
using System;

namespace PritaRen.Core.Models
{
    public class RawValuesEventArgs : EventArgs
    {
        public RawValuesEventArgs(ushort[] values)
        {
            RawValues = values;
        }

        public ushort[] RawValues { get; set; }
    }
}
