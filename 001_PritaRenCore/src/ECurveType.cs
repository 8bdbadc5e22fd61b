namespace PritaRen.Core
{
    /// <summary>
    /// Selects how curve points get converted before they are sent to the device.
    /// </summary>
    public enum ECurveType : byte
    {
        CURVE_TYPE_STANDARD = 0, // 0, 25, 50, 75, 100  (most curves)
        CURVE_TYPE_CUSTOM = 1,  // min, [-85], [-71], [71] or less, max (aux curves)
        CURVE_TYPE_EXPO = 2, // convert 0,25,50,75,100 to 0, 25, hi, lo, 50, 50, hi, lo, 75, 100
        CURVE_NORMAL = CURVE_TYPE_STANDARD, Linear = CURVE_TYPE_STANDARD, Custom = CURVE_TYPE_CUSTOM, Expo = CURVE_TYPE_EXPO,
    }
}
