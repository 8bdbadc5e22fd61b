/*
 * Two sides of a range, BottomLeft 0 and TopRight 1, each with an alias.
 */
namespace PritaRen.Core.Models
{
    public enum Quadrant : int
    {
        BottomLeft = 0,
        TopRight,
        NegativeAndZero = BottomLeft,
        ZeroAndPositive = TopRight,
    }

}
