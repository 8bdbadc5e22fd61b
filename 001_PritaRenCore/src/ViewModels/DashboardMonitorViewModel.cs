/*
 * Gives the dashboard's monitor page the current model, read from the static Settings on each
 * access.
 */
using PritaRen.Core.Models;

namespace PritaRen.Core.ViewModels
{
    public class DashboardMonitorViewModel
        : PritaRenViewModel
    {		
        public Model CurrentModel
        {
            get { return Settings.CurrentModel; }
        }
    }
}
