/*
 * Trim scope: common 0, or per drive mode 1.
 */
namespace PritaRen.Core.Models
{
    public enum TrimTypes : int
    {
        CommonTrim = 0,
        DriveMode = 1,
    }
}
