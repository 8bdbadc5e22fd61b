/*
 * Sensor kind: standard 0 or brushless 1.
 */
namespace PritaRen.Core.Models
{
    public enum SensorType : int
    {
        Standard = 0,
        Brushless,
    }
}
