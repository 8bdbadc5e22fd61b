namespace PritaRen.Core.Models
{
    /// <summary>
    /// For surface vehicles only. Motorcycle vehicles will use "Surface" definitions.
    /// </summary>
    public enum SubType
    {
        /// <summary>
        /// Values 6 through 12 are held in reserve so that the numbering range stays fixed.
        /// </summary>
        Standard       = 0,
        SLT_Basic      = 1,
        SLT_DSC        = 2,
        SLT_4WS        = 3,
        SLT_Proboat    = 4,
        LMT_2_0        = 5,
        Unused_6       = 6,
        Unused_7       = 7,
        Unused_8       = 8,
        Unused_9       = 9,
        Unused_10      = 10,
        Unused_11      = 11,
        Unused_12      = 12
    }
}
