/*
 * Flag set of trim control kinds; values can be combined bitwise.
 */
using System;

namespace PritaRen.UI.Views
{
    [Flags]
    public enum TrimmerTypes
    {
        Trimmers = 1,
        Buttons = 2,
        Switch = 4,
        Knob = 8,
        All = 128
    }
}
