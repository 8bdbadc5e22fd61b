using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Platform;
using PritaRen.Core;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using PritaRen.UI;
using PritaRen.UI.DX6RApp;
using PritaRenApp;
using Xunit;

namespace PritaRen.Tests
{
    /// <summary>
    /// The CP as the program reaches it: the services PritaRenAppSetup and App register, and the
    /// background monitor, over the device stand-in started as an old CP (firmware 2.2.0) whose
    /// physical inputs come from a file.
    /// </summary>
    public class DeviceTests : IClassFixture<DeviceTests.Device>
    {
        public class Device : IDisposable
        {

            /// <summary>
            /// libc's own setenv and unsetenv, so native code sees the values; DashboardTests uses
            /// these too.
            /// </summary>
            [DllImport("libc")]
            internal static extern int setenv(string name, string value, int overwrite);

            [DllImport("libc")]
            internal static extern int unsetenv(string name);

            public readonly string Inputs = Path.GetTempFileName();
            public readonly ICPService Cp;

            public Device()
            {
                // The stand-in reads its settings when the library starts.
                setenv("SG3_INPUT_FILE", Inputs, 1);
                setenv("SG3_FIRMWARE_VERSION", "2.2.0", 1);
                // The container is static, so registrations left by an earlier fixture in the same
                // process are cleared before new ones.
                Mvx.ClearAll();
                Mvx.RegisterSingleton<ILocalizedStringService>(new TestStrings());
                Mvx.RegisterSingleton<IPersistenceService>(new TestStore());
                PritaRenAppSetup.InitializeFirstChance(null);
                new App();
                var monitor = new CPBackgroundMonitor();
                // Initialize returns the CP service the tests talk to; StartMonitoring then begins
                // the polling that feeds MonitorStatus.
                Cp = monitor.Initialize();
                monitor.StartMonitoring();
            }

            public void Dispose()
            {
                // The CP is terminated before the input file it reads is deleted.
                Cp.Terminate();
                unsetenv("SG3_INPUT_FILE");
                unsetenv("SG3_FIRMWARE_VERSION");
                File.Delete(Inputs);
            }
        }

        private readonly Device _device;
        private readonly ICPService _cp;

        public DeviceTests(Device device)
        {
            _device = device;
            _cp = device.Cp;
        }

        private static void WaitFor(Func<bool> done)
        {
            // Polls up to 250 times at 20 ms, about 5 s, then asserts once more, so a timeout
            // fails on a false result.
            for (var i = 0; i < 250 && !done(); i++) Thread.Sleep(20);
            Assert.True(done());
        }

        [Fact]
        public void SettingsWrittenComeBack()
        {
            Assert.True(_cp.IsInitialized);
            Assert.StartsWith("STANDIN00001", Mvx.Resolve<SystemSettings>().SerialNumber);

            _cp.SetModelMatchId(7);
            _cp.SetThrottleRate(EDriveMode.Normal, 80);
            _cp.SetAwsSettings(EDriveMode.Normal, EAWSMode.UseRear, true, 40);
            _cp.SetAvcSettings(EDriveMode.Normal, true, 30, -20, 50);
            _cp.SetTrimPercent(EDriveMode.Normal, Trimmer.BTrimmerRev, 12);

            Assert.Equal(7, _cp.GetModelMatchId());
            Assert.Equal(80, _cp.GetThrottleRate());
            // The rear rate passed to SetAwsSettings, 40, is what comes back here.
            Assert.Equal(40, _cp.GetSteeringRearRate());
            _cp.GetAvcSettings(out var priority, out var steeringGain, out var throttleGain);
            // SetAvcSettings took 30, -20 and 50 in that order, and they come back as (priority
            // 50, steering 30, throttle -20).
            Assert.Equal((50, 30, -20), (priority, steeringGain, throttleGain));
            // Set for BTrimmerRev and read for BTrimmerNorm: both reach the same stored trim.
            Assert.Equal(12, _cp.GetTrimPercent(Trimmer.BTrimmerNorm));
        }

        [Fact]
        public void ABindCompletesWithItsType()
        {
            _cp.SetBindingType(BindType.DsmR22ms);
            _cp.StartBinding(EFrameRate.FRAMERATE_22_MS);

            var type = BindType.NotBound;
            // type is overwritten through the out parameter on each poll, so it holds the type
            // reported with the bound state.
            WaitFor(() => _cp.GetBindStatus(out type) == EBindState.RFSTATE_BOUND);
            Assert.Equal(BindType.DsmR22ms, type);
        }

        [Fact]
        public void InputsAndTelemetryReachTheMonitor()
        {
            var monitor = Mvx.Resolve<MonitorStatus>();
            var clicks = new List<ClickEventArgs>();
            var presses = 0;
            monitor.TrimmerClicked += (s, e) => { lock (clicks) clicks.Add(e); };
            monitor.CalibrationTrimmerPressed += (s, e) => Interlocked.Increment(ref presses);
            monitor.InputValuesNeeded = true;

            // Stick, trim, telemetry and a button press go in together; the release is held back
            // below.
            File.AppendAllText(_device.Inputs, "stick throttle 2000\ntrim A up\ntelemetry qos 0 0 0 0 3 0 650\nbutton E press\n");
            // Button reports reach the monitor on pool tasks, so the release follows once the press is in.
            WaitFor(() => presses == 1);
            File.AppendAllText(_device.Inputs, "button E release\n");

            // Both the throttle input and PercentM1 are expected at 100 after the stick line.
            WaitFor(() => monitor.ThrottleInputPercent == 100 && monitor.PercentM1 == 100);
            WaitFor(() => monitor.TrimPercent(Trimmer.ATrimmerNorm) == 1);
            WaitFor(() => monitor.RxVoltageIsValid);
            // The qos value 650 comes through as 6.5 V.
            Assert.Equal(6.5f, monitor.RxVoltage);
            Assert.Equal(7, monitor.SignalStrengthBars);
            Assert.Equal(0x7F, TelemetryLogger.GetInstance().CurrentPacket[0]);
            // The control a user picks for a timer start (button E) is the one the transmitter reports.
            WaitFor(() => { lock (clicks) return clicks.Exists(c => c.ClickType == ClickType.ShortClick && c.Trimmer == Trimmer.EButton); });
            // The trim line appears as a Trim click on trimmer A.
            lock (clicks) Assert.Contains(clicks, c => c.ClickType == ClickType.Trim && c.Trimmer == Trimmer.ATrimmerNorm);
            // Reset, since the monitor is shared with the other tests of the fixture.
            monitor.InputValuesNeeded = false;
        }

        [Fact]
        public void AControlOtherThanATrimGoesToTheCpByTheIdItsEventsCarry()
        {
            var monitor = Mvx.Resolve<MonitorStatus>();
            File.AppendAllText(_device.Inputs, "trim J up\n");
            // The step is read back from the CP for the control the event named (knob J).
            WaitFor(() => monitor.TrimPercent(Trimmer.JKnob) == 1);
        }

        [Fact]
        public async Task AFirmwareUpdateReportsProgressAndEndsWithTheNewVersion()
        {
            var firmware = Mvx.Resolve<IFirmwareManager>();
            firmware.SetCPVersionInfo(_cp.GetVersionData());
            Assert.False(firmware.IsCPSupported());

            // The firmware the app bundles, chosen as a file.
            var file = Path.GetTempFileName();
            // Copies the firmware embedded in the CPService assembly to a temporary file, so the
            // update goes through the file path.
            using (var bundled = typeof(CPService).Assembly.GetManifestResourceStream("Assets/Firmware/firmware.sax"))
            using (var copy = File.Create(file))
                bundled.CopyTo(copy);
            var log = new StringWriter();
            var console = Console.Out;
            // Console output is captured to find the progress lines, and restored in finally even
            // if the update throws.
            Console.SetOut(log);
            try
            {
                Assert.True(await firmware.UpdateCPFromFile(file));
            }
            finally
            {
                Console.SetOut(console);
                File.Delete(file);
            }

            Assert.Contains("CP update progress 100%", log.ToString());
            // The version data is read again from the CP, so the new version is the one reported
            // after the update.
            firmware.SetCPVersionInfo(_cp.GetVersionData());
            Assert.Equal("2.03.00", firmware.InstalledFirmwareVersion);
            Assert.True(firmware.IsCPSupported());
        }
    }
}
