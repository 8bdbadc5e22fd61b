/*
 * Exposes the base class's shared static settings as an instance property.
 */
using PritaRen.Core.Models;

namespace PritaRen.Core.ViewModels
{
    public class GenericViewModel : PritaRenViewModel
    {
        public SystemSettings Settings { get { return PritaRenViewModel.Settings; } }
    }
}
