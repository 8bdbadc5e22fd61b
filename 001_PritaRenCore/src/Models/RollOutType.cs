/*
 * Rollout source: calculated 0, manual 1, or tire 2.
 */
namespace PritaRen.Core.Models
{
    public enum RollOutType : int
    {
        Calculated = 0,
        Manual,
        tire = 2,
    }
}
