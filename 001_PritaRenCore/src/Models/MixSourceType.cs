/*
 * Mix source kind; with no explicit values, Group is 0 and Input 1.
 */
namespace PritaRen.Core.Models
{
    public enum MixSourceType : int
    {
        Group,
        Input
    }
}
