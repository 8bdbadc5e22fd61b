using MvvmCross.Platform;
using PritaRen.Core.Models;
using PritaRen.Core.Services;

namespace PritaRen.Core.ViewModels
{
    /// <summary>
    /// Start-up: loads the settings, opens the CP and checks its firmware, pushes the current model
    /// through the settings observer, then leaves for the main screen or the first-run wizard.
    /// </summary>
    public class SplashScreenViewModel : PritaRenViewModel
    {
        public enum VersionSupport
        {
            Good,
            Mismatched,
            Update
        }

        public IFirmwareManager FirmwareManager { get; private set; }

        /// <summary>
        /// Set last by InitializeApp, so the other CP properties are final once it is true.
        /// </summary>
        public bool IsCPInitialized { get; private set; }

        public bool IsCPPresent { get; private set; }

        public bool IsFactoryMode { get; private set; }

        public VersionSupport VersionIsSupported { get; private set; }

        public string RequiredFirmwareVersion { get { return FirmwareManager.SupportedFirmwareVersion; } }

        public bool IsCpUpdateWorkaroundNeeded { get { return Settings.CpUpdateWorkaroundNeeded; } }

        public void SetCpUpdateWorkaroundFlag(bool needed)
        {
            Settings.CpUpdateWorkaroundNeeded = needed;
        }

        /// <summary>
        /// Runs off the UI thread, after the persistence service is registered: resolving the
        /// settings loads them. The CP is asked for its versions only when it answered, and watched
        /// only when the app goes on with it: in factory mode or with good firmware, not while it
        /// is about to be updated or the app closes.
        /// </summary>
        public void InitializeApp()
        {
            Settings = Mvx.Resolve<SystemSettings>();
            FirmwareManager = Mvx.Resolve<IFirmwareManager>();

            var monitor = Mvx.Resolve<ICPBackgroundMonitor>();
            var cp = monitor.Initialize();
            IsCPPresent = cp.IsInitialized;
            IsFactoryMode = cp.IsFactoryMode;
            if (IsCPPresent)
            {
                var version = cp.GetVersionData();
                FirmwareManager.SetCPVersionInfo(version);
                VersionIsSupported = CheckVersion(cp, version);
                if (IsFactoryMode || VersionIsSupported == VersionSupport.Good)
                {
                    monitor.StartMonitoring();
                }
            }
            else
            {
                FirmwareManager.SetCPNotPresent();
            }
            IsCPInitialized = true;
        }

        /// <summary>
        /// Older firmware than the app supports is updated. Firmware that is new enough but speaks
        /// another protocol than the library (the version data holds the library's own protocol
        /// versions, the getters the CP's) cannot be used.
        /// </summary>
        private VersionSupport CheckVersion(ICPService cp, VersionData version)
        {
            if (!FirmwareManager.IsCPSupported())
            {
                return VersionSupport.Update;
            }
            if (cp.GetProtocolVersion() != version.SG3ProtocolVersion || cp.GetFieldIdProtocolVersion() != version.FieldIDProtocolVersion)
            {
                return VersionSupport.Mismatched;
            }
            return VersionSupport.Good;
        }

        public void EnterFactoryMode()
        {
            ShowViewModel<FactoryModeViewModel>();
        }

        /// <summary>
        /// The observer is registered before it starts, so screens that push settings resolve this
        /// one. False tells the screen that the model push failed.
        /// </summary>
        public bool StartSettingsObserver()
        {
            var observer = new SettingsToCPObserver(Mvx.Resolve<ICPService>());
            Mvx.RegisterSingleton(observer);
            try
            {
                observer.Start();
            }
            catch (SettingsToCPObserverException)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The screen tells that the model push succeeded; nothing is left to do here, as the
        /// observer now follows the settings and the timers run since their manager was made.
        /// </summary>
        public void OnObserverStarted()
        {
        }

        /// <summary>
        /// True ends the app: the splash screen keeps no history, so closing it closes the app.
        /// False goes on to the main screen, or to the wizard while the first run is not done.
        /// </summary>
        public void CloseSplashScreen(bool closeApp)
        {
            if (closeApp)
            {
                Close(this);
            }
            else if (Settings.OobeCompleted)
            {
                ShowViewModel<MainViewModel>();
            }
            else
            {
                ShowViewModel<ModelSetupViewModel>(new ModelSetupViewModelArgs { SetupMode = SetupMode.ModelSetup });
            }
        }
    }
}
