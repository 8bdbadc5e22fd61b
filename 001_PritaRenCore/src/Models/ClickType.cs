namespace PritaRen.Core.Models
{
    /// <summary>
    /// Maps our 300 series Button presses as an enumeration giving us meaningful
    /// vocabulary to work with.
    /// </summary>
    public enum ClickType : int
    {
        /// <summary>
        /// Implicit values run from 0 to 3.
        /// </summary>
        Press = 0,
        Release,
        Trim,
        Center,
        Click = 4,
        ShortClick = Click,
        LongClick = 6,
    }
}
