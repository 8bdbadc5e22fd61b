/*
 * Curve shape choice; Straight is another name for Linear, 0.
 */
namespace PritaRen.Core.Models
{
    public enum CurveShape : int
    {
        Linear = 0,
        Rounded = 1,
        SCurve = 2,
        Straight = Linear
    }
}
