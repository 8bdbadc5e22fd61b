/*
 * Measurement unit kinds. None is 4, so an unset UnitType field reads as Acceleration, not None.
 */
namespace PritaRen.Core.Services
{
    public enum UnitType
    {
        Acceleration = 0,
        Capacity = 1,
        Current = 2,
        Distance = 3,
        None = 4,
        RPM = 5,
        Temperature = 6,
        Velocity_hour = 7,
        Velocity_second = 8,
        Voltage = 9,
        Volume = 10,
        FlowRate = 11,
        VoltagePerCell = 12,
        DBm = 13,
        Percent = 14,
        Degree = 15,
        DegreePerSecond = 16
    }
}
