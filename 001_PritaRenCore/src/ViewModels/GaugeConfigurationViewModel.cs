/*
 * Panel resolves SetupTelemetryGaugesViewModel from the container on each read and returns its
 * EditingPanel, beside the shared settings and current model.
 */
using PritaRen.Core.Models;
using PritaRen.Core.Telemetry.Configuration;

namespace PritaRen.Core.ViewModels
{
    public class GaugeConfigurationViewModel : PritaRenViewModel
    {
        public TelemetryPanel<SensorGaugeModel> Panel { get { return Globals.IoC.Resolve<SetupTelemetryGaugesViewModel>().EditingPanel; } }
        public SystemSettings Settings { get { return PritaRenViewModel.Settings; } }
        public Model CurrentModel { get { return Settings.CurrentModel; } }
    }
}
