/*
 * Battery makers, with a single entry whose value is 0.
 */
namespace PritaRen.Core.Models.Smart
{
    public enum SmartBatteryManufacturers
    {
        BattGo
    }
}
