/*
 * Trimmer behaviors 0 to 4; Cyclic, Stepped and Locked alias the first three values.
 */
namespace PritaRen.Core.Models
{
    public enum TrimmerBehavior : int
    {
        TwoPosition = 0,
        ThreePosition,
        ThreePositionLinear,
        Toggle,
        Momentary,
        Cyclic = TwoPosition,
        Stepped = ThreePosition,
        Locked = ThreePositionLinear,
    }
}
