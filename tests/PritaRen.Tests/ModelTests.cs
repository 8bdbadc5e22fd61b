/*
 * Runs unit tests on models and telemetry without the app running. The tests cover Model setup,
 * drive modes and aux features, a JSON round trip into a fresh Model, and how a model forwards
 * property changes. Other tests feed MonitorStatus its telemetry, button, trim and text-generator
 * events, and check Trimmer.IsTrimmer. The TrimCp proxy stands in for the CP where MonitorStatus
 * reads trim percents from it. TextPacket builds text-generator packets in the byte order the
 * monitor reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MvvmCross.Platform;
using Newtonsoft.Json;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using Xunit;

namespace PritaRen.Tests
{
    public class ModelTests
    {

        /// <summary>
        /// A CP that answers the trim percent of a trimmer with its enum value.
        /// </summary>
        public class TrimCp : DispatchProxy
        {
            protected override object Invoke(MethodInfo method, object[] args)
            {
                // Unboxes the first argument as int and narrows it to short, the method's return
                // type. For a trimmer argument the percent read back equals the enum's value,
                // which the trim test checks. Every other method returns null.
                return method.Name == nameof(ICPService.GetTrimPercent) ? (object)(short)(int)args[0] : null;
            }
        }

        public ModelTests()
        {
            // xUnit makes a new instance for each test, so each test gets a fresh TestStrings
            // registered as the localized string service.
            Mvx.RegisterSingleton<ILocalizedStringService>(new TestStrings());
        }

        [Fact]
        public void InitGivesANewModelItsChannelsAndOneCurrentDriveMode()
        {
            var model = new Model().Init();

            Assert.Equal("Car", model.Name);
            // Init numbers the channels' servos 0 to CHANNEL_COUNT - 1, in order.
            Assert.Equal(Enumerable.Range(0, Model.CHANNEL_COUNT), model.Channels.Select(c => c.ServoNumber));
            var mode = Assert.Single(model.DriveModes);
            Assert.Same(mode, model.CurrentDriveMode);
            Assert.Equal("Mode", mode.Name);
            Assert.Equal(0, mode.Id);
        }

        [Fact]
        public void DriveModesGetFreeIdsAndOneAuxSettingPerAuxFeature()
        {
            var model = new Model().Init();
            model.AuxFeaturesSetup.Add(new AuxFeatureSetup { Name = "Winch", AuxChannelNumber = 2 });
            // Validating after adding the feature gives the existing drive mode its aux setting,
            // which the next line sets.
            model.ValidateAuxFeatureAcrossDriveModes();
            model.DriveModes[0].AuxFeatures[0].InputOtfButton = Trimmer.CTrimmerNorm;

            // The new drive mode gets id 1, the first one not taken. After validation it copies
            // the existing drive mode's aux setting: channel 2 and the same button.
            var second = model.CreateDriveMode();
            model.DriveModes.Add(second);
            model.ValidateAuxFeatureAcrossDriveModes();

            Assert.Equal(1, second.Id);
            Assert.Equal(2, second.AuxFeatures.Single().AuxChannelNumber);
            Assert.Equal(Trimmer.CTrimmerNorm, second.AuxFeatures[0].InputOtfButton);
            // AuxChannelNumber 2 names Channels[3], so aux numbers here are one more than the
            // channel index.
            Assert.Same(model.Channels[3], model.AuxChannels.Single());

            // With no features set up, validation removes the aux settings from every drive mode.
            model.AuxFeaturesSetup.Clear();
            model.ValidateAuxFeatureAcrossDriveModes();
            Assert.All(model.DriveModes, m => Assert.Empty(m.AuxFeatures));
        }

        [Fact]
        public void ModelWithDriveModesChannelsAndMixesSurvivesAJsonRoundTrip()
        {
            var model = new Model().Init();
            model.AuxFeaturesSetup.Add(new AuxFeatureSetup { Name = "Lights", AuxChannelNumber = 1 });
            var sport = model.CreateDriveMode();
            sport.Name = "Sport";
            sport.Steering.Rate = 80;
            model.DriveModes.Add(sport);
            model.ValidateAuxFeatureAcrossDriveModes();
            model.Channels[Model.THROTTLE_CHANNEL].ReverseChannel = true;
            model.Channels[2].SubtrimValue = -12;
            var mix = new Mix { Name = "Brake mix", SourceChannelGroup = Model.THROTTLE_CHANNEL, TargetChannelGroup = 2, MixLeft = 40 };
            mix.ActivationDriveModes.Add(sport.Id);
            model.Mixes.Add(mix);
            model.AlertSettings.Rpm.Threshold = 9000f;
            model.Warnings.Add(EWarning.DuplicateModelMatch);

            // As the model import does it: the JSON is populated into a fresh Model.
            var json = JsonConvert.SerializeObject(model);
            var copy = new Model();
            JsonConvert.PopulateObject(json, copy);

            // The copy serializes to the same JSON. Json.NET's default populating reuses a
            // collection that already exists and adds to it, so an equal result also shows that
            // lists created by the constructor were not filled twice.
            Assert.Equal(json, JsonConvert.SerializeObject(copy));
            Assert.Equal(new[] { "Mode", "Sport" }, copy.DriveModes.Select(m => m.Name));
            Assert.Same(copy.DriveModes[0], copy.CurrentDriveMode);
            // The sport mode's steering never had its curve points set, so three is the number
            // CreateDriveMode gives it.
            Assert.Equal(3, copy.DriveModes[1].Steering.CustomCurvePoints.Count);
            // Holds sport's id, 1, from the mix's activation list.
            Assert.Equal(new byte[] { 1 }, copy.Mixes.Single().ActivationDriveModes);
            Assert.True(copy.HasWarnings);
        }

        [Fact]
        public void AModelRepeatsAChangeOnceAndOnlyFromTheDriveModesItHolds()
        {
            var model = new Model().Init();
            var first = model.CurrentDriveMode;
            var second = model.CreateDriveMode();
            model.DriveModes.Add(second);
            var names = new List<string>();
            model.PropertyChanged += (s, e) => names.Add(e.PropertyName);

            // Drive mode changes, as the drive-mode switch makes them, rewire the current one.
            model.CurrentDriveMode = second;
            model.CurrentDriveMode = first;
            model.CurrentDriveMode = second;
            names.Clear();
            first.Name = "Old";
            second.Name = "New";
            // Each mode in the list reports once as DriveModes.Name, and only the current mode
            // reports again as CurrentDriveMode.Name, so there are three names and not more.
            Assert.Equal(new[] { "DriveModes.Name", "DriveModes.Name", "CurrentDriveMode.Name" }, names);

            names.Clear();
            model.DriveModes.Remove(first);
            first.Name = "Gone";
            // After its removal the old mode's change raises nothing; only the removal itself is
            // reported, as DriveModes[].
            Assert.Equal(new[] { "DriveModes[]" }, names);
        }

        [Fact]
        public void TelemetryKeepsTheRangeOfValidReadingsUntilReset()
        {
            var monitor = new MonitorStatus();

            // The second reading has voltage and temperature at their type maximums. The asserted
            // values fit speed = 60,000,000 / second field: 6000 gives 10000, 3000 gives 20000 and
            // 4000 gives 15000. The 3000 reading still sets MaxSpeed, while its voltage is kept
            // out of MaxFlightPackVoltage.
            monitor.HandleTelemetryRpmEvent(new TelemetryRpmData(740, 6000, 30), 0);
            monitor.HandleTelemetryRpmEvent(new TelemetryRpmData(ushort.MaxValue, 3000, short.MaxValue), 0);
            monitor.HandleTelemetryRpmEvent(new TelemetryRpmData(720, 4000, 35), 0);

            Assert.True(monitor.SpeedIsValid);
            Assert.Equal(15000f, monitor.Speed);
            Assert.Equal(10000f, monitor.MinSpeed);
            Assert.Equal(20000f, monitor.MaxSpeed);
            // Voltages are hundredths of a volt: 720 is 7.2 and 740 is 7.4.
            Assert.Equal(7.2f, monitor.FlightPackVoltage);
            Assert.Equal(7.4f, monitor.MaxFlightPackVoltage);
            Assert.Equal(30f, monitor.MinTemperature);

            // The reset brings the speed range back to the current speed, 15000, and leaves the
            // lowest temperature at 30.
            monitor.ResetRpmStats();
            Assert.Equal(15000f, monitor.MinSpeed);
            Assert.Equal(15000f, monitor.MaxSpeed);
            Assert.Equal(30f, monitor.MinTemperature);
        }

        [Fact]
        public void EscRpmTakesOverTheSpeedFromTheRpmSensor()
        {
            var monitor = new MonitorStatus();

            monitor.HandleTelemetryEscEvent(new TelemetryEscData(1200, 810, 455, 2550, 0, 0, 0, 0, 0), 0);
            // Once ESC data is present, the RPM sensor's 6000 no longer sets the speed; the ESC's
            // 1200 stays.
            monitor.HandleTelemetryRpmEvent(new TelemetryRpmData(740, 6000, 30), 0);

            Assert.True(monitor.EscTelemetryPresent);
            Assert.Equal(1200f, monitor.Speed);
            Assert.Equal(1200f, monitor.EscRPM.Max);
            // The current is in hundredths: 2550 is 25.5.
            Assert.Equal(25.5f, monitor.EscMotorCurrent.Value);
        }

        [Fact]
        public void SignalBarsFallWithLostFramesAndDropToOneOnAHold()
        {
            var monitor = new MonitorStatus();

            // The second field looks like a count of lost frames: 10 gives 7 bars and 13 gives 4.
            // A 1 in the last field drops the bars to one.
            monitor.HandleTelemetryQosEvent(new TelemetryQosData(500, 10, 0));
            Assert.Equal(7, monitor.SignalStrengthBars);
            // A reading expires at a time in the future.
            Assert.True(monitor.QosEndOfLife > DateTime.Now);
            monitor.HandleTelemetryQosEvent(new TelemetryQosData(500, 13, 0));
            Assert.Equal(4, monitor.SignalStrengthBars);
            monitor.HandleTelemetryQosEvent(new TelemetryQosData(500, 13, 1));
            Assert.Equal(1, monitor.SignalStrengthBars);
            // 500 is read in hundredths, so the receiver voltage is 5 volts.
            Assert.Equal(5f, monitor.RxVoltage);
        }

        [Fact]
        public void AButtonPressAndReleaseMakeOneShortClick()
        {
            var monitor = new MonitorStatus();
            var clicks = new List<ClickEventArgs>();
            var reports = new List<Tuple<Trimmer, byte>>();
            monitor.TrimmerClicked += (s, e) => clicks.Add(e);
            monitor.CalibrationTrimmerPressed += (s, e) => reports.Add(e);

            // As the test name has it, 0 then 1 for Aux5 are a press and a release and make one
            // short click. A lone 1 for Aux6 makes no click, yet all three events reach the
            // calibration handler.
            monitor.HandleCPButtonEvent(Trimmer.Aux5, 0);
            monitor.HandleCPButtonEvent(Trimmer.Aux5, 1);
            monitor.HandleCPButtonEvent(Trimmer.Aux6, 1);

            var click = Assert.Single(clicks);
            Assert.Equal(ClickType.ShortClick, click.ClickType);
            Assert.Equal(Trimmer.Aux5, click.Trimmer);
            Assert.Equal(3, reports.Count);
        }

        [Fact]
        public void SteppedTrimsAreReadFromTheCpAndTheCentreNamesTheLastOne()
        {
            var monitor = new MonitorStatus();
            var clicks = new List<ClickEventArgs>();
            monitor.TrimmerClicked += (s, e) => clicks.Add(e);

            monitor.HandleTrimEvent(Trimmer.Aux1, 5);
            // The centre event names the last trimmer that was trimmed, Aux1, and marks the trims
            // for a new read.
            monitor.HandleCenterEvent();
            Assert.True(monitor.TrimValuesUpdateNeeded);
            // The read goes to the TrimCp proxy, clears the flag and stores the value the proxy
            // answers for Aux1.
            monitor.GetTrimOutputValues(DispatchProxy.Create<ICPService, TrimCp>());

            Assert.False(monitor.TrimValuesUpdateNeeded);
            Assert.Equal((short)Trimmer.Aux1, monitor.TrimPercent(Trimmer.Aux1));
            Assert.Equal(new[] { ClickType.Trim, ClickType.Center }, clicks.Select(c => c.ClickType));
            Assert.All(clicks, c => Assert.Equal(Trimmer.Aux1, c.Trimmer));
        }

        [Fact]
        public void TextGeneratorLinesAreCollectedByLineNumber()
        {
            var monitor = new MonitorStatus();
            var notices = 0;
            monitor.TextGenPropertyChanged += (s, e) => notices++;

            // The packet's bytes come in swapped pairs: the line number is byte 1.
            monitor.HandleTelemetryTextGenEvent(new TelemetryTextGenData { packet = TextPacket(0, "ROSS") });
            monitor.HandleTelemetryTextGenEvent(new TelemetryTextGenData { packet = TextPacket(2, "Gain 40") });

            Assert.Equal("ROSS", monitor.TextGenData.Line(0));
            Assert.Equal(string.Empty, monitor.TextGenData.Line(1));
            Assert.Equal("Gain 40", monitor.TextGenData.Line(2));
            Assert.True(monitor.TextGenReceived);
            // One notice for each packet.
            Assert.Equal(2, notices);
        }

        [Theory]
        [InlineData(Trimmer.RudDig2, true)]
        [InlineData(Trimmer.AuxDig5, true)]
        [InlineData(Trimmer.DemoSw, false)]
        [InlineData(Trimmer.Error, false)]
        public void DigitalTrimmerPairsAreTrimmers(Trimmer trimmer, bool isTrimmer)
        {
            // Digital trimmer pairs count as trimmers; the demo switch and the error value do not.
            Assert.Equal(isTrimmer, trimmer.IsTrimmer());
        }

        private static byte[] TextPacket(byte line, string text)
        {
            // The plain packet is 14 bytes: the line number in byte 0 and the ASCII text from byte
            // 1. Text over 13 bytes makes CopyTo throw.
            var plain = new byte[14];
            plain[0] = line;
            System.Text.Encoding.ASCII.GetBytes(text).CopyTo(plain, 1);
            var packet = new byte[14];
            for (var i = 0; i < 14; i += 2)
            {
                packet[i] = plain[i + 1];
                packet[i + 1] = plain[i];
            }
            return packet;
        }
    }
}
