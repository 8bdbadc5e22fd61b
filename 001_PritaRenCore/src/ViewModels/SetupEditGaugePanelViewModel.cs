/*
 * Panel resolves SetupTelemetryGaugesViewModel on every read and returns its EditingPanel.
 * DeletePanel hands that same panel back to it for removal.
 */
using PritaRen.Core.Models;
using PritaRen.Core.Telemetry.Configuration;

namespace PritaRen.Core.ViewModels
{
    public class SetupEditGaugePanelViewModel : PritaRenViewModel
    {
        public TelemetryPanel<SensorGaugeModel> Panel { get { return Globals.IoC.Resolve<SetupTelemetryGaugesViewModel>().EditingPanel; } }
        public Model CurrentModel { get { return PritaRenViewModel.Settings.CurrentModel; } }
        public void DeletePanel()
        {
            Globals.IoC.Resolve<SetupTelemetryGaugesViewModel>().DeletePanel(Panel);
        }
    }
}
