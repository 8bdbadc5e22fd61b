/*
 * Drives the Alerts screen of the shared running app, as a user would, with text commands. Each
 * test is set up by the constructor, which captures console output, feeds a low temperature and
 * opens the screen. The test then flips switches and spinners, feeds temperatures straight to the
 * MonitorStatus from the container, and waits until the captured tone-player lines reach a count.
 * Dispose backs out of any open screens. It then resets the temperature alert's switch,
 * notification and speech, and restores the console, so tests can follow one another on the one
 * app.
 */
using System;
using System.IO;
using System.Linq;
using Android.App;
using MvvmCross.Platform;
using PritaRen.Core.Models;
using PritaRen.UI;
using PritaRen.UI.Common;
using PritaRen.UI.Views;
using Xunit;
using static PritaRen.Tests.UiTests;

namespace PritaRen.Tests
{
    /// <summary>
    /// The Alerts screen (J43) and the alerts it sets (J58, J50) on the app as UiTests starts it; each
    /// test starts on that screen. The temperature comes as the CP's background monitor hands it on,
    /// and what the tone player plays is read from its output.
    /// </summary>
    public class AlertTests : IClassFixture<RunningApp>, IDisposable
    {
        /// <summary>
        /// Collects all console output while a test runs; Played counts lines in it.
        /// </summary>
        private readonly StringWriter _played = new StringWriter();
        /// <summary>
        /// The console writer in place before the test, put back in Dispose so capture stops with
        /// the test.
        /// </summary>
        private readonly TextWriter _console = Console.Out;

        public AlertTests(RunningApp app)
        {
            // Wrapped with TextWriter.Synchronized because a bare StringWriter takes no lock, and
            // output may come from threads other than the test's.
            Console.SetOut(TextWriter.Synchronized(_played));
            // 20 lies below the threshold of 100 that the threshold test puts back, so the next
            // Feed(120) is a rise across it.
            Feed(20);
            Input("choose dashViewPager 3");
            Input("tap \"Alerts\"");
        }

        public void Dispose()
        {
            // Backs out at most three times and stops as soon as ShownInFrame gives null, so a
            // test left on the keyboard or a sub-screen still hands on a clear frame.
            for (var i = 0; i < 3 && ShownInFrame() != null; i++) Input("back");
            // Off, with a tone and no speech, so each test's first "check" turns the alert on from
            // the same state.
            Temperature.Enabled = false;
            Temperature.Notification = AlertNotificationType.Tone;
            Temperature.AlertSpeech = "";
            Console.SetOut(_console);
        }

        /// <summary>
        /// Looked up anew on each use, so it follows whichever model is current in the settings.
        /// </summary>
        private static ThresholdAlertSettings Temperature => Mvx.Resolve<SystemSettings>().CurrentModel.AlertSettings.Temperature;

        /// <summary>
        /// Only the third value, the temperature, differs between calls; the others are passed as
        /// they stand.
        /// </summary>
        private static void Feed(short temperature) => Mvx.Resolve<MonitorStatus>().HandleTelemetryRpmEvent(new TelemetryRpmData(740, 6000, temperature), 0);

        /// <summary>
        /// A prefix match: Played("tone") counts lines starting "TonePlayer: tone", and Played("say
        /// \"Hot motor\"") only lines with that speech.
        /// </summary>
        private int Played(string what) => _played.ToString().Split('\n').Count(l => l.StartsWith("TonePlayer: " + what));

        [Fact]
        public void J43TheSwitchTurnsAnAlertOnAndOff()
        {
            Input("check switch_alert_telemtemp");
            Assert.True(Temperature.Enabled);
            Feed(120);
            Until(() => Played("tone") == 1);

            Input("check switch_alert_telemtemp");
            Assert.False(Temperature.Enabled);
            // Going down to 20 and back up to 120 would cross the threshold again; the count
            // staying at 1 shows the switch turned the alert off.
            Feed(20);
            Feed(120);
            Assert.Equal(1, Played("tone"));
        }

        [Fact]
        public void J43TheChosenNotificationIsTheAlertsAndPlays()
        {
            Input("check switch_alert_telemtemp");
            // Item 1 of the spinner is the one the next line expects to be Vibrate.
            Input("choose spinner_telemtemp 1");
            Assert.Equal(AlertNotificationType.Vibrate, Temperature.Notification);
            Feed(120);
            Until(() => Played("vibrate") == 1);
            // The chosen notification replaces the tone rather than adding to it.
            Assert.Equal(0, Played("tone"));
        }

        [Fact]
        public void J50AVoiceAlertShowsItsSpeechTextTypedOnTheMacroKeyboardAndSaysIt()
        {
            // The speech-text row is gone until the voice notification (item 3) is chosen.
            Assert.Contains("LinearLayout #layout_telemtemp_speechtext (gone)", AndroidHost.Screen());
            Input("check switch_alert_telemtemp");
            Input("choose spinner_telemtemp 3");
            Assert.DoesNotContain("#layout_telemtemp_speechtext (gone)", AndroidHost.Screen());

            Input("tap edit_telemtemp_speechtext");
            // Typing waits for the macro keyboard activity. The return to MainActivity is then
            // awaited before AlertSpeech is read, so the text has been stored.
            Until(() => AndroidHost.Screen().StartsWith("== CustomKeyboardActivity"));
            Input("type edtText Hot motor");
            Until(() => AndroidHost.Screen().StartsWith("== MainActivity"));
            Assert.Equal("Hot motor", Temperature.AlertSpeech);
            Feed(120);
            Until(() => Played("say \"Hot motor\"") == 1);
        }

        [Fact]
        public void J43AThresholdEditedOnTheScreenIsAppliedWhenTheScreenIsLeft()
        {
            Input("check switch_alert_telemtemp");
            Feed(120);
            Until(() => Played("tone") == 1);
            // Applied anew, the alert sounds again for the new threshold.
            Input("type edit_alert_telemtemp_threshold 110");
            // Leaving the screen with back is the step that applies the typed threshold.
            Input("back");
            Feed(120);
            Until(() => Played("tone") == 2);
            // Dispose does not reset the threshold, so it is put back here for later tests.
            Temperature.Threshold = 100;
        }

        [Fact]
        public void J49AButtonsOnlyPickerTakesNoTrimmerMovedOnTheTransmitter()
        {
            Input("check switch_alert_telemtemp");
            Input("choose spinner_telemtemp 3");
            Input("tap telemtemp_trimmerbutton");
            var monitor = Mvx.Resolve<MonitorStatus>();
            // Two button events for trimmer A go to the monitor while the picker is open; the
            // second arguments are passed as they stand.
            monitor.HandleCPButtonEvent(Trimmer.ATrimmerNorm, 0);
            monitor.HandleCPButtonEvent(Trimmer.ATrimmerNorm, 1);
            // Lets the UI thread handle the events before the screen is read.
            AndroidHost.WaitIdle();
            // Trimmer A trims the throttle: taken, it would be offered for reassignment.
            Assert.DoesNotContain("Reassign", AndroidHost.Screen());
            Input("tap btn_dialog_ok");
            var button = OnUi(() => PritaRenActivityManager.CurrentActivity.FindViewById<TrimmerButton>(Resource.Id.telemtemp_trimmerbutton));
            // After OK the button still holds no trimmer, so the moved trimmer was not taken.
            Assert.Equal(Trimmer.None, OnUi(() => button.SelectedTrimmer));
        }

        [Fact]
        public void J50TheSystemKeyboardAskedForOnTheMacroKeyboardGoesAwayWithTheBackButton()
        {
            Input("check switch_alert_telemtemp");
            Input("choose spinner_telemtemp 3");
            Input("tap edit_telemtemp_speechtext");
            Until(() => AndroidHost.Screen().StartsWith("== CustomKeyboardActivity"));
            Input("tap btnBack");
            // Closing the macro keyboard asks for the system's.
            Input("tap dialogClose");
            Assert.Contains("== soft keyboard", AndroidHost.Screen());
            Input("tap btnBack");
            Assert.DoesNotContain("== soft keyboard", AndroidHost.Screen());
            // Closes the macro keyboard and backs out. The wait for MainActivity means the speech
            // field's screen is gone before Dispose runs.
            Input("tap dialogClose");
            Input("back");
            Until(() => AndroidHost.Screen().StartsWith("== MainActivity"));
        }

        [Fact]
        public void J55TheBatteryIndicatorsTextsHoldTheReading()
        {
            // As BatteryIndicator.DrawTextValue formats its percent (int) and voltage (decimal).
            var resources = Application.Context.Resources;
            Assert.Equal("87%", string.Format(resources.GetString(Resource.String.init_battery_glyph_percent), 87));
            // string.Format with no provider uses the current culture, so "4.2V" also relies on a
            // period decimal separator.
            Assert.Equal("4.2V", string.Format(resources.GetString(Resource.String.init_battery_glyph_voltage), 4.2m));
        }
    }
}
