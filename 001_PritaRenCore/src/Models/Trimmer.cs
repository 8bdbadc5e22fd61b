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
        // The names the device code uses. The digital trimmer pairs are trims A, B, C, D, F and G
        // (ECPSIDS.ModelTrimmer1-6); each switch with a toggle form keeps the even value for its
        // plain side and the odd one for its other side.
        RudDig1 = ATrimmerNorm, RudDig2, ThrottleDig1 = BTrimmerNorm, ThrottleDig2, ThrottleDig3 = CTrimmerNorm, ThrottleDig4,
        AuxDig1 = DTrimmerNorm, AuxDig2, AuxDig3 = FTrimmerNorm, AuxDig4, AuxDig5 = GTrimmerNorm, AuxDig6,
        DemoSw = 42, DemoSwToggle, InputA, InputAToggle, InputB = 46, AuxToggleSw = 48,
        TrimmerSW = ISwitchNorm, TrimmerPot = JKnob, Steering = 54, Throttle = 56, MICRO_CHANNEL = 58,
        // The controls as the device's events name them (ECPSIDS.TRIM_A ... ST_B0); K, DR and B0 have
        // no other name and are spaced by two so none reads as a reversed side.
        Aux1 = ATrimmerNorm, Aux2 = BTrimmerNorm, Aux3 = CTrimmerNorm, Aux4 = DTrimmerNorm, Aux5 = EButton, Aux6 = FTrimmerNorm,
        Aux7 = GTrimmerNorm, Aux8 = HButton, Aux9 = ISwitchNorm, Aux10 = JKnob, Aux11 = 80, Aux12 = 82, Aux13 = 84,
        NotAssigned = -2,
        Error = -1,
    }
}
