/*
 * Exposes the shared static settings and their current model as instance properties; both read
 * through on every access.
 */
using PritaRen.Core.Models;
using PritaRen.Core.Utils;

namespace PritaRen.Core.ViewModels
{
    public class FwdPgmEditActivityViewModel : PritaRenViewModel
    {
        public SystemSettings Settings { get { return PritaRenViewModel.Settings; } }
        public Model CurrentModel { get { return Settings.CurrentModel; } }

       
    }
}
