/*
 * Dashboard page identifiers; None is 0 and so is the default value.
 */
namespace PritaRen.Core.Models
{
    public enum DashboardPage
    {
        None = 0,
        Dashboard = 1,
        Telemetry = 2,
        Monitor = 3,
        Launch = 4,
        Setup = 5,
        DynamicTelem = 6
    }
}
