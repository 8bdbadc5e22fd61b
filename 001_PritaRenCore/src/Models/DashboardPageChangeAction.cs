namespace PritaRen.Core.Models
{
    /// <summary>
    /// 2 and 3 are unused; the values are page codes.
    /// </summary>
    public enum DashboardPageChangeAction
    {
        None = 0,  //Should never be set, but here for completeness
        Dashboard = 1,
        Setup = 4
    }
}
