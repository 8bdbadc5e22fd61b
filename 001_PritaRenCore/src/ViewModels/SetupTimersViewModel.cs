/*
 * Gives the timers screen direct access to the shared system settings.
 */
using PritaRen.Core.Models;

namespace PritaRen.Core.ViewModels
{
    public class SetupTimersViewModel : PritaRenViewModel
    {
        public SystemSettings Settings { get { return PritaRenViewModel.Settings; } }
    }
}
