/*
 * Declares the command surface for a CP device: startup with two CPCallback delegates, shutdown,
 * sleep and wake, identity and version queries, radio binding, servo limits, calibration, and
 * model features such as curves, rates, trims, mixes and assist settings. Most setters take an
 * EDriveMode, while their matching getters take none. Controls for on-the-fly adjustment are
 * assigned by passing a Trimmer to the various OtfButton methods.
 */
using System.Collections.Generic;
using PritaRen.Core.Models;

namespace PritaRen.Core.Services
{
    public interface ICPService
    {
        /// <summary>
        /// Takes a general callback and a separate telemetry callback, both of the CPCallback
        /// delegate type.
        /// </summary>
        void Initialize(CPCallback callback, CPCallback telemetryCallback);

        bool IsInitialized { get; }
        bool IsEmulated { get; }
        bool IsFactoryMode { get; }

        string HwModel { get; }

        void Terminate();

        byte GetProtocolVersion();
        byte GetFieldIdProtocolVersion();
        string GetSerialNumber();
        
        void StartBinding(EFrameRate frameRate);
        /// <summary>
        /// Returns the bind state and reports the bind type through the out parameter, so one call
        /// yields both.
        /// </summary>
        EBindState GetBindStatus(out BindType bindType);

        void SetBindingType(BindType bindingType);
        void DisableRadio();
        void EnableRadio();
        void SetFrameRate(EFrameRate actualRate);
        void InitializeModelDump();
        void PushModelDump();

        void SetModelMatchId(byte value);
        byte GetModelMatchId();

        void SetDriveModeSwitch(Trimmer trimmer, int numPos);
        void SetDriveModeTable(EDriveMode[] pValue);
        EDriveMode GetAndUpdateDriveMode();

        short GetInputValue(ECPSIDS inputID);
        /// <summary>
        /// Channel data comes back as unsigned 16-bit values, while GetInputValue returns a signed
        /// short for a single input.
        /// </summary>
        ushort[] GetAllChannelData();

        /// <summary>
        /// The servo index here is a byte, so values above 255 cannot be passed, unlike the int
        /// servoNumber used by later methods; limits and subtrim are signed shorts.
        /// </summary>
        void SetServoHighLimit(byte servo, short limit);
        void SetServoLowLimit(byte servo, short limit);
        void SetServoSubtrim(byte servo, short subtrim);
        void SetServoReverse(byte servo, bool reversed);

        VersionData GetVersionData();

        short[] GetRadioRawCalibrationInputs();
        /// <summary>
        /// Takes three separate arrays, and nothing in the signature ties their lengths to each
        /// other or to the order returned by GetRawCalibrationOrder.
        /// </summary>
        void SetRadioCalibrationValues(short[] mins, short[] maxes, short[] centers);
        EGlueIndex[] GetRawCalibrationOrder();

        void SetCurveType(EDriveMode driveMode, int servoNumber, ECurveType curveType);
        void SetExpoCurveRates(EDriveMode driveMode, int servoNumber, int rightThrottle, int leftBrake);
        /// <summary>
        /// Reads both rates for one servo through out parameters and takes no drive mode, unlike
        /// SetExpoCurveRates.
        /// </summary>
        void GetExpoCurveRates(int servoNumber, out int right, out int left);
        void SetExpoCurveOtfButton(int servoNumber, Trimmer trimmer);
        /// <summary>
        /// The curve is given as a shape plus any enumerable of Point, so callers can pass a list
        /// or a lazily built sequence.
        /// </summary>
        void SetCustomChannelCurve(EDriveMode driveMode, int servoNumber, CurveShape shape, IEnumerable<Point> points);

        int GetServoSpeed(int servoNumber);
        void SetServoSpeed(EDriveMode driveMode, int servoNumber, int speed);
        void SetServoSpeedOtfButton(int servoNumber, Trimmer trimmer);

        void SetTrimmerOtfButton(int servoNumber, Trimmer trimmer);

        void SetTrimMode(Trimmer trimmer, bool useCommonTrim);
        void SetTrimSteps(EDriveMode driveMode, Trimmer trimmer, int trimSteps);
        short GetTrimPercent(Trimmer trimmer);
        void SetTrimPercent(EDriveMode driveMode, Trimmer trimmer, short value);

        void SetThrottleRate(EDriveMode driveMode, int rate);
        void WakeUp();
        int GetThrottleRate();

        void SetBrakeRate(EDriveMode driveMode, int rate);
        int GetBrakeRate();

        void SetThrottleRateOtfButton(Trimmer trimmer);
        void SetBrakeRateOtfButton(Trimmer trimmer);

        void Sleep();

        void SetIdleUpOtfButton(Trimmer trimmer);
        void SetIdleUpValue(int position);

        /// <summary>
        /// The Enable methods in this group take a servo number, while the matching Disable methods
        /// take none.
        /// </summary>
        void EnableMoa(int servoNumber);
        void DisableMoa();
        void SetMoaOtfButton(Trimmer trimmer);
        void SetMoaRearRate(EDriveMode driveMode, int rate);
        int GetMoaRearRate();

        void SetAbsEnabled(EDriveMode driveMode, bool enabled);
        void SetAbsParameters(EDriveMode driveMode, int pulses, int engagementPoint, int width, int delay);

        void SetTractionEnabled(EDriveMode driveMode, bool enabled);
        void SetTractionCutoffPct(EDriveMode driveMode, int value);
        void SetTractionRampRate(EDriveMode driveMode, int value);
        int GetTractionRampRate();
        void SetTractionOtfButton(Trimmer trimmer);

        void EnableIndependentBrake(int servoNumber);
        void DisableIndependentBrake();

        void EnableRoss(int servoNumber);
        void DisableRoss();
        void SetRossOtfButton(Trimmer rossOtfButton);

        void SetSteeringRate(EDriveMode driveMode, int rate);
        int GetSteeringRate();
        int GetSteeringRearRate();
        void SetSteeringRateOtfButton(Trimmer trimmer);

        void EnableDualSteering(int servoNumber);
        void DisableDualSteering();

        void EnableAws(int servoNumber);
        void DisableAws();
        /// <summary>
        /// Sets the AWS mode, whether trims match and the rear rate for one drive mode in a single
        /// call.
        /// </summary>
        void SetAwsSettings(EDriveMode driveMode, EAWSMode awsMode, bool matchAwsTrims, int rearRate);

        void SetSteeringOverrideOtfButton(Trimmer trimmer);
        void SetSteeringOverrideRate(int rate);

        void EnableAvc();
        void DisableAvc();
        /// <summary>
        /// Assigns three trimmers in one call, one each for steering gain, throttle gain and
        /// steering priority.
        /// </summary>
        void SetAvcOtfButtons(Trimmer steeringGainTrimmer, Trimmer throttleGainTrimmer, Trimmer steeringPriorityTrimmer);
        void SetAvcSettings(EDriveMode driveMode, bool avcEnabled, int steeringGain, int throttleGain, int steeringPriority);
        /// <summary>
        /// Returns priority first through the out parameters, while SetAvcSettings takes it last,
        /// and takes no drive mode.
        /// </summary>
        void GetAvcSettings(out int priority, out int steeringGain, out int throttleGain);

        void ResetAuxChannelToDefaults(int servoNumber);
        void ConfigureAuxInput(Trimmer trimmer, TrimmerBehavior behavior, TrimmerMomentaryOption momentaryOption, int servoNumber, int auxChannel);
        void UnreverseAllTrimmers();

        /// <summary>
        /// Every mix method selects its slot by mixIndex; activation comes either from a collection
        /// of drive-mode bytes or from an OTF button that may be momentary.
        /// </summary>
        void SetMixDriveModeActviation(int mixIndex, ICollection<byte> activationDriveModes);
        void SetMixButtonActivation(int mixIndex, Trimmer activationOtfButton, bool isButtonMomentary);
        void SetMixDisabled(int mixIndex);
        /// <summary>
        /// The source is an OTF button with its behavior here, or a channel group in
        /// SetMixSourceGroup; both also take the target group, trim inclusion and separate right
        /// and left mix amounts.
        /// </summary>
        void SetMixSourceInput(int mixIndex, Trimmer inputOtfButton, TrimmerBehavior behavior, int targetChannelGroup, bool trimInclude, int mixRight, int mixLeft);
        void SetMixSourceGroup(int mixIndex, int sourceChannelGroup, int targetChannelGroup, bool trimInclude, int mixRight, int mixLeft);
        void SetMixAlwaysOn(int mixIndex);

        void SetFileLoggingTriggerButton(Trimmer trimmer);
        void SetDigitalToggle(Trimmer trimmer, bool isToggle);
    }
}
