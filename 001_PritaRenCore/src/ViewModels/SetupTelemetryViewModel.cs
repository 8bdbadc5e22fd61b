using PritaRen.Core.Models;

namespace PritaRen.Core.ViewModels
{
    public class SetupTelemetryViewModel : PritaRenViewModel
    {
        public Model CurrentModel { get { return PritaRenViewModel.Settings.CurrentModel; } }

        public Units UnitsMode { get { return PritaRenViewModel.Settings.UnitsMode; } }

        /// <summary>
        /// Switching between RPM and speed makes the collected RPM figures meaningless.
        /// </summary>
        public void ResetRpmStatistics()
        {
            MonitorStatus.ResetRpmStats();
        }
    }
}
