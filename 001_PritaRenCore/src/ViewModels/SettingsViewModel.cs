/*
 * Exposes the shared system settings to the settings screen. The backup, restore and recalibrate
 * buttons only raise events for the view, and the telemetry flags are read straight from the
 * current model. Backup serializes the whole settings object to JSON, while restore writes JSON
 * onto that same object and then restarts from the splash screen.
 */
using System;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using PritaRen.Core.Models;
using Newtonsoft.Json;

namespace PritaRen.Core.ViewModels
{
    public class SettingsViewModel : PritaRenViewModel
    {
        public SystemSettings Settings { get { return PritaRenViewModel.Settings; } }

        public IMvxCommand BackupCommand 
        { 
            get { return new MvxCommand(() => this.BackupClicked?.Invoke(this, EventArgs.Empty)); }
        }
        public event EventHandler BackupClicked;

        public IMvxCommand RestoreCommand
        {
            get { return new MvxCommand(() => this.RestoreClicked?.Invoke(this, EventArgs.Empty)); }
        }
        public event EventHandler RestoreClicked;

        public IMvxCommand RecalibrateCommand
        {
            get { return new MvxCommand(() => this.RecalibrateClicked?.Invoke(this, EventArgs.Empty)); }
        }
        public event EventHandler RecalibrateClicked;

        /// <summary>
        /// These flags read CurrentModel on every call, so they follow whichever model is active at
        /// the time.
        /// </summary>
        public bool SupportsTelemetry { get { return Settings.CurrentModel.SupportsTelemetry; } }

        public bool ReceiverSupportsTelemetry { get { return Settings.CurrentModel.ReceiverSupportsTelemetry; } }

        public bool HasExternalTelemetryModule { get { return Settings.CurrentModel.HasExternalTelemetryModule; } }

        /// <summary> Serializes current system settings object to JSON format </summary>
        public string GetBackupAsJson()
        {
            return JsonConvert.SerializeObject(Settings);
        }

        /// <summary> Populates current system settings object from JSON format </summary>
        public void RestoreBackupFromJson(string json)
        {
            // PopulateObject overwrites the existing Settings instance instead of replacing it, so
            // the Begin and End calls bracket the overwrite; values absent from the JSON keep
            // their current state.
            Settings.BeginRestoreSettings();
            JsonConvert.PopulateObject(json, Settings);
            Settings.EndRestoreSettings();

            // The main screen is closed and the splash screen shown, so the app starts again from
            // the restored settings.
            Close(Mvx.Resolve<MainViewModel>());
            ShowViewModel<SplashScreenViewModel>();
        }
    }
}
