/*
 * Chooses whether the battery level is shown as a percentage or as a voltage.
 */
namespace PritaRen.UI.Views
{
    public enum BatteryIndicatorDisplay
    {
        Percent,
        Voltage
    }
}
