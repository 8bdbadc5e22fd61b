/*
 * Starts a separate copy of the app on a fresh temp data folder and feeds it transmitter input by
 * appending lines to a text file named in the SG3_INPUT_FILE environment variable. The StartTests
 * helpers start the wizard, finish it, tap pages and wait for screen text. Click waits until
 * MonitorStatus reports each press before it writes the release. Dispose stops the app before
 * removing the folder and the environment variable.
 */
using System;
using System.IO;
using Android.App;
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
    /// J51: the transmitter's controls scroll the screens, the app started on a fresh data folder
    /// with the device's inputs from a file.
    /// </summary>
    public class ScrollTests : IDisposable
    {
        /// <summary>
        /// The GUID makes the folder unique for each test instance.
        /// </summary>
        private readonly string _data = Path.Combine(Path.GetTempPath(), "pritaren-scroll-" + Guid.NewGuid().ToString("N"));

        private string Inputs => Path.Combine(_data, "inputs.txt");

        public ScrollTests()
        {
            Directory.CreateDirectory(_data);
            // The input file starts empty; each step appends a line to it.
            File.WriteAllText(Inputs, "");
            AndroidHost.Settings[AndroidHost.DataDirSetting] = _data;
            // The last argument, 1, overwrites any value the variable already has.
            setenv("SG3_INPUT_FILE", Inputs, 1);
        }

        public void Dispose()
        {
            // The app is stopped before its data folder is deleted.
            StopApp();
            AndroidHost.Settings.Remove(AndroidHost.DataDirSetting);
            unsetenv("SG3_INPUT_FILE");
            Directory.Delete(_data, true);
        }

        [Fact]
        public void J51TheSticksClicksScrollTheWizardsPageAndTheRollerScrollsASetupScreen()
        {
            StartOnTheWizardsReceiverPage();
            Click("steering");
            // A click of the steering control scrolls the receiver page down to 50, and a click of
            // throttle scrolls it back to 0.
            UntilShown("ScrollView #receiver_type_content scroll=50");
            Click("throttle");
            UntilShown("ScrollView #receiver_type_content scroll=0");

            FinishTheWizard();
            TapOnPage("dashViewPagerNoTel 2", "\"Settings\"");
            // The roller's trim up and down scroll the settings page down and back up.
            File.AppendAllText(Inputs, "trim ROLLER up\n");
            UntilShown("ScrollView #scrollable_vertical_scroll_layout scroll=50");
            File.AppendAllText(Inputs, "trim ROLLER down\n");
            UntilShown("ScrollView #scrollable_vertical_scroll_layout scroll=0");
        }

        /// <summary>
        /// A click of a control: the release follows once the app has had the press, as a finger's
        /// does.
        /// </summary>
        private void Click(string control)
        {
            // The handler is attached before the press is written, so the event cannot be raised
            // before anything is listening.
            var pressed = false;
            EventHandler<Tuple<Trimmer, byte>> press = (_, e) => pressed = true;
            Mvx.Resolve<MonitorStatus>().CalibrationTrimmerPressed += press;
            File.AppendAllText(Inputs, "button " + control + " press\n");
            Until(() => pressed);
            // Detached so a later click's press does not set this click's flag.
            Mvx.Resolve<MonitorStatus>().CalibrationTrimmerPressed -= press;
            File.AppendAllText(Inputs, "button " + control + " release\n");
        }
    }
}
