using System;
using System.ComponentModel;
using System.Linq;
using MvvmCross.Platform;
using PritaRen.Core.Models;

namespace PritaRen.Core.Services
{
    /// <summary>
    /// Brings the current model to the CP: all of it when started and when another model is
    /// activated, then each change as it is made. Calls to the CP are serialized by locking on the
    /// service, as the screens do. A drive mode's id is its EDriveMode; an aux channel n drives
    /// servo n + 1.
    /// </summary>
    public class SettingsToCPObserver
    {
        /// <summary>
        /// The CP has 16 mix slots.
        /// </summary>
        private const int _MIX_SLOTS = 16;
        private static readonly object _startLock = new object();
        private static SettingsToCPObserver _running;

        /// <summary>
        /// The model's switches for features that take an aux channel.
        /// </summary>
        private static readonly string[] _FEATURES =
        {
            nameof(Model.AvcActive), nameof(Model.RossActive), nameof(Model.RossAuxChannel),
            nameof(Model.IndependentBrake), nameof(Model.IndependentBrakeAuxChannel),
            nameof(Model.DualElecMotors), nameof(Model.DualFrontMotorAuxChannel),
            nameof(Model.ElecAws), nameof(Model.ElecAwsRearServoAuxChannel),
            nameof(Model.GasDualServoSteering), nameof(Model.GasDualSteeringServoAuxChannel)
        };

        private readonly ICPService _cp;
        private readonly SystemSettings _settings;
        private readonly ModelManager _modelMgr;
        private readonly DriveModeManager _dmMgr;
        private Model _model;

        public SettingsToCPObserver(ICPService cpService)
        {
            _cp = cpService;
            _settings = Mvx.Resolve<SystemSettings>();
            _modelMgr = Mvx.Resolve<ModelManager>();
            _dmMgr = Mvx.Resolve<DriveModeManager>();
        }

        /// <summary>
        /// An observer started before stops following, so the CP hears only this one.
        /// </summary>
        public void Start()
        {
            lock (_startLock)
            {
                _running?.Stop();
                _running = this;
            }
            try
            {
                Follow(_settings.CurrentModel);
            }
            catch (SG3CPApiException e)
            {
                Stop();
                throw new SettingsToCPObserverException("Settings observer: model push failed with " + e.Error, e);
            }
            _modelMgr.ModelActivated += HandleModelActivated;
        }

        public void Stop()
        {
            _modelMgr.ModelActivated -= HandleModelActivated;
            if (_model != null) _model.PropertyChanged -= HandleModelChanged;
            _model = null;
        }

        /// <summary>
        /// A mix that is not one of the current model's has no slot and is not pushed.
        /// </summary>
        public void PushMixToCP(Mix mix)
        {
            var model = _settings.CurrentModel;
            var slot = model.Mixes.IndexOf(mix);
            if (slot < 0) return;
            lock (_cp)
            {
                PushMix(model, slot, mix);
            }
        }

        private void HandleModelActivated(object sender, EventArgs e)
        {
            Follow(_settings.CurrentModel);
        }

        private void Follow(Model model)
        {
            if (_model != null) _model.PropertyChanged -= HandleModelChanged;
            _model = model;
            PushModel(model);
            model.PropertyChanged += HandleModelChanged;
        }

        /// <summary>
        /// Changes the CP does not keep (names, colours, alerts, timers, telemetry) push nothing,
        /// nor do changes of an object whose IgnoreCpUpdate is set.
        /// </summary>
        private void HandleModelChanged(object sender, PropertyChangedEventArgs e)
        {
            var model = _model;
            var name = e.PropertyName;
            if (model == null || model.IgnoreCpUpdate || (sender as PropertyChangedRepeater)?.IgnoreCpUpdate == true) return;

            lock (_cp)
            {
                if (sender is Channel)
                {
                    PushChannel((Channel)sender);
                }
                else if (sender is Mix)
                {
                    PushMixToCP((Mix)sender);
                }
                else if (name.StartsWith(nameof(Model.Mixes)))
                {
                    PushMixes(model);
                }
                else if (name.StartsWith(nameof(Model.DriveModes)) || name.StartsWith(nameof(Model.AuxFeaturesSetup)) || name == nameof(Model.DriveModeOtfButton))
                {
                    PushDriveModes(model);
                }
                else if (_FEATURES.Contains(name))
                {
                    PushFeatures(model);
                }
                else if (name == nameof(Model.ModelMatch))
                {
                    _cp.SetModelMatchId(model.ModelMatch);
                }
                else if (name.StartsWith(nameof(Model.TelemFileSettings)))
                {
                    _cp.SetFileLoggingTriggerButton(model.TelemFileSettings.TriggerOtfButton);
                }
            }
        }

        /// <summary>
        /// The whole model as one model dump; then the current drive mode is read back, as the
        /// switch may stand anywhere.
        /// </summary>
        private void PushModel(Model model)
        {
            lock (_cp)
            {
                _cp.InitializeModelDump();
                _cp.UnreverseAllTrimmers();
                _cp.SetModelMatchId(model.ModelMatch);
                foreach (var channel in model.Channels)
                {
                    PushChannel(channel);
                }
                PushDriveModes(model);
                PushFeatures(model);
                PushMixes(model);
                _cp.SetFileLoggingTriggerButton(model.TelemFileSettings.TriggerOtfButton);
                _cp.PushModelDump();
            }
            _dmMgr.HandleDriveModeEvent();
        }

        private void PushChannel(Channel channel)
        {
            var servo = (byte)channel.ServoNumber;
            _cp.SetServoHighLimit(servo, (short)channel.HighPercent);
            _cp.SetServoLowLimit(servo, (short)channel.LowPercent);
            _cp.SetServoSubtrim(servo, (short)channel.SubtrimValue);
            _cp.SetServoReverse(servo, channel.ReverseChannel);
        }

        /// <summary>
        /// The switch, the table and each drive mode's settings. The on-the-fly buttons and aux
        /// inputs are the same in every drive mode, so the current one gives them. Aux servos that
        /// no aux feature drives go back to their defaults; then the ROSS servo gets its speeds.
        /// </summary>
        private void PushDriveModes(Model model)
        {
            _cp.SetDriveModeSwitch(model.DriveModeOtfButton, model.DriveModes.Count);
            _cp.SetDriveModeTable(DriveModeManager.GetDriveModeTable(model));
            foreach (var mode in model.DriveModes)
            {
                PushDriveMode(mode);
            }

            var current = model.CurrentDriveMode;
            PushGroupButtons(Model.STEERING_CHANNEL, current.Steering);
            PushGroupButtons(Model.THROTTLE_CHANNEL, current.ThrottleBrake);
            var steering = current.Steering;
            var throttle = current.ThrottleBrake;
            var avc = current.Avc;
            _cp.SetSteeringRateOtfButton(steering.RateOtfButton);
            _cp.SetSteeringOverrideOtfButton(steering.OverrideOtfButton);
            _cp.SetSteeringOverrideRate(steering.OverrideRate);
            _cp.SetThrottleRateOtfButton(throttle.ThrottleRateOtfButton);
            _cp.SetBrakeRateOtfButton(throttle.BrakeRateOtfButton);
            _cp.SetTractionOtfButton(throttle.TCOtfButton);
            _cp.SetIdleUpOtfButton(throttle.IdleUpOtfButton);
            _cp.SetIdleUpValue(throttle.IdleUpPosition);
            _cp.SetMoaOtfButton(throttle.AwdOtfButton);
            _cp.SetAvcOtfButtons(avc.SteeringGainOtfButton, avc.ThrottleGainOtfButton, avc.SteeringPriorityOtfButton);
            _cp.SetRossOtfButton(current.Ross.SpeedOtfButton);

            for (var servo = Model.THROTTLE_CHANNEL + 1; servo < Model.CHANNEL_COUNT; servo++)
            {
                if (current.AuxFeatures.All(a => a.AuxChannelNumber + 1 != servo)) _cp.ResetAuxChannelToDefaults(servo);
            }
            foreach (var aux in current.AuxFeatures)
            {
                var servo = aux.AuxChannelNumber + 1;
                _cp.ConfigureAuxInput(aux.InputOtfButton, aux.TrimmerType, aux.TrimmerMomentaryOption, servo, aux.AuxChannelNumber - 1);
                _cp.SetServoSpeedOtfButton(servo, aux.SpeedOtfButton);
            }
            if (model.RossActive)
            {
                foreach (var mode in model.DriveModes) _cp.SetServoSpeed((EDriveMode)mode.Id, model.RossAuxChannel + 1, mode.Ross.ServoSpeed);
            }
        }

        /// <summary>
        /// The custom curve goes before the curve type, which the CP reads it with.
        /// </summary>
        private void PushDriveMode(DriveMode mode)
        {
            var dm = (EDriveMode)mode.Id;
            var steering = mode.Steering;
            var throttle = mode.ThrottleBrake;
            var avc = mode.Avc;
            PushGroup(dm, Model.STEERING_CHANNEL, steering);
            PushGroup(dm, Model.THROTTLE_CHANNEL, throttle);
            _cp.SetSteeringRate(dm, steering.Rate);
            _cp.SetAwsSettings(dm, steering.AwsMode, steering.MatchRearWheelTrim, steering.AwsRearRate);
            _cp.SetThrottleRate(dm, throttle.ThrottleRate);
            _cp.SetBrakeRate(dm, throttle.BrakeRate);
            _cp.SetTractionEnabled(dm, throttle.TCEnabled);
            _cp.SetTractionCutoffPct(dm, throttle.TCCutoffPoint);
            _cp.SetTractionRampRate(dm, throttle.TCRampRate);
            _cp.SetAbsEnabled(dm, throttle.AbsEnabled);
            _cp.SetAbsParameters(dm, throttle.AbsPulsePerSecond, throttle.AbsEngagementPoint, throttle.AbsPulseWidth, throttle.AbsDelayTenthsOfSecond);
            // The rear motor takes what the front does not.
            _cp.SetMoaRearRate(dm, 100 - throttle.AwdFrontPowerDistribution);
            _cp.SetAvcSettings(dm, avc.Enabled, avc.SteeringGain, avc.ThrottleGain, avc.SteeringPriority);
            foreach (var aux in mode.AuxFeatures)
            {
                _cp.SetServoSpeed(dm, aux.AuxChannelNumber + 1, aux.ServoSpeed);
            }
        }

        private void PushGroup(EDriveMode dm, int servo, ChannelGroup group)
        {
            _cp.SetCustomChannelCurve(dm, servo, group.CustomCurveShape, group.CustomCurvePoints);
            _cp.SetCurveType(dm, servo, group.CurveType);
            _cp.SetExpoCurveRates(dm, servo, group.Servo0Expo, group.Servo1Expo);
            _cp.SetServoSpeed(dm, servo, group.ServoSpeed);
            _cp.SetTrimSteps(dm, group.TrimOtfButton, group.TrimSteps);
        }

        private void PushGroupButtons(int servo, ChannelGroup group)
        {
            _cp.SetExpoCurveOtfButton(servo, group.ExpoOtfButton);
            _cp.SetServoSpeedOtfButton(servo, group.SpeedOtfButton);
            _cp.SetTrimmerOtfButton(servo, group.TrimOtfButton);
            _cp.SetTrimMode(group.TrimOtfButton, group.TrimMode == TrimTypes.CommonTrim);
        }

        private void PushFeatures(Model model)
        {
            if (model.AvcActive) _cp.EnableAvc(); else _cp.DisableAvc();
            if (model.RossActive) _cp.EnableRoss(model.RossAuxChannel + 1); else _cp.DisableRoss();
            if (model.IndependentBrake) _cp.EnableIndependentBrake(model.IndependentBrakeAuxChannel + 1); else _cp.DisableIndependentBrake();
            if (model.DualElecMotors) _cp.EnableMoa(model.DualFrontMotorAuxChannel + 1); else _cp.DisableMoa();
            if (model.ElecAws) _cp.EnableAws(model.ElecAwsRearServoAuxChannel + 1); else _cp.DisableAws();
            if (model.GasDualServoSteering) _cp.EnableDualSteering(model.GasDualSteeringServoAuxChannel + 1); else _cp.DisableDualSteering();
        }

        /// <summary>
        /// Slots past the model's mixes are cleared, so no mix of another model stays on.
        /// </summary>
        private void PushMixes(Model model)
        {
            for (var slot = 0; slot < _MIX_SLOTS; slot++)
            {
                if (slot < model.Mixes.Count) PushMix(model, slot, model.Mixes[slot]);
                else _cp.SetMixDisabled(slot);
            }
        }

        /// <summary>
        /// The mix names channel groups: steering, throttle, then the aux features.
        /// </summary>
        private void PushMix(Model model, int slot, Mix mix)
        {
            if (!mix.Enabled)
            {
                _cp.SetMixDisabled(slot);
                return;
            }

            var target = GroupServo(model, mix.TargetChannelGroup);
            if (mix.SourceType == MixSourceType.Input)
            {
                _cp.SetMixSourceInput(slot, mix.InputOtfButton, mix.TrimmerType, target, mix.TrimInclude, mix.MixRight, mix.MixLeft);
            }
            else
            {
                _cp.SetMixSourceGroup(slot, GroupServo(model, mix.SourceChannelGroup), target, mix.TrimInclude, mix.MixRight, mix.MixLeft);
            }

            switch (mix.ActivationType)
            {
                case MixActivationType.Button:
                    _cp.SetMixButtonActivation(slot, mix.ActivationOtfButton, mix.TrimmerType == TrimmerBehavior.Momentary);
                    break;
                case MixActivationType.DriveMode:
                    _cp.SetMixDriveModeActviation(slot, mix.ActivationDriveModes);
                    break;
                default:
                    _cp.SetMixAlwaysOn(slot);
                    break;
            }
        }

        private static int GroupServo(Model model, int group)
        {
            var auxFeature = group - (Model.THROTTLE_CHANNEL + 1);
            return auxFeature < 0 || auxFeature >= model.AuxFeaturesSetup.Count ? group : model.AuxFeaturesSetup[auxFeature].AuxChannelNumber + 1;
        }
    }
}
