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
        // The names the device code uses. Each digital trimmer pair and each switch with a toggle
        // form keeps the even value for its plain side and the odd one for its other side.
        RudDig1 = 30, RudDig2, ThrottleDig1, ThrottleDig2, ThrottleDig3, ThrottleDig4,
        AuxDig1, AuxDig2, AuxDig3, AuxDig4, AuxDig5, AuxDig6,
        DemoSw = 42, DemoSwToggle, InputA, InputAToggle, InputB = 46, AuxToggleSw = 48,
        TrimmerSW = 50, TrimmerPot = 52, Steering = 54, Throttle = 56, MICRO_CHANNEL = 58,
        // Switch ids reported by the device, spaced by two so none reads as a reversed side.
        Aux1 = 60, Aux2 = 62, Aux3 = 64, Aux4 = 66, Aux5 = 68, Aux6 = 70, Aux7 = 72,
        Aux8 = 74, Aux9 = 76, Aux10 = 78, Aux11 = 80, Aux12 = 82, Aux13 = 84,
        NotAssigned = -2,
        Error = -1,
    }
}
