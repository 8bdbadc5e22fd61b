using PritaRen.Core.Models;
using PritaRen.Core.simple_ioc;
using PritaRen.Core.Utils;
using System.Runtime.CompilerServices;

namespace PritaRen.Core.ViewModels
{
    /// <summary>
    /// If we knew which dashboard we wanted to show we could have skipped this step. 
    /// This step is only required to determine the correct page to launch.
    /// To lessen the pain of converting this application, 
    /// initially, this step in the flow will remain.
    /// </summary>
    public class DashboardLaunchViewModel : PritaRenViewModel
    {
        /// <summary>
        /// Reads the current model from the shared settings on every access, so it follows any
        /// change of model.
        /// </summary>
        public Model CurrentModel { get { return PritaRenViewModel.Settings.CurrentModel; } }
    }
}
