using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Android.App;
using Android.Views;
using Android.Widget;
using MvvmCross.Platform;
using PritaRen.Core.Models;
using PritaRen.UI;
using PritaRen.UI.Common;
using Xunit;
using static PritaRen.Tests.StartTests;
using static PritaRen.Tests.UiTests;

namespace PritaRen.Tests
{
    /// <summary>
    /// The dashboard's telemetry page (1) and setup page (3) of the app UiTests start with a telemetry
    /// receiver, its telemetry fed through the device's input file.
    /// </summary>
    public class DashboardTests : IClassFixture<DashboardTests.TelemetryApp>
    {
        public class TelemetryApp : IDisposable
        {
            public readonly string Inputs = Path.GetTempFileName();
            private readonly RunningApp _app;

            public TelemetryApp()
            {
                // Set through libc, because on Unix Environment.SetEnvironmentVariable changes
                // only .NET's own copy, which native code does not see.
                DeviceTests.Device.setenv("SG3_INPUT_FILE", Inputs, 1);
                _app = new RunningApp();
            }

            public void Dispose()
            {
                // The app is stopped first, so nothing still running reads the input file after it
                // is deleted.
                _app.Dispose();
                DeviceTests.Device.unsetenv("SG3_INPUT_FILE");
                File.Delete(Inputs);
            }
        }

        private readonly string _inputs;

        public DashboardTests(TelemetryApp app)
        {
            _inputs = app.Inputs;
            // A test that failed half-way may have left the RF dialog open.
            if (AndroidHost.Screen().StartsWith("== dialog")) Input("back");
        }

        /// <summary>
        /// Looked up on the UI thread in whichever activity is current at the time of the call.
        /// </summary>
        private static View Find(int id) => OnUi(() => PritaRenActivityManager.CurrentActivity.FindViewById(id));

        private static bool Shown(View view) => OnUi(() => view.Visibility == ViewStates.Visible);

        [Fact]
        public void J11TheVoltageToggleAlternatesTheReceiverAndPackGauges()
        {
            Input("choose dashViewPager 1");
            var rx = Find(Resource.Id.v_gauge_rx_voltage);
            var pack = Find(Resource.Id.v_gauge_battery_voltage);
            var rxFirst = Shown(rx);
            // Exactly one of the two gauges is shown at the start.
            Assert.NotEqual(rxFirst, Shown(pack));
            Input("tap comp_voltage_toggle");
            // One tap swaps which gauge is shown; the second tap restores the starting pair.
            Assert.Equal((!rxFirst, rxFirst), (Shown(rx), Shown(pack)));
            Input("tap comp_voltage_toggle");
            Assert.Equal((rxFirst, !rxFirst), (Shown(rx), Shown(pack)));
        }

        [Fact]
        public void J11TheGaugesDrawThemselves()
        {
            Input("choose dashViewPager 1");
            File.AppendAllText(_inputs, "telemetry rpm 5000 740 30\n");
            // The regex takes any CurrentValue followed by drawn text, so only that the gauge drew
            // itself is checked, not the value.
            Until(() => Regex.IsMatch(AndroidHost.Screen(), "GaugeView #v_gauge_temp CurrentValue=\\S+ drawn \""));
        }

        [Fact]
        public void J11TheReceiverGaugeShowsTheFedVoltageWithItsMinAndMax()
        {
            Input("choose dashViewPager 1");
            // Two readings in order, 650 then 610. The gauge shows the later one as 6.1, while min
            // and max keep 6.1 and 6.5.
            File.AppendAllText(_inputs, "telemetry qos 0 0 0 0 3 0 650\ntelemetry qos 0 0 0 0 3 0 610\n");
            UntilShown("GaugeView #v_gauge_rx_voltage CurrentValue=6.1");
            Assert.Contains("#v_gauge_rx_voltage_min \"6.1\"", AndroidHost.Screen());
            Assert.Contains("#v_gauge_rx_voltage_max \"6.5\"", AndroidHost.Screen());
        }

        [Fact]
        public void J11TheSpeedToggleSwitchesTheSpeedGaugeAndItsLabelBetweenRpmAndSpeed()
        {
            Input("choose dashViewPager 1");
            var model = Mvx.Resolve<SystemSettings>().CurrentModel;
            // The roll-out is set on the UI thread, through OnUi, before the rpm line is fed.
            OnUi(() => model.RollOut = 63.5f);
            File.AppendAllText(_inputs, "telemetry rpm 5000 740 30\n");
            UntilShown("GaugeView #v_gauge_speedometer CurrentValue=12000");
            var gauge = Find(Resource.Id.v_gauge_speedometer);
            // ToggleToSpeed is read by reflection because the gauge is held only as a View.
            var label = gauge.GetType().GetProperty("ToggleToSpeed");

            // 12000 RPM on a 63.5 mm roll-out is 45.7 km/h, shown in mph.
            Input("tap comp_speed_toggle");
            // 12000 rev/min × 0.0635 m = 762 m/min = 45.72 km/h, and 45.72 ÷ 1.609 ≈ 28.4 mph.
            UntilShown("GaugeView #v_gauge_speedometer CurrentValue=28.4");
            // Both the model's flag and the gauge's label flag follow the toggle.
            Assert.True(model.ShowRpmAsSpeed && (bool)OnUi(() => label.GetValue(gauge)));
            Input("tap comp_speed_toggle");
            UntilShown("GaugeView #v_gauge_speedometer CurrentValue=12000");
            Assert.False(model.ShowRpmAsSpeed || (bool)OnUi(() => label.GetValue(gauge)));
        }

        [Fact]
        public void J11ABatteryHeardFirstShowsItsDetailsUnderItsOwnOverview()
        {
            Input("choose dashViewPager 1");
            var overview = (TextView)Find(Resource.Id.battery_1_val);
            var current = (TextView)Find(Resource.Id.battery_1_current_val);
            // A real-time frame of the battery with index 1: 80 %, 1.00 A, 7.40 V.
            File.AppendAllText(_inputs, "telemetry 0x42 0 0x29 1 25 80 0x64 0 0xF4 1 0x74 0x0E 0xD8 0x0E 0xE4 0x02\n");
            // The overview row joins voltage and percent; Until waits for the frame to be read and
            // shown.
            Until(() => overview.Text == "7.40 V (80%)");
            Assert.Equal("1.00 A", OnUi(() => current.Text));
        }

        [Fact]
        public void J14RadioAndWiFiTurnedOffInTheRFDialogStayOffAndTheDeviceDropsTelemetry()
        {
            Input("choose dashViewPager 3");
            Input("tap \"Radio\"");
            Input("check WiFiStateSwitch");
            Input("check RFStateSwitch");
            // A long tap on OK applies both switched-off states.
            Input("longtap btn_oK");

            // The device reads its input file in order: the press comes after the packet it dropped.
            var monitor = Mvx.Resolve<MonitorStatus>();
            var presses = 0;
            // Counted with Interlocked because the event is raised off the test thread.
            monitor.CalibrationTrimmerPressed += (s, e) => Interlocked.Increment(ref presses);
            File.AppendAllText(_inputs, "telemetry qos 0 0 0 0 3 0 500\nbutton E press\nbutton E release\n");
            // The press and the release each raise the event. So two counts mean the qos line
            // before them has been read, and its 500 would show as 5 V had it not been dropped.
            Until(() => presses == 2);
            Assert.NotEqual(5f, monitor.RxVoltage);

            Input("tap \"Radio\"");
            // Reopened, the dialog shows both switches still unchecked.
            Assert.Contains("Switch #RFStateSwitch \"Radio\" [ ]", AndroidHost.Screen());
            Assert.Contains("Switch #WiFiStateSwitch \"Wi-Fi\" [ ]", AndroidHost.Screen());
            Input("check WiFiStateSwitch");
            Input("check RFStateSwitch");
            Input("longtap btn_oK");
            // Both are turned back on, so later tests run with radio and Wi-Fi enabled.
            Assert.True(Utils.IsRFEnabled() && Utils.IsWifiEnabled());
        }
    }

    /// <summary>
    /// The dashboard of a model without telemetry, the one a first start after the wizard gives.
    /// </summary>
    public class DashboardWithoutTelemetryTests
    {
        [Fact]
        public void J13AModelWithoutTelemetryShowsNoEmptyTextButton()
        {
            // A new data directory for each run, named with a GUID, so no earlier run's files are
            // read.
            var data = Path.Combine(Path.GetTempPath(), "pritaren-dashboard-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(data, "shared_prefs"));
            // SETTINGS holds a JSON string that is itself JSON with OobeCompleted true, so the app
            // starts past the wizard.
            File.WriteAllText(Path.Combine(data, "shared_prefs", "settings.json"), "{\"SETTINGS\":\"{\\\"OobeCompleted\\\":true}\"}");
            // Set before Start and removed in finally, so later starts use the default data
            // directory.
            AndroidHost.Settings[AndroidHost.DataDirSetting] = data;
            AndroidHost.Start(typeof(SplashScreenActivity).Assembly);
            try
            {
                // The setup page is built with the dashboard, all its pages being kept alive.
                Until(() => PritaRenActivityManager.CurrentActivity?.FindViewById(Resource.Id.row3_textbtn) != null);
                Assert.Equal(ViewStates.Gone, OnUi(() => PritaRenActivityManager.CurrentActivity.FindViewById(Resource.Id.row3_textbtn).Visibility));
            }
            finally
            {
                // The app is stopped before its data directory is deleted.
                StopApp();
                AndroidHost.Settings.Remove(AndroidHost.DataDirSetting);
                Directory.Delete(data, true);
            }
        }
    }
}
