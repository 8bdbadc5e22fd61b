/*
 * Chooses whether battery level shows as a percent (0) or as a voltage (1).
 */
namespace PritaRen.Core.Models
{
    public enum BatteryIndicatorDisplay
    {
        Percent = 0,
        Voltage = 1
    }
}
