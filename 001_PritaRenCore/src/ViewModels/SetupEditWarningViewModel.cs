/*
 * Warning reads EditingWarning from the container's SetupAudioEventsViewModel on each access.
 * DeleteWarning passes that same warning back there for removal.
 */
using PritaRen.Core.Audio;
using PritaRen.Core.Models;
using PritaRen.Core.ViewModels;

namespace PritaRen.Core.ViewModels
{
    public class SetupEditWarningViewModel : PritaRenViewModel
    {
        public TelemetryWarning Warning { get { return Globals.IoC.Resolve<SetupAudioEventsViewModel>().EditingWarning; } }
        public Model CurrentModel { get { return PritaRenViewModel.Settings.CurrentModel; } }
        public void DeleteWarning()
        {
            Globals.IoC.Resolve<SetupAudioEventsViewModel>().DeleteWarning(Warning);
        }
    }
}
