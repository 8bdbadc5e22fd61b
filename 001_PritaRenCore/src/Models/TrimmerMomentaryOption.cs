/*
 * Momentary trimmer option: toggle 0 or momentary 1.
 */
namespace PritaRen.Core.Models
{
    public enum TrimmerMomentaryOption : int
    {
        Toggle = 0,
        Momentary
    }
}
