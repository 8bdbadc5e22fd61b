/*
 * Keeps the alert manager in step with the current model's alert settings while the alerts screen
 * is open. After initialization it listens for property changes on the current model. For names
 * that mention AlertSettings, it calls the one Apply method whose keyword appears in the name.
 * ApplyAlertSettings ends the listening; a later InitFromBundle would subscribe again.
 */
using System.ComponentModel;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using PritaRen.Core.Models;
using PritaRen.Core.Services;

namespace PritaRen.Core.ViewModels
{
    public class SetupAlertsViewModel : PritaRenViewModel
    {
        private AlertManager _alertMgr;

        protected override void InitFromBundle(IMvxBundle parameters)
        {
            base.InitFromBundle(parameters);
            // The alert manager is resolved before wiring because the handler needs it on the very
            // first change.
            _alertMgr = Mvx.Resolve<AlertManager>();
            WireEvents();
        }

        private void WireEvents()
        {
            // Subscribes to the model that is current at this moment.
            CurrentModel.PropertyChanged += HandlePropertyChanged;
        }

        private void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Matching is by substring and the first hit returns, so a name containing both
            // "AlertSettings" and "Timer2" triggers only ApplyTimer2Settings; names that match no
            // keyword are ignored.
            if (!e.PropertyName.Contains("AlertSettings")) return;
            if (e.PropertyName.Contains("IdleUp")) { _alertMgr.ApplyIdleUpAlertSettings(); return; }
            if (e.PropertyName.Contains("Rpm")) { _alertMgr.ApplyRpmSettings(); return; }
            if (e.PropertyName.Contains("Temperature")) { _alertMgr.ApplyTemperatureSettings(); return; }
            if (e.PropertyName.Contains("RxVoltage")) { _alertMgr.ApplyRxVoltageSettings(); return; }
            if (e.PropertyName.Contains("FlightPackVoltage")) { _alertMgr.ApplyFlightPackVoltageSettings(); return; }
            if (e.PropertyName.Contains("TxVoltage")) { _alertMgr.ApplyTxVoltageSettings(); return; }
            if (e.PropertyName.Contains("Timer1")) { _alertMgr.ApplyTimer1Settings(); return; }
            if (e.PropertyName.Contains("Timer2")) { _alertMgr.ApplyTimer2Settings(); return; }
            if (e.PropertyName.Contains("Timer3")) { _alertMgr.ApplyTimer3Settings(); return; }
            if (e.PropertyName.Contains("InactiveTimer")) { _alertMgr.ApplyInactiveTimerSettings(); return; }
            if (e.PropertyName.Contains("EscCurrent")) { _alertMgr.ApplyEscCurrentSettings(); return; }
        }

        public Model CurrentModel { get { return PritaRenViewModel.Settings.CurrentModel; } }
        public Units UnitsMode { get { return PritaRenViewModel.Settings.UnitsMode; } }
        
        public AlertSettings AlertSettings { get { return PritaRenViewModel.Settings.CurrentModel.AlertSettings; } }
       
        public void ApplyAlertSettings()
        {
          // Only detaches the handler; each setting was already applied as it changed.
          UnwireEvents();
        }

        private void UnwireEvents()
        {
            CurrentModel.PropertyChanged -= HandlePropertyChanged;
        }

    }
}
