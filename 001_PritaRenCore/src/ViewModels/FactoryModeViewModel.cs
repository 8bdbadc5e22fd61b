using MvvmCross.Core.ViewModels;
using PritaRen.Core.Services;
using MvvmCross.Platform;
using PritaRen.Core.Models;

namespace PritaRen.Core.ViewModels
{
    /// <summary>
    /// Has no members of its own; all behaviour comes from PritaRenViewModel.
    /// </summary>
    public class FactoryModeViewModel
        : PritaRenViewModel
    {		
    }
}
