/*
 * Curve point counts, 0 for none or 3 to 7, plus the flag values 0x10 and 0x40 that sit above that
 * range.
 */
namespace PritaRen.Core
{
    public enum ECurvePoints : short
    {
        CURVE_PTS_NOCURVE = 0,
        CURVE_PTS_3POINT = 3,
        CURVE_PTS_3POINT_MODIFIER = 0x10,
        CURVE_PTS_4POINT = 4,
        CURVE_PTS_5POINT = 5,
        CURVE_PTS_6POINT = 6,
        CURVE_PTS_7POINT = 7,
        CURVE_PTS_SPLINE_ACTIVE = 0x40,
        /// <summary>
        /// Three aliases the 3-point count; InvertTop and AllowSCurve alias the two flags.
        /// </summary>
        Three = CURVE_PTS_3POINT, InvertTop = CURVE_PTS_3POINT_MODIFIER, AllowSCurve = CURVE_PTS_SPLINE_ACTIVE,
    }
}
