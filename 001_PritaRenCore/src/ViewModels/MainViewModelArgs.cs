/*
 * Event arguments naming an initial fragment and dashboard page, both defaulting to Dashboard.
 */
using PritaRen.Core.Models;

namespace PritaRen.Core.ViewModels
{   
    public class MainViewModelArgs : System.EventArgs
    {
        public FragmentId InitialFrag { get; set; } = FragmentId.Dashboard;
        public DashboardPage Page { get; set; } = DashboardPage.Dashboard;
    }
}
