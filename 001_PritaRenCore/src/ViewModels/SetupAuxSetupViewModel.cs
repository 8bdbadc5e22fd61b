/*
 * Exposes the shared static settings and their current model as instance properties, read through
 * on each access.
 */
using PritaRen.Core.Models;

namespace PritaRen.Core.ViewModels
{
    public class SetupAuxSetupViewModel : PritaRenViewModel
    {
        public SystemSettings Settings { get { return PritaRenViewModel.Settings; } }
        public Model CurrentModel { get { return Settings.CurrentModel; } }
    }
}
