namespace PritaRen.Core.Models
{
    /// <summary>
    /// SGX has a settings table where an unknown ID where Metric = 1, Imperial US = 0
    /// This is used for temperature settings and whatnot.
    /// </summary>
    public enum Units : int
    {
        /// <summary>
        /// Values are fixed as in the summary above.
        /// </summary>
        ImperialUS = 0,
        Metric = 1
    }
}
