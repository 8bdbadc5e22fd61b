/*
 * Builds the app's core services in-process and tests them without a UI. The container is cleared,
 * then test strings, a test store and a Recorder proxy for the CP are registered. Constructing App
 * then adds its managers. Tests use ModelManager, DriveModeManager, TimerService, AlertManager,
 * the settings observer started by the splash screen view model, and the background monitor. They
 * check the CP calls that Recorder collects. UnansweredCp replaces the CP for the polling test and
 * fails its first channel read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using MvvmCross.Platform;
using Newtonsoft.Json;
using PritaRen.Core;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using PritaRen.Core.ViewModels;
using Xunit;

namespace PritaRen.Tests
{
    /// <summary>
    /// The managers and the settings observer as App registers them, after what Setup registers.
    /// </summary>
    public class ServiceTests
    {

        /// <summary>
        /// Records every call; the drive mode is the one the switch stands on.
        /// </summary>
        public class Recorder : DispatchProxy
        {
            public List<(string Name, object[] Args)> Calls = new List<(string, object[])>();
            public EDriveMode DriveMode;

            protected override object Invoke(MethodInfo method, object[] args)
            {
                // Every call is recorded with its arguments. The drive-mode query returns the
                // DriveMode field, so a test can choose where the switch stands.
                Calls.Add((method.Name, args));
                if (method.Name == nameof(ICPService.GetAndUpdateDriveMode)) return DriveMode;
                // A value-type result gets its default value, such as 0 or false, instead of null;
                // void is excluded because no instance of it can be created.
                return method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
            }
        }

        /// <summary>
        /// Its first read of the channels gets no answer from the radio; it counts the reads.
        /// </summary>
        public class UnansweredCp : DispatchProxy
        {
            public int Reads;

            protected override object Invoke(MethodInfo method, object[] args)
            {
                if (method.Name != nameof(ICPService.GetAllChannelData))
                    return method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
                // Interlocked because the monitor reads on its own thread while the test reads the
                // count with Volatile.Read. Only the first read throws; later reads return 16 zero
                // channels.
                if (Interlocked.Increment(ref Reads) == 1) throw new SG3CPApiException(CPServiceError.RadioNotConnected);
                return new ushort[16];
            }
        }

        private readonly Recorder _cp;
        private readonly SystemSettings _settings;

        public ServiceTests()
        {
            // Clears the container so that each test starts with no services left from another
            // test.
            Mvx.ClearAll();
            Mvx.RegisterSingleton<ILocalizedStringService>(new TestStrings());
            Mvx.RegisterSingleton<IPersistenceService>(new TestStore());
            var cp = DispatchProxy.Create<ICPService, Recorder>();
            Mvx.RegisterSingleton(cp);
            // The proxy's static type is the interface; casting through object reaches the
            // Recorder underneath, so the test can read its calls.
            _cp = (Recorder)(object)cp;
            // Constructing App registers the managers; the instance is not kept.
            new App();
            _settings = Mvx.Resolve<SystemSettings>();
        }

        [Fact]
        public void ModelsAreDuplicatedActivatedAndDeleted()
        {
            var manager = Mvx.Resolve<ModelManager>();
            var original = _settings.CurrentModel;
            var activations = 0;
            manager.ModelActivated += (s, e) => activations++;

            manager.Duplicate(original);
            var copy = _settings.Models.Last();
            // The copy gets the next number in its name, id 1 and sort order 2. It gets a
            // different model match with a warning for it, and its own drive mode objects. It does
            // not become current.
            Assert.Equal("Car 2", copy.Name);
            Assert.Equal(1, copy.Id);
            Assert.Equal(2, copy.SortOrder);
            Assert.NotEqual(original.ModelMatch, copy.ModelMatch);
            Assert.Contains(EWarning.DuplicateModelMatch, copy.Warnings);
            Assert.NotSame(original.DriveModes[0], copy.DriveModes[0]);
            Assert.Same(original, _settings.CurrentModel);

            Assert.True(manager.ActivateModel(copy));
            Assert.Same(copy, _settings.CurrentModel);
            Assert.Equal(1, activations);

            // Deleting the current model activates the one left, which cannot be deleted.
            Assert.True(manager.Delete(copy));
            Assert.Same(original, _settings.Models.Single());
            Assert.Same(original, _settings.CurrentModel);
            Assert.Equal(2, activations);
            // The original is now the only model, so it cannot be deleted.
            Assert.False(manager.CanDelete(original));
        }

        [Fact]
        public void TheDriveModeSwitchMakesTheCpsModeCurrent()
        {
            var model = _settings.CurrentModel;
            var sport = model.CreateDriveMode();
            model.DriveModes.Add(sport);
            var manager = Mvx.Resolve<DriveModeManager>();
            var activated = 0;
            manager.DriveModeActivated += (s, e) => activated++;

            // As the background monitor does on the CP's drive-mode event.
            _cp.DriveMode = (EDriveMode)sport.Id;
            manager.HandleDriveModeEvent();

            Assert.Same(sport, model.CurrentDriveMode);
            Assert.Equal(1, activated);
        }

        [Fact]
        public void ATimerRunsDownAndIsReset()
        {
            // Resolved only to construct the timer manager before the button events; the result is
            // not used.
            Mvx.Resolve<TimerManager>();
            var service = Mvx.Resolve<TimerService>();
            var settings = _settings.CurrentModel.Timer1Settings;
            settings.Type = TimerType.CountDown;
            settings.Duration = TimeSpan.FromMilliseconds(200);
            settings.OtfButton = Trimmer.Aux5;
            var timer = service.GetTimer(TimerManager.TIMER1_ID);
            var pressed = new List<bool>();
            timer.TrimmerPressed += (s, running) => pressed.Add(running);

            // A short click of the timer's button on the transmitter starts it.
            var monitor = Mvx.Resolve<MonitorStatus>();
            monitor.HandleCPButtonEvent(Trimmer.Aux5, 0);
            monitor.HandleCPButtonEvent(Trimmer.Aux5, 1);
            // The click starts the timer; the handler's argument, true, is whether it is running.
            Assert.Equal(new[] { true }, pressed);
            // 300 ms is longer than the 200 ms count-down, so the timer has run out: it is
            // stopped, at 100 progress and zero time left.
            Thread.Sleep(300);

            Assert.False(timer.IsRunning);
            Assert.Equal(100, timer.Progress);
            Assert.Equal(TimeSpan.Zero, timer.Value);

            // The reset puts the progress back to 0 and the time left back to the full duration.
            service.ResetTimer(TimerManager.TIMER1_ID);
            Assert.Equal(0, timer.Progress);
            Assert.Equal(settings.Duration, timer.Value);
        }

        [Fact]
        public void AnAlertPlaysOnceWhenTheTemperaturePassesItsThreshold()
        {
            var alert = _settings.CurrentModel.AlertSettings.Temperature;
            alert.Enabled = true;
            alert.Threshold = 60;
            alert.Sound = AlertSound.Alarm;
            var notifier = DispatchProxy.Create<INotificationService, Recorder>();
            // The notifier is a separate Recorder from the CP's, so only its own calls are
            // counted.
            Mvx.Resolve<AlertManager>().SetNotificationService(notifier);
            var monitor = Mvx.Resolve<MonitorStatus>();

            // 50 is below the threshold of 60, 70 passes it and 75 stays above it; only the
            // crossing plays a tone.
            monitor.HandleTelemetryRpmEvent(new TelemetryRpmData(740, 6000, 50), 0);
            monitor.HandleTelemetryRpmEvent(new TelemetryRpmData(740, 6000, 70), 0);
            monitor.HandleTelemetryRpmEvent(new TelemetryRpmData(740, 6000, 75), 0);

            var played = Assert.Single(((Recorder)(object)notifier).Calls);
            Assert.Equal(nameof(INotificationService.PlayTone), played.Name);
            Assert.Equal(AlertSound.Alarm, played.Args[0]);
        }

        [Fact]
        public void J34TheRossGroupOfADriveModeReachesTheCp()
        {
            // A drive mode saved before it had a ROSS group gets one when loaded.
            Assert.NotNull(JsonConvert.DeserializeObject<DriveMode>("{\"Ross\":null}").Ross);
            var model = _settings.CurrentModel;
            model.RossActive = true;
            // Starting the observer pushes the whole model; clearing the calls afterwards leaves
            // only those made by the changes below.
            Assert.True(Mvx.Resolve<SplashScreenViewModel>().StartSettingsObserver());
            _cp.Calls.Clear();

            // What the ROSS screen binds: the group of the current drive mode.
            var ross = model.CurrentDriveMode.Ross;
            ross.SpeedOtfButton = Trimmer.HButton;
            ross.ServoSpeed = 40;
            Assert.Contains(_cp.Calls, c => c.Name == nameof(ICPService.SetRossOtfButton) && (Trimmer)c.Args[0] == Trimmer.HButton);
            // The servo speed is sent with RossAuxChannel + 1 as its channel argument and 40 as
            // the speed.
            Assert.Contains(_cp.Calls, c => c.Name == nameof(ICPService.SetServoSpeed) && (int)c.Args[1] == model.RossAuxChannel + 1 && (int)c.Args[2] == 40);
        }

        [Fact]
        public void TheObserverPushesTheModelAndThenEachChangeToTheCp()
        {
            // As the splash screen starts it, on the CP registered for the app.
            Assert.True(Mvx.Resolve<SplashScreenViewModel>().StartSettingsObserver());
            var calls = _cp.Calls.Select(c => c.Name).ToList();
            // The first call opens the model dump; the drive-mode table and the dump push follow.
            Assert.Equal(nameof(ICPService.InitializeModelDump), calls.First());
            Assert.Contains(nameof(ICPService.SetDriveModeTable), calls);
            Assert.Contains(nameof(ICPService.PushModelDump), calls);

            _cp.Calls.Clear();
            _settings.CurrentModel.Name = "Buggy";
            // A name change makes no CP call, while reversing channel 2 sends SetServoReverse(2,
            // true).
            Assert.Empty(_cp.Calls);
            _settings.CurrentModel.Channels[2].ReverseChannel = true;
            Assert.Contains(_cp.Calls, c => c.Name == nameof(ICPService.SetServoReverse) && (byte)c.Args[0] == 2 && (bool)c.Args[1]);

            var manager = Mvx.Resolve<ModelManager>();
            manager.Duplicate(_settings.CurrentModel);
            var copy = _settings.Models.Last();
            _cp.Calls.Clear();
            // Activating the copy sends its model match id and pushes the dump again.
            manager.ActivateModel(copy);
            Assert.Contains(_cp.Calls, c => c.Name == nameof(ICPService.SetModelMatchId) && (byte)c.Args[0] == copy.ModelMatch);
            Assert.Contains(_cp.Calls, c => c.Name == nameof(ICPService.PushModelDump));
        }

        [Fact]
        public void TheBackgroundMonitorPollsOnAfterAFailedRead()
        {
            var cp = DispatchProxy.Create<ICPService, UnansweredCp>();
            // Registers the failing CP in place of the recorder, so the monitor created next uses
            // it.
            Mvx.RegisterSingleton(cp);
            var monitor = new PritaRen.UI.CPBackgroundMonitor();
            monitor.Initialize();
            monitor.StartMonitoring();

            var reads = (UnansweredCp)(object)cp;
            // Waits at most 100 × 20 ms, about two seconds. Three reads show that polling went on
            // after the first read threw.
            for (var i = 0; i < 100 && Volatile.Read(ref reads.Reads) < 3; i++) Thread.Sleep(20);
            Assert.True(Volatile.Read(ref reads.Reads) >= 3);
        }
    }
}
