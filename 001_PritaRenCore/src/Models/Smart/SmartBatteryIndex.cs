/*
 * Two battery slots; Count equals 2, the number of slots before it.
 */
namespace PritaRen.Core.Models.Smart
{
    public enum SmartBatteryIndex : int
    {
        Battery0 = 0,
        Battery1,
        Count
    }
}
