/*
 * Smart battery sensor codes 0x26 to 0x29, and 0 for no data; the numbered names alias cells, id
 * and realtime, but not limits.
 */
namespace PritaRen.Core.Models.Smart
{
    public enum SmartBatterySensorType
    {
        Nodata = 0x00,
        Battery_Cells = 0x26,
        Battery_Id = 0x27,
        Battery_Limits = 0x28,
        Battery_Realtime = 0x29,
        BatterySensor13 = Battery_Cells,
        BatterySensor14 = Battery_Id,
        BatterySensor16 = Battery_Realtime
    }
}
