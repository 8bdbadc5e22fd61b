namespace PritaRen.Core.Models
{
    /// <summary>
    /// Norm and Rev form pairs of consecutive values; the gaps are not assigned.
    /// </summary>
    public enum Trimmer : int
    {
        None = 0,
        ATrimmerNorm = 2,
        ATrimmerRev,
        BTrimmerNorm,
        BTrimmerRev,
        CTrimmerNorm,
        CTrimmerRev,
        DTrimmerNorm,
        DTrimmerRev,
        EButton,
        FTrimmerNorm = 12,
        FTrimmerRev,
        GTrimmerNorm,
        GTrimmerRev,
        HButton,
        ISwitchNorm = 18,
        LeftButton = 20,
        RightButton = 22,
        JKnob = 24,
        ScrollWheelScrollDown = 28,
        ScrollWheelScrollUp,
    }
}
