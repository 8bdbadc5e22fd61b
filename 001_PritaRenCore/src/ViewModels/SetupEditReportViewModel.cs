/*
 * Report reads EditingReport from the container's SetupAudioEventsViewModel on each access.
 * DeleteReport passes it back to that view model's DeleteReport.
 */
using PritaRen.Core.Audio;
using PritaRen.Core.Models;

namespace PritaRen.Core.ViewModels
{
    public class SetupEditReportViewModel : PritaRenViewModel
    {
        public SwitchReport Report { get { return Globals.IoC.Resolve<SetupAudioEventsViewModel>().EditingReport; } }
        public Model CurrentModel { get { return PritaRenViewModel.Settings.CurrentModel; } }
        public void DeleteReport()
        {
            Globals.IoC.Resolve<SetupAudioEventsViewModel>().DeleteReport(Report);
        }
    }
}
