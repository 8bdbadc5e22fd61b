namespace PritaRen.Core.Models
{
    /// <summary>
    /// 3 is unused; the values are page codes.
    /// </summary>
    public enum DashboardPageChangeAction
    {
        None = 0,  //Should never be set, but here for completeness
        Dashboard = 1,
        Telemetry = 2,
        Setup = 4
    }
}
