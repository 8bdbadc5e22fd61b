/*
 * Starts the app in this process through AndroidHost, once per test, with its own temporary data
 * folder and with settings written both into the host's dictionary and into the process
 * environment through libc. The constructor makes the folder, Saved writes earlier settings into
 * it before Start, and Dispose stops a started app, removes every setting that Set wrote from both
 * places, and deletes the folder. The shared helpers Input, Until and OnUi from UiTests drive the
 * screen. RunStart instead runs Start.dll as a child process, writes each input line once its
 * awaited text appears in the output, and returns the exit code with the merged output.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Android.App;
using MvvmCross.Platform;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using PritaRen.Core.ViewModels;
using PritaRen.UI;
using PritaRen.UI.Common;
using Xunit;
using static PritaRen.Tests.UiTests;

namespace PritaRen.Tests
{
    /// <summary>
    /// The start-up jobs: the app started on the Android host stand-in as Android starts it, each
    /// test with its own data folder and settings. A crash ends the process and a boot comes with a
    /// fresh one, so those two run the start project as a child process.
    /// </summary>
    public class StartTests : IDisposable
    {
        /// <summary>
        /// Writes the C library's process environment; an overwrite argument of 1 replaces a value
        /// that is already there.
        /// </summary>
        [DllImport("libc")]
        internal static extern int setenv(string name, string value, int overwrite);

        [DllImport("libc")]
        internal static extern int unsetenv(string name);

        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets a fresh folder from a new
        /// Guid.
        /// </summary>
        private readonly string _data = Path.Combine(Path.GetTempPath(), "pritaren-start-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Holds each name Set has written, so Dispose can undo it; setting a name again only
        /// replaces its value.
        /// </summary>
        private readonly Dictionary<string, string> _settings = new Dictionary<string, string>();
        /// <summary>
        /// Becomes true only in Start, so Dispose stops no app in tests that never started one
        /// here, such as the RunStart tests.
        /// </summary>
        private bool _started;

        public StartTests()
        {
            // The shared_prefs subfolder exists before any test runs, so Saved can write into it.
            Directory.CreateDirectory(Path.Combine(_data, "shared_prefs"));
            // Goes through Set, so the data folder setting is also removed again in Dispose.
            Set(AndroidHost.DataDirSetting, _data);
        }

        public void Dispose()
        {
            // The app stops before its settings are removed and its folder is deleted.
            if (_started) StopApp();
            foreach (var name in _settings.Keys)
            {
                AndroidHost.Settings.Remove(name);
                unsetenv(name);
            }
            Directory.Delete(_data, true);
        }

        /// <summary>
        /// A setting of the host (read from its dictionary) or of the device (read from the
        /// environment when the library starts).
        /// </summary>
        private void Set(string name, string value)
        {
            _settings[name] = value;
            AndroidHost.Settings[name] = value;
            setenv(name, value, 1);
        }

        /// <summary>
        /// The settings the app saved before, as its PersistenceService keeps them.
        /// </summary>
        private void Saved(string settingsJson)
        {
            // The JSON text is serialized as a JSON string, so the file holds it quoted, e.g.
            // {"SETTINGS":"{\"Username\":\"Ann\"}"}.
            File.WriteAllText(Path.Combine(_data, "shared_prefs", "settings.json"), "{\"SETTINGS\":" + System.Text.Json.JsonSerializer.Serialize(settingsJson) + "}");
        }

        private void Start()
        {
            _started = true;
            AndroidHost.Start(typeof(SplashScreenActivity).Assembly);
        }

        /// <summary>
        /// Polls the screen text on the UI thread every 50 ms, for up to 20 seconds.
        /// </summary>
        internal static void UntilShown(string text) => Until(() => AndroidHost.Screen().Contains(text));

        private static void TapToEnd(string id)
        {
            Input("tap " + id);
            // The tap must leave no activity; AndroidHost.Ended tells how the app ended.
            Assert.Equal("no activity left", AndroidHost.Ended);
        }

        [Fact]
        public void J1StartUpLoadsTheSettingsPushesTheModelToTheDeviceAndShowsTheDashboard()
        {
            Saved("{\"OobeCompleted\":true,\"Username\":\"Ann\"}");
            Start();
            UntilShown("ViewPager #dashViewPagerNoTel page=0");

            var settings = Mvx.Resolve<SystemSettings>();
            Assert.Equal("Ann", settings.Username);
            Assert.Same(settings, Mvx.Resolve<MainViewModel>().Settings);
            Assert.Equal("STANDIN00001", settings.SerialNumber);
            var cp = Mvx.Resolve<ICPService>();
            // The device reports the loaded model's throttle rate, so the model was sent; the next
            // check rules out both values being zero.
            Assert.Equal(settings.CurrentModel.CurrentDriveMode.ThrottleBrake.ThrottleRate, cp.GetThrottleRate());
            Assert.NotEqual(0, cp.GetThrottleRate());
            Assert.Equal(3, Mvx.Resolve<DashboardViewModel>().Pages.Count);
            Assert.Contains("#timer1ButtonTouchArea \"Timer 1\"", AndroidHost.Screen());
        }

        [Fact]
        public void J2AnOldDeviceIsUpdatedAfterTheRadioSleptAndWokeAndTheAppCloses()
        {
            // Not 2.2.0: DeviceTests update that version within this process.
            Set("SG3_FIRMWARE_VERSION", "2.1.0");
            Saved("{\"CpUpdateWorkaroundNeeded\":true}");
            Start();
            UntilShown("Put the radio to sleep and wake it again");
            Input("screen off");
            Input("screen on");
            UntilShown("Firmware update complete. The app will close.");

            var version = Mvx.Resolve<ICPService>().GetVersionData();
            Assert.Equal("2.3.0", $"{version.FirmwareMajor}.{version.FirmwareMinor}.{version.FirmwareBuild}");
            Assert.False(Mvx.Resolve<SystemSettings>().CpUpdateWorkaroundNeeded);
            TapToEnd("btn_dialog_single");
        }

        [Theory]
        [InlineData(AndroidHost.BuildModelSetting, "Pixel 7")]
        [InlineData("SG3_PRESENT", "0")]
        [InlineData("SG3_PROTOCOL_VERSION", "2")]
        public void J3AnUnsupportedPhoneOrAnAbsentOrMismatchedDeviceIsRefusedAndTheAppCloses(string setting, string value)
        {
            Set(setting, value);
            Start();
            UntilShown("This radio module is not supported.");
            TapToEnd("btn_dialog_single");
        }

        [Fact]
        public void J4AfterTheBootTheReceiverStartsTheAppOnce()
        {
            Saved("{\"OobeCompleted\":true}");
            // Waits for MainActivity and then types "boot", then waits for "Already Started" and
            // types "quit".
            var run = RunStart(_data, new Dictionary<string, string> { [AndroidHost.BootSetting] = "1" }, ("== MainActivity", "boot"), ("Already Started", "quit"));

            Assert.Equal(0, run.Code);
            Assert.Contains("toast: Starting PritaRen", run.Output);
            // Splitting on the text gives 2 parts only if it appears once, so the splash screen
            // was created only once.
            Assert.Equal(2, run.Output.Split("SplashScreenActivity(): OnCreate").Length);
        }

        [Fact]
        public void J5AFailedModelPushIsReportedAfterItsDialogAndEndsTheApp()
        {
            var run = RunStart(_data, new Dictionary<string, string> { ["SG3_REFUSE_MODEL"] = "1" }, ("The model could not be sent to the radio.", "tap btn_dialog_single"));

            Assert.Equal(10, run.Code);
            Assert.Contains("AppCenter error: PritaRen.Core.Services.SettingsToCPObserverException: Splash Screen: Model Push Failed.", run.Output);
            Assert.Contains("AppCenter attachment Log.txt:", run.Output);
        }

        [Fact]
        public void J7TheMainScreenTakesTheModelsColourAndImageAndFollowsTheDriveModeSwitch()
        {
            // Starts empty; lines appended later, such as "drivemode 1", reach the app as device
            // input.
            var inputs = Path.Combine(_data, "inputs.txt");
            File.WriteAllText(inputs, "");
            Set("SG3_INPUT_FILE", inputs);
            Start();
            Until(() => PritaRenActivityManager.CurrentActivity is ModelSetupActivity);
            var model = Mvx.Resolve<SystemSettings>().CurrentModel;
            // The colour is set on the UI thread before the wizard, so it can be checked later as
            // the main screen's accent.
            OnUi(() => model.ModelColorHex = "#41C8F5");
            Input("tap \"Start\"");
            FinishTheWizard();
            Until(() => PritaRenActivityManager.CurrentActivity is MainActivity);
            Assert.Equal(Android.Graphics.Color.ParseColor("#41C8F5"), OnUi(() => PritaRenActivityManager.CurrentActivity.GetPrimaryAccentColor()));
            Assert.Contains("ImageView #idIvCarImage @awd", AndroidHost.Screen());

            // A second drive mode, added on the screen the header opens.
            Input("tap tvDriveMode");
            Input("tap \"Add drive mode\"");
            Input("back");
            File.AppendAllText(inputs, "drivemode 1\n");
            UntilShown("#tvDriveMode \"  Drive Mode 2\"");
            // The header follows the switch again once the screen is back on.
            Input("screen off");
            Input("screen on");
            File.AppendAllText(inputs, "drivemode 0\n");
            // The trailing newline matches only the exact label, not the start of "  Drive Mode
            // 2".
            UntilShown("#tvDriveMode \"  Drive Mode\"\n");
        }

        [Fact]
        public void J10TheDashboardsTotalTimeCountsWholeDaysInItsHours()
        {
            // 1.02:03:04 is 1 day, 2 hours, 3 minutes and 4 seconds, so 24 + 2 = 26 hours; the
            // seconds are left out of the match.
            Saved("{\"OobeCompleted\":true,\"TotalDriveTime\":\"1.02:03:04\"}");
            Start();
            UntilShown("#totalTimeValue \"26:03:");
        }

        /// <summary>
        /// Runs the start project in a process of its own with this data folder and these
        /// settings; each step waits for its text in the output, then types its input line.
        /// </summary>
        internal static (int Code, string Output) RunStart(string data, Dictionary<string, string> settings, params (string Await, string Input)[] steps)
        {
            // Uses DOTNET_HOST_PATH when it is set and plain "dotnet" otherwise; Start.dll must
            // sit beside the test assembly.
            var info = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet", Path.Combine(AppContext.BaseDirectory, "Start.dll"))
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true
            };
            // The child gets settings only through its environment, not through
            // AndroidHost.Settings.
            info.Environment[AndroidHost.DataDirSetting] = data;
            foreach (var setting in settings) info.Environment[setting.Key] = setting.Value;
            var output = new StringBuilder();
            using (var process = Process.Start(info))
            {
                // Standard output and standard error go into one builder; their handlers run on
                // separate threads, so each append takes the lock.
                process.OutputDataReceived += (_, e) => { lock (output) output.AppendLine(e.Data); };
                process.ErrorDataReceived += (_, e) => { lock (output) output.AppendLine(e.Data); };
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
                foreach (var step in steps)
                {
                    // The output grows on the reader threads, so it is read under its lock.
                    for (var deadline = DateTime.UtcNow.AddSeconds(30); !Shown(output, step.Await); Thread.Sleep(50))
                        if (DateTime.UtcNow >= deadline) lock (output) Assert.Fail("timed out on " + step.Await + ":\n" + output);
                    process.StandardInput.WriteLine(step.Input);
                }
                // Gives the app 30 seconds to end after the last input.
                if (!process.WaitForExit(30000)) lock (output) Assert.Fail("the app did not end:\n" + output);
                // The call without a timeout also waits for the redirected streams to be read to
                // their end, so the output is complete.
                process.WaitForExit();
                lock (output) return (process.ExitCode, output.ToString());
            }
        }

        private static bool Shown(StringBuilder output, string text)
        {
            // Searches all output so far, so text shown before an earlier step also satisfies a
            // later step that waits for it.
            lock (output) return output.ToString().Contains(text);
        }
    }
}
