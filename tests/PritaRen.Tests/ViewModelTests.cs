/*
 * Tests the app's view models with every service faked and registered in the static Mvx container.
 * A DispatchProxy stands in for the CP service, records each call and serves a shared VersionData,
 * while a presenter records what is shown and closed. Each test builds App, loads view models
 * through its locator as navigation would, and checks splash start-up, wizard page order, mix slot
 * calls and single view model instances. Tests that need a running app first go through StartApp,
 * and some clear the recorded CP calls so that they only check the calls made after that point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Platform;
using PritaRen.Core;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using PritaRen.Core.ViewModels;
using Xunit;

namespace PritaRen.Tests
{
    /// <summary>
    /// The view models as the app joins them: what Setup registers, then App, then the splash
    /// screen's start-up; navigation goes to a presenter that records it.
    /// </summary>
    public class ViewModelTests
    {

        /// <summary>
        /// A CP that records every call and answers with its version data and protocol.
        /// </summary>
        public class Cp : DispatchProxy
        {
            /// <summary>
            /// Holds the method name and arguments of each call, in order; MixCalls reads Args[0]
            /// of these entries as the mix slot.
            /// </summary>
            public List<(string Name, object[] Args)> Calls = new List<(string, object[])>();
            public VersionData Version;
            public byte Protocol = 1;

            /// <summary>
            /// Answers IsInitialized with true, both protocol queries with Protocol, and
            /// GetVersionData with the Version object itself, so later changes a test makes to its
            /// fields are seen. Any other value-returning method gets its default (false, 0), and
            /// reference and void methods get null.
            /// </summary>
            protected override object Invoke(MethodInfo method, object[] args)
            {
                Calls.Add((method.Name, args));
                switch (method.Name)
                {
                    case "get_IsInitialized": return true;
                    case nameof(ICPService.GetVersionData): return Version;
                    case nameof(ICPService.GetProtocolVersion): return Protocol;
                    case nameof(ICPService.GetFieldIdProtocolVersion): return Protocol;
                }
                // System.Void reports IsValueType as true but cannot be instantiated, so it is
                // excluded before Activator.CreateInstance.
                return method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
            }
        }

        /// <summary>
        /// StartMonitoring only sets IsRunning, which the firmware theory checks is true just in
        /// the Good case.
        /// </summary>
        private class Monitor : ICPBackgroundMonitor
        {
            public bool IsRunning { get; private set; }
            public ICPService Initialize() => Mvx.Resolve<ICPService>();
            public void StartMonitoring() { IsRunning = true; }
        }

        /// <summary>
        /// Supports 2.3.0 and later, as the app's firmware manager does.
        /// </summary>
        private class Firmware : IFirmwareManager
        {
            public VersionData Info;
            public string InstalledFirmwareVersion => null;
            public string SupportedFirmwareVersion => "2.03.00";
            /// <summary>
            /// Version compares major, then minor, then build, so 2.2.x is below 2.3.0 whatever its
            /// build, and 2.4.x is above it. No info after SetCPNotPresent means not supported.
            /// </summary>
            public bool IsCPSupported() => Info != null && new Version(Info.FirmwareMajor, Info.FirmwareMinor, Info.FirmwareBuild) >= new Version(2, 3, 0);
            public void SetCPVersionInfo(VersionData versionInfo) { Info = versionInfo; }
            public void SetCPNotPresent() { Info = null; }
            public Task<bool> UpdateCP() => Task.FromResult(false);
            public Task<bool> UpdateCPFromFile(string filepath) => Task.FromResult(false);
        }

        private class Presenter : IMvxViewPresenter
        {
            /// <summary>
            /// Requests and closed view models are kept in call order, which the splash test
            /// compares exactly.
            /// </summary>
            public List<MvxViewModelRequest> Shown = new List<MvxViewModelRequest>();
            public List<IMvxViewModel> Closed = new List<IMvxViewModel>();
            public void Show(MvxViewModelRequest request) { Shown.Add(request); }
            public void Close(IMvxViewModel viewModel) { Closed.Add(viewModel); }
        }

        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own fakes.
        /// </summary>
        private readonly Cp _cp;
        private readonly Monitor _monitor = new Monitor();
        private readonly Firmware _firmware = new Firmware();
        private readonly Presenter _presenter = new Presenter();
        private readonly App _app;

        public ViewModelTests()
        {
            // Mvx is static, so registrations left by an earlier test are cleared before new ones
            // are made.
            Mvx.ClearAll();
            var cp = DispatchProxy.Create<ICPService, Cp>();
            // DispatchProxy.Create returns a generated subclass of Cp that implements ICPService,
            // so the cast through object reaches Calls and Version.
            _cp = (Cp)(object)cp;
            // Firmware 2.3 with both protocols at 1 matches the Good row of the firmware theory;
            // fields that are not set keep their defaults.
            _cp.Version = new VersionData { SG3ProtocolVersion = 1, FieldIDProtocolVersion = 1, FirmwareMajor = 2, FirmwareMinor = 3 };
            Mvx.RegisterSingleton<ICPService>(cp);
            Mvx.RegisterSingleton<IFirmwareManager>(_firmware);
            Mvx.RegisterSingleton<ICPBackgroundMonitor>(_monitor);
            Mvx.RegisterSingleton<ILocalizedStringService>(new TestStrings());
            Mvx.RegisterSingleton<IPersistenceService>(new TestStore());
            Mvx.RegisterSingleton<IMvxViewPresenter>(_presenter);
            // App is created only after the container holds every fake.
            _app = new App();
        }

        private T Load<T>(object args = null) where T : IMvxViewModel
        {
            // MvxBundle.FromObject turns the args object's properties into the request's parameter
            // values.
            var request = new MvxViewModelRequest(typeof(T), MvxBundle.FromObject(args));
            // Loads through the same locator that navigation would use, with no saved state; the
            // last test shows it returns the existing instance.
            return (T)_app.FindViewModelLocator(request).Load(typeof(T), request.ParameterValues, null);
        }

        /// <summary>
        /// Starts the app as the splash screen does, up to the model push.
        /// </summary>
        private SplashScreenViewModel StartApp()
        {
            var splash = Load<SplashScreenViewModel>();
            // Start-up must run before the settings observer; the splash test then expects a
            // PushModelDump call to have been made.
            splash.InitializeApp();
            Assert.True(splash.StartSettingsObserver());
            return splash;
        }

        [Theory]
        [InlineData(2, 3, 1, SplashScreenViewModel.VersionSupport.Good)]
        [InlineData(2, 4, 2, SplashScreenViewModel.VersionSupport.Mismatched)]
        [InlineData(2, 2, 1, SplashScreenViewModel.VersionSupport.Update)]
        public void SplashScreenChecksTheCpFirmware(byte major, byte minor, byte cpProtocol, SplashScreenViewModel.VersionSupport expected)
        {
            // This mutates the object that the proxy returns, so InitializeApp reads these values;
            // e.g. 2.2 fails the Firmware check and must give Update.
            _cp.Version.FirmwareMajor = major;
            _cp.Version.FirmwareMinor = minor;
            _cp.Protocol = cpProtocol;

            var splash = Load<SplashScreenViewModel>();
            splash.InitializeApp();

            Assert.True(splash.IsCPInitialized);
            Assert.True(splash.IsCPPresent);
            Assert.Equal(expected, splash.VersionIsSupported);
            // The firmware manager must receive the exact object the CP returned.
            Assert.Same(_cp.Version, _firmware.Info);
            // Monitoring starts only when support is Good.
            Assert.Equal(expected == SplashScreenViewModel.VersionSupport.Good, _monitor.IsRunning);
            // Matches Firmware.SupportedFirmwareVersion exactly.
            Assert.Equal("2.03.00", splash.RequiredFirmwareVersion);
        }

        [Fact]
        public void SplashScreenPushesTheModelAndGoesToTheWizardOnTheFirstRunAndToTheMainScreenAfter()
        {
            var splash = StartApp();
            var settings = Mvx.Resolve<SystemSettings>();
            // Main screen and container share one settings object.
            Assert.Same(settings, Mvx.Resolve<MainViewModel>().Settings);
            Assert.Contains(_cp.Calls, c => c.Name == nameof(ICPService.PushModelDump));

            // OobeCompleted is still false here, so this first close must show only the setup
            // wizard and must not close the splash.
            splash.CloseSplashScreen(false);
            var request = Assert.Single(_presenter.Shown);
            // The recorded request is loaded as the app would load it, so the wizard receives the
            // navigation parameters.
            var wizard = (ModelSetupViewModel)_app.FindViewModelLocator(request).Load(request.ViewModelType, request.ParameterValues, null);
            Assert.True(wizard.IsOobe);
            Assert.Equal(0, wizard.CurrentPage);
            Assert.Same(settings.CurrentModel, wizard.Model);
            Assert.True(wizard.CompleteSetup());
            Assert.True(settings.OobeCompleted);

            // With OobeCompleted now true, both closes go to MainViewModel, and the Closed
            // assertion allows only one of them to close the splash.
            splash.CloseSplashScreen(false);
            splash.CloseSplashScreen(true);
            Assert.Equal(new[] { typeof(ModelSetupViewModel), typeof(MainViewModel), typeof(MainViewModel) }, _presenter.Shown.Select(r => r.ViewModelType));
            Assert.Equal(new IMvxViewModel[] { wizard, splash }, _presenter.Closed);
        }

        [Fact]
        public void TheWizardSkipsPagesThatDoNotApplyAndAddsTheNewModel()
        {
            StartApp();
            var settings = Mvx.Resolve<SystemSettings>();
            // Marked complete so that the wizard is loaded in create-new mode rather than as
            // first-run setup.
            settings.OobeCompleted = true;
            var wizard = Load<ModelSetupViewModel>(new ModelSetupViewModelArgs { SetupMode = SetupMode.CreateNew });
            var blankErrors = 0;
            wizard.ShowBlankTextError += (s, e) => blankErrors++;

            // Starts at page 1, unlike the first-run wizard's page 0, and skips pages that the
            // default model does not need.
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 9, 11, 17, 19, 21, 23, 25 }, Walk(wizard, wizard.NextPageCommand));

            wizard.Model.Power = PowerSystem.GasNitro;
            wizard.Model.IndependentBrake = true;
            wizard.AuxFeature2Channel = 3;
            // Gas nitro power, an independent brake and an aux channel bring in pages 13–15 and 20
            // and drop pages 7 and 9 going back.
            Assert.Equal(new[] { 25, 23, 21, 20, 19, 17, 15, 14, 13, 11, 6, 5, 4, 3, 2, 1 }, Walk(wizard, wizard.PreviousPageCommand));

            wizard.AuxFeature2Name = " ";
            // A blank name holds the wizard at page 20; the extra Execute that ends the walk
            // raises the blank-text event exactly once.
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 11, 13, 14, 15, 17, 19, 20 }, Walk(wizard, wizard.NextPageCommand));
            Assert.Equal(1, blankErrors);
            wizard.AuxFeature2Name = "Winch";
            Assert.Equal(new[] { 20, 21, 23, 25 }, Walk(wizard, wizard.NextPageCommand));

            Assert.True(wizard.CompleteSetup());

            // The existing model plus the new one, which becomes current.
            Assert.Equal(2, settings.Models.Count);
            Assert.Same(wizard.Model, settings.CurrentModel);
            var feature = Assert.Single(wizard.Model.AuxFeaturesSetup);
            Assert.Equal(("Winch", 3), (feature.Name, feature.AuxChannelNumber));
            Assert.Equal(typeof(MainViewModel), _presenter.Shown.Last().ViewModelType);
        }

        /// <summary>
        /// The pages the command goes through, from the current one, until it stays put.
        /// </summary>
        private static List<int> Walk(ModelSetupViewModel wizard, IMvxCommand command)
        {
            var pages = new List<int> { wizard.CurrentPage };
            // Stops on the first Execute that leaves the page unchanged; that last call still
            // runs, so a command that never moves gives a one-element list.
            for (command.Execute(); wizard.CurrentPage != pages.Last(); command.Execute())
            {
                pages.Add(wizard.CurrentPage);
            }
            return pages;
        }

        [Fact]
        public void MixesAreAddedEditedAndDeletedInTheirCpSlots()
        {
            StartApp();
            var mixes = Load<SetupMixesViewModel>();
            // Each added mix takes the next CP slot: first gets 0, second gets 1, and both are
            // named "Mix".
            var first = mixes.AddMix();
            var second = mixes.AddMix();
            Assert.Equal(new[] { first, second }, Mvx.Resolve<SystemSettings>().CurrentModel.Mixes);
            Assert.Equal("Mix", second.Name);
            Assert.Equal(new[] { 0, 1 }, MixCalls(nameof(ICPService.SetMixAlwaysOn)).Distinct());

            mixes.EditMixCommand(second);
            Assert.Equal(typeof(SetupEditMixViewModel), _presenter.Shown.Last().ViewModelType);
            var edit = Load<SetupEditMixViewModel>();
            Assert.Same(second, edit.Mix);
            edit.Mix.ActivationType = MixActivationType.DriveMode;
            // Cleared so only calls made by the edit screen are counted.
            _cp.Calls.Clear();
            edit.SetDriveModeEnabled(0, true);
            Assert.Contains(1, MixCalls(nameof(ICPService.SetMixDriveModeActviation)));

            _cp.Calls.Clear();
            // After the delete, second's drive-mode settings must go to slot 0 and slot 1 must be
            // disabled.
            mixes.DeleteMix(first);
            Assert.Same(second, Assert.Single(mixes.Mixes));
            Assert.Equal(new[] { 0 }, MixCalls(nameof(ICPService.SetMixDriveModeActviation)).Distinct());
            Assert.Contains(1, MixCalls(nameof(ICPService.SetMixDisabled)));
        }

        /// <summary>
        /// The CP mix slots of the calls to one mix method since the calls were last cleared.
        /// </summary>
        private IEnumerable<int> MixCalls(string method)
        {
            // The unboxing cast needs each call's first argument to be a boxed int, or it throws
            // InvalidCastException.
            return _cp.Calls.Where(c => c.Name == method).Select(c => (int)c.Args[0]);
        }

        [Fact]
        public void EveryViewModelIsOneInstanceThatTheLocatorInitialisesAgain()
        {
            StartApp();
            var dashboard = Load<DashboardViewModel>(new DashboardViewModelArgs { Page = DashboardPageChangeAction.Setup });
            Assert.Equal(DashboardPageChangeAction.Setup, dashboard.DefaultPage);

            // Same instance, yet DefaultPage follows the new arguments, so the locator initialises
            // the existing view model again.
            Assert.Same(dashboard, Load<DashboardViewModel>(new DashboardViewModelArgs { Page = DashboardPageChangeAction.None }));
            Assert.Equal(DashboardPageChangeAction.None, dashboard.DefaultPage);
            Assert.Same(Mvx.Resolve<SetupMixesViewModel>(), Load<SetupMixesViewModel>());
        }
    }
}
