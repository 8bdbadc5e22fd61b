/*
 * Declares the managed entry points into the native libsg3protocol library, with one static extern
 * method per native function, grouped by area: library setup, device information, binding,
 * calibration, servo outputs, trims, mixing, drive assists and model dumps. None of these methods
 * has a managed body. Each call goes straight across the interop boundary, so argument order, enum
 * sizes, struct layout and array sizes must match what the native side reads and writes. Most
 * calls return a CPServiceError status and pass data back through out parameters or
 * caller-supplied arrays. A few return a raw int, a bool, an FWMode or nothing at all.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Newtonsoft.Json.Linq;
using PritaRen.Core;
using PritaRen.Core.Services;

namespace PritaRen.UI.DX6RApp
{
    /// <summary>
    /// The class has no access modifier, so it defaults to internal, and its members are internal
    /// too, so only code in this assembly can call into the library through it. It holds no state
    /// of its own; any state lives inside the native library.
    /// </summary>
    class CPApi
    {
        /// <summary>
        /// The name has no extension, so the runtime adds the platform's library prefix or suffix
        /// when it probes for the file. Every declaration below uses this constant, so changing it
        /// moves all the bindings at once.
        /// </summary>
        const string SG3_LIB_NAME = "libsg3protocol";

        #region Library Level API
        /// <summary>
        /// eventCallback and telemetryCallback are raw function pointers, typically obtained from
        /// delegates through Marshal.GetFunctionPointerForDelegate. The delegate objects must stay
        /// referenced for as long as the library may call them, or the garbage collector can free
        /// them under the native side. CharSet.Auto lets the runtime pick how portName is encoded
        /// for the platform. This entry and updateUsingSaxFile are the only ones that set Cdecl
        /// explicitly; the rest use the platform default calling convention.
        /// </summary>
        [DllImport(SG3_LIB_NAME, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        internal extern static CPServiceError initLibSG3(string portName, int baudrate, IntPtr eventCallback, IntPtr telemetryCallback);

        /// <summary>
        /// This call returns void, so the library cannot report a failure here to the managed side.
        /// </summary>
        [DllImport(SG3_LIB_NAME)]
        internal extern static void termLibSG3();

        /// <summary>
        /// Each version part comes back in its own byte, so each is limited to 0 to 255. The three
        /// out values are only meaningful when the returned status reports success.
        /// </summary>
        [DllImport(SG3_LIB_NAME)]
        internal extern static CPServiceError getSG3SurfaceLibraryVersion(out byte maj, out byte min, out byte bld);

        [DllImport(SG3_LIB_NAME)]
        internal extern static CPServiceError getSG3ProtocolVersion(out byte version, byte local);

        [DllImport(SG3_LIB_NAME)]
        internal extern static CPServiceError getFieldIDProtocolVersion(out byte version, byte local);
        #endregion

        #region Device Information API
        /// <summary>
        /// The byte array is blittable, so the runtime pins it and passes a pointer to its first
        /// element, and the library's writes land directly in the caller's array. bufLen is the
        /// only capacity the library is told, so it has to match the array's Length.
        /// </summary>
        [DllImport(SG3_LIB_NAME, EntryPoint = "getSerialNumber")]
        internal extern static CPServiceError getSerialNumber(byte[] pBuffer, int bufLen);

        /// <summary>
        /// Uses the same buffer contract as getSerialNumber. The result arrives as raw bytes rather
        /// than a managed string, so any conversion to text happens on the managed side.
        /// </summary>
        [DllImport(SG3_LIB_NAME, EntryPoint = "getFormattedSerialNumber")]
        internal extern static CPServiceError getFormattedSerialNumber(byte[] pBuffer, int bufLen);

        [DllImport(SG3_LIB_NAME, EntryPoint = "getProductCode")]
        internal extern static CPServiceError getProductCode(out byte pValue);

        [DllImport(SG3_LIB_NAME, EntryPoint = "getFirmwareMajorVersion")]
        internal extern static CPServiceError getFirmwareMajorVersion(out byte pValue);

        [DllImport(SG3_LIB_NAME, EntryPoint = "getFirmwareMinorVersion")]
        internal extern static CPServiceError getFirmwareMinorVersion(out byte pValue);

        [DllImport(SG3_LIB_NAME, EntryPoint = "getFirmwareBuildVersion")]
        internal extern static CPServiceError getFirmwareBuildVersion(out byte pValue);

        /// <summary>
        /// Uses the same pinned byte buffer and length contract as the serial number calls.
        /// </summary>
        [DllImport(SG3_LIB_NAME, EntryPoint = "getRFPID")]
        internal extern static CPServiceError getRFPID(byte[] pBuffer, int bufLen);
        #endregion

        #region Radio Binding API
        [DllImport(SG3_LIB_NAME, EntryPoint = "startBind")]
        internal extern static CPServiceError startBind();

        /// <summary>
        /// EBindState is marshalled as its underlying integer type, so that type's size must match
        /// the native status value the library writes.
        /// </summary>
        [DllImport(SG3_LIB_NAME, EntryPoint = "getBindStatus")]
        internal extern static CPServiceError getBindStatus(out EBindState status);

        [DllImport(SG3_LIB_NAME, EntryPoint = "getBindType")]
        internal extern static CPServiceError getBindType(out BindType bindType);

        [DllImport(SG3_LIB_NAME, EntryPoint = "setBindType")]
        internal extern static CPServiceError setBindType(BindType newType);

        /// <summary>
        /// There is no EntryPoint here, so the runtime looks up the native symbol by the C# method
        /// name, and renaming this method would break the binding. Declarations that set EntryPoint
        /// can be renamed without that effect.
        /// </summary>
        [DllImport(SG3_LIB_NAME)]
        internal static extern CPServiceError setFrameRate(EFrameRate value);

        /// <summary>
        /// The flag travels as a byte rather than a bool, so the caller chooses the exact value
        /// sent.
        /// </summary>
        [DllImport(SG3_LIB_NAME, EntryPoint = "enableRFCommunications")]
        internal extern static CPServiceError enableRFCommunications(byte enabled);
        #endregion

        #region Factory Calibration API
        // provide direct glue data, no alteration, no interpreting
        [DllImport(SG3_LIB_NAME)]
        internal extern static CPServiceError getGlueData(out GlueData pData);

        /// <summary>
        /// max, min and neutral are 16-bit signed values, so each is limited to -32768 to 32767
        /// before it reaches the library.
        /// </summary>
        [DllImport(SG3_LIB_NAME)]
        internal extern static CPServiceError setCalibration(EGlueIndex calibIdx, short max, short min, short neutral);

        /// <summary>
        /// A bool return with no MarshalAs is marshalled by default as a 4-byte Win32 BOOL, and no
        /// error status comes back alongside it.
        /// </summary>
        [DllImport(SG3_LIB_NAME, EntryPoint = "isFactoryMode")]
        internal extern static bool isFactoryMode();
        #endregion

        #region SystemRegion API
        /// <summary>
        /// This returns a plain int instead of CPServiceError, so callers have to interpret the
        /// code themselves.
        /// </summary>
        [DllImport(SG3_LIB_NAME, EntryPoint = "getSystemRegion")]
        internal extern static int getSystemRegion(out byte pValue);

        /// <summary>
        /// Like getSystemRegion, this reports its result as a plain int.
        /// </summary>
        [DllImport(SG3_LIB_NAME, EntryPoint = "setSystemRegion")]
        internal extern static int setSystemRegion(byte value);
        #endregion

        #region ESP32 API

        [DllImport(SG3_LIB_NAME, EntryPoint = "executeBootloader")]
        internal static extern CPServiceError executeBootloader();

        /// <summary>
        /// The mode is the return value itself, so this call has no separate error status to check.
        /// </summary>
        [DllImport(SG3_LIB_NAME, EntryPoint = "getFWMode")]
        internal static extern FWMode getFWMode();

        /// <summary>
        /// fileContents must point to fileSize bytes that stay valid and unmoved for the whole
        /// call, for example unmanaged memory from Marshal.AllocHGlobal or a pinned GCHandle. The
        /// progressCallback delegate must likewise stay referenced until the call returns.
        /// </summary>
        [DllImport(SG3_LIB_NAME, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CPServiceError updateUsingSaxFile(IntPtr fileContents, int fileSize, IntPtr progressCallback);
        #endregion

        #region Cut n' Paste API
        [DllImport(SG3_LIB_NAME)]
        internal static extern CPServiceError setModelMatchID(byte value);

        [DllImport(SG3_LIB_NAME)]
        internal static extern CPServiceError getModelMatchID(out byte pValue);
        #endregion

        #region Drive Mode API

        [DllImport(SG3_LIB_NAME, EntryPoint = "setDriveModeSwitch")]
        internal extern static CPServiceError setDriveModeSwitch(ECPSIDS devID);

        /// <summary>
        /// The enum array is passed as a bare pointer with no length. Its size must therefore
        /// satisfy whatever the library reads, since nothing in this signature limits it.
        /// </summary>
        [DllImport(SG3_LIB_NAME, EntryPoint = "setDriveModeTable", CharSet = CharSet.Ansi)]
        internal extern static CPServiceError setDriveModeTable([MarshalAs(UnmanagedType.LPArray)] EDriveMode[] pValue);

        [DllImport(SG3_LIB_NAME, EntryPoint = "getCurrentDriveMode")]
        internal extern static CPServiceError getCurrentDriveMode(out EDriveMode mode);
        #endregion

        #region Switch States API
        /// <summary>
        /// This is the only switch flag declared as bool. By default it is marshalled as a 4-byte
        /// BOOL, unlike the byte flags used elsewhere in this class.
        /// </summary>
        [DllImport(SG3_LIB_NAME, EntryPoint = "setSwitchIsToggle")]
        internal extern static CPServiceError setSwitchIsToggle(byte switchID, bool value);
        #endregion

        #region Servo Output API
        /// <summary>
        /// The output comes back as a signed 16-bit value. Read it only after checking the returned
        /// status.
        /// </summary>
        [DllImport(SG3_LIB_NAME)]
        internal extern static CPServiceError getOutputValue(ECPSIDS device, out short value);

        /// <summary>
        /// No length goes with this buffer, so the ushort array must be at least as large as the
        /// data the library fills. That size is set by the library, not by this signature.
        /// </summary>
        [DllImport(SG3_LIB_NAME, EntryPoint = "getAllChannelMonitorData")]
        internal extern static CPServiceError getAllChannelMonitorData([MarshalAs(UnmanagedType.LPArray)] ushort[] pChannelBuffer);

        /// <summary>
        /// Servo indices here are bytes, limited to 0 to 255, and the trim and travel values are
        /// signed 16-bit. The same shape is used by both travel limit setters below.
        /// </summary>
        [DllImport(SG3_LIB_NAME)]
        internal extern static CPServiceError setServoSubTrim(byte servo, short value);

        [DllImport(SG3_LIB_NAME)]
        internal extern static CPServiceError setServoTravelLimitHigh(byte servo, short value);

        [DllImport(SG3_LIB_NAME)]
        internal extern static CPServiceError setServoTravelLimitLow(byte servo, short value);

        /// <summary>
        /// The reverse flag is sent as a byte, matching the other byte flags rather than the bool
        /// used by setSwitchIsToggle.
        /// </summary>
        [DllImport(SG3_LIB_NAME, EntryPoint = "setServoReverse")]
        internal extern static CPServiceError setServoReverse(byte servo, byte value);

        [DllImport(SG3_LIB_NAME)]
        internal extern static CPServiceError setChannelCurveType(ECPSIDS curveId, EDriveMode driveMode, ECurveType type);

        [DllImport(SG3_LIB_NAME, EntryPoint = "setExpoOTFId")]
        internal extern static CPServiceError setExpoOTFId(ECPSIDS expoID, ECPSIDS devID);

        /// <summary>
        /// The pair is ordered right or throttle first, then left or brake. getExpoRates returns
        /// the pair in the same right-then-left order, so values read back can be passed straight
        /// to this setter.
        /// </summary>
        [DllImport(SG3_LIB_NAME, EntryPoint = "setExpoRates")]
        internal extern static CPServiceError setExpoRates(ECPSIDS expoID, EDriveMode driveMode, short rightThrottle, short leftBrake);

        [DllImport(SG3_LIB_NAME, EntryPoint = "getExpoRates")]
        internal extern static CPServiceError getExpoRates(ECPSIDS expoID, EDriveMode driveMode, out short right, out short left);

        /// <summary>
        /// xValues and yValues are sent as bare pointers with no lengths. points is the only
        /// size-related argument, so both arrays must hold as many entries as the library reads for
        /// that value.
        /// </summary>
        [DllImport(SG3_LIB_NAME)]
        internal extern static CPServiceError setChannelCurve(ECPSIDS curveId, EDriveMode driveMode, ECurvePoints points, [MarshalAs(UnmanagedType.LPArray)] short[] xValues, [MarshalAs(UnmanagedType.LPArray)] short[] yValues);

        /// <summary>
        /// Speed is stored per servo and per drive mode. getServoSpeedValue reads back the same
        /// pair of keys.
        /// </summary>
        [DllImport(SG3_LIB_NAME)]
        internal extern static CPServiceError setServoSpeedValue(byte servoIdx, EDriveMode driveMode, short speed);

        [DllImport(SG3_LIB_NAME)]
        internal extern static CPServiceError getServoSpeedValue(byte servoIdx, EDriveMode driveMode, out short speed);

        [DllImport(SG3_LIB_NAME)]
        internal extern static CPServiceError setServoSpeedOTFId(byte servoIdx, ECPSIDS devID);

        [DllImport(SG3_LIB_NAME)]
        internal extern static CPServiceError setServoTrimId(byte servoIdx, ECPSIDS trimID);
        #endregion

        #region Trim Associations

        [DllImport(SG3_LIB_NAME)]
        internal extern static CPServiceError setTrimCommonMode(ECPSIDS trimID, byte useCommonTrim);

        /// <summary>
        /// Five byte arguments follow one another positionally, so swapping two of them compiles
        /// cleanly but sends the wrong settings.
        /// </summary>
        [DllImport(SG3_LIB_NAME)]
        internal extern static CPServiceError setTrimControl(ECPSIDS trimID, byte numPositions, byte isMomentary, byte isReversed, byte isCyclic, byte isLinear);

        [DllImport(SG3_LIB_NAME, EntryPoint = "setTrimSteps")]
        internal extern static CPServiceError setTrimSteps(ECPSIDS trimID, EDriveMode driveMode, byte trimSteps);

        [DllImport(SG3_LIB_NAME, EntryPoint = "getTrimCurrentValue")]
        internal extern static CPServiceError getTrimCurrentValue(ECPSIDS trimID, EDriveMode driveMode, out short pValue);

        [DllImport(SG3_LIB_NAME, EntryPoint = "setTrimCurrentValue")]
        internal extern static CPServiceError setTrimCurrentValue(ECPSIDS trimID, EDriveMode driveMode, short value);
        #endregion

        #region PMixer API
        [DllImport(SG3_LIB_NAME, EntryPoint = "setPMixButtonActivation")]
        internal extern static CPServiceError setPMixButtonActivation(ECPSIDS pmixID, ECPSIDS switchID, ushort activePositions);

        [DllImport(SG3_LIB_NAME, EntryPoint = "setPMixDriveModeActivation")]
        internal extern static CPServiceError setPMixDriveModeActivation(ECPSIDS pmixID, ushort activeDriveModes);

        /// <summary>
        /// trimIncluded is a byte flag. The two mix amounts follow the same right-then-left order
        /// used by the expo rates.
        /// </summary>
        [DllImport(SG3_LIB_NAME, EntryPoint = "setPMix")]
        internal extern static CPServiceError setPMix(ECPSIDS pmixID, ECPSIDS inputID, byte trimIncluded, ECPSIDS outChan, short mixRight, short mixLeft);
        #endregion

        #region Throttle API
        [DllImport(SG3_LIB_NAME, EntryPoint = "setThrottleRate")]
        internal extern static CPServiceError setThrottleRate(EDriveMode driveMode, short rate);

        [DllImport(SG3_LIB_NAME, EntryPoint = "getThrottleRate")]
        internal extern static CPServiceError getThrottleRate(EDriveMode driveMode, out short rate);

        [DllImport(SG3_LIB_NAME, EntryPoint = "setBrakeRate")]
        internal extern static CPServiceError setBrakeRate(EDriveMode driveMode, short rate);

        [DllImport(SG3_LIB_NAME, EntryPoint = "getBrakeRate")]
        internal extern static CPServiceError getBrakeRate(EDriveMode driveMode, out short rate);

        [DllImport(SG3_LIB_NAME, EntryPoint = "setThrottleRateOTFId")]
        internal extern static CPServiceError setThrottleRateOTFId(ECPSIDS devID);

        [DllImport(SG3_LIB_NAME, EntryPoint = "setBrakeRateOTFId")]
        internal extern static CPServiceError setBrakeRateOTFId(ECPSIDS devID);
        #endregion

        #region Steering Override API
        [DllImport(SG3_LIB_NAME, EntryPoint = "setSteeringOverrideRate")]
        internal extern static CPServiceError setSteeringOverrideRate(short rate);

        [DllImport(SG3_LIB_NAME, EntryPoint = "getSteeringOverrideRate")]
        internal extern static CPServiceError getSteeringOverrideRate(out short rate);

        [DllImport(SG3_LIB_NAME, EntryPoint = "setSteeringOverrideOTFId")]
        internal extern static CPServiceError setSteeringOverrideOTFId(ECPSIDS devID);

        /// <summary>
        /// The identifier is written as ECPSIDS, so that enum's underlying size must match the
        /// native value.
        /// </summary>
        [DllImport(SG3_LIB_NAME, EntryPoint = "getSteeringOverrideOTFId")]
        internal extern static CPServiceError getSteeringOverrideOTFId(out ECPSIDS devID);

        [DllImport(SG3_LIB_NAME, EntryPoint = "setROSSOTFId")]
        internal extern static CPServiceError setROSSOTFId(ECPSIDS devID);
        #endregion

        #region Idle Up API
        [DllImport(SG3_LIB_NAME, EntryPoint = "setIdleUpOTFId")]
        internal extern static CPServiceError setIdleUpOTFId(ECPSIDS devID);

        /// <summary>
        /// The setter takes no drive mode, while getIdleUpValue reads per drive mode. A value set
        /// through this call therefore cannot be aimed at a single mode.
        /// </summary>
        [DllImport(SG3_LIB_NAME, EntryPoint = "setIdleUpValue")]
        internal extern static CPServiceError setIdleUpValue(byte value);

        [DllImport(SG3_LIB_NAME, EntryPoint = "getIdleUpValue")]
        internal extern static CPServiceError getIdleUpValue(EDriveMode driveMode, out byte pValue);
        #endregion

        #region MOA API
        /// <summary>
        /// Enable takes the servo index, while disableMOA takes no argument. The same pattern holds
        /// for the independent brake, ROSS, dual steering and AWS pairs.
        /// </summary>
        [DllImport(SG3_LIB_NAME, EntryPoint = "enableMOA")]
        internal extern static CPServiceError enableMOA(byte servo);

        [DllImport(SG3_LIB_NAME, EntryPoint = "disableMOA")]
        internal extern static CPServiceError disableMOA();

        [DllImport(SG3_LIB_NAME, EntryPoint = "setMoaOTFId")]
        internal extern static CPServiceError setMoaOTFId(ECPSIDS devID);

        [DllImport(SG3_LIB_NAME, EntryPoint = "setMoaRearRate")]
        internal extern static CPServiceError setMoaRearRate(EDriveMode driveMode, short value);

        [DllImport(SG3_LIB_NAME, EntryPoint = "getMoaRearRate")]
        internal extern static CPServiceError getMoaRearRate(EDriveMode driveMode, out short pValue);
        #endregion

        #region ABS API
        /// <summary>
        /// The argument order is byte, short, short, byte. getABSParameters returns the values in
        /// the same order through out parameters.
        /// </summary>
        [DllImport(SG3_LIB_NAME)]
        internal extern static CPServiceError setABSParameters(EDriveMode driveMode, byte pulses, short point, short width, byte delay);

        [DllImport(SG3_LIB_NAME)]
        internal extern static CPServiceError getABSParameters(EDriveMode driveMode, out byte pulses, out short point, out short width, out byte delay);

        [DllImport(SG3_LIB_NAME)]
        internal extern static CPServiceError setAbsEnabled(EDriveMode driveMode, byte enabled);
        #endregion

        #region Traction Control API
        [DllImport(SG3_LIB_NAME)]
        internal extern static CPServiceError setTractionEnabled(EDriveMode driveMode, byte enabled);

        /// <summary>
        /// Like idle up, the setter has no drive mode, while getTractionCutoffPct reads per drive
        /// mode.
        /// </summary>
        [DllImport(SG3_LIB_NAME)]
        internal extern static CPServiceError setTractionCutoffPct(short value);

        [DllImport(SG3_LIB_NAME)]
        internal extern static CPServiceError getTractionCutoffPct(EDriveMode driveMode, out short pValue);

        [DllImport(SG3_LIB_NAME)]
        internal extern static CPServiceError setTractionRampRate(EDriveMode driveMode, short value);

        [DllImport(SG3_LIB_NAME)]
        internal extern static CPServiceError getTractionRampRate(EDriveMode driveMode, out short pValue);

        [DllImport(SG3_LIB_NAME, EntryPoint = "setTractionOTFId")]
        internal extern static CPServiceError setTractionOTFId(ECPSIDS devID);
        #endregion

        #region Independent Brakes API
        [DllImport(SG3_LIB_NAME, EntryPoint = "enableIndependentBrake")]
        internal extern static CPServiceError enableIndependentBrake(byte servo);

        [DllImport(SG3_LIB_NAME, EntryPoint = "disableIndependentBrake")]
        internal extern static CPServiceError disableIndependentBrake();

        [DllImport(SG3_LIB_NAME, EntryPoint = "enableROSS")]
        internal extern static CPServiceError enableROSS(byte servo);

        [DllImport(SG3_LIB_NAME, EntryPoint = "disableROSS")]
        internal extern static CPServiceError disableROSS();
        #endregion

        #region Steering Rates API
        /// <summary>
        /// Unlike setExpoRates and setAWSSettings, this pair is ordered left then right. Code moved
        /// between these APIs needs its arguments swapped. getSteeringRates uses the same
        /// left-then-right order.
        /// </summary>
        [DllImport(SG3_LIB_NAME, EntryPoint = "setSteeringRates")]
        internal extern static CPServiceError setSteeringRates(EDriveMode driveMode, short left, short right);

        [DllImport(SG3_LIB_NAME, EntryPoint = "getSteeringRates")]
        internal extern static CPServiceError getSteeringRates(EDriveMode driveMode, out short left, out short right);

        [DllImport(SG3_LIB_NAME, EntryPoint = "setSteeringRateOTFId")]
        internal extern static CPServiceError setSteeringRateOTFId(ECPSIDS devID);
        #endregion

        #region Dual Steering API
        [DllImport(SG3_LIB_NAME, EntryPoint = "enableDualSteering")]
        internal extern static CPServiceError enableDualSteering(byte servo);

        [DllImport(SG3_LIB_NAME, EntryPoint = "disableDualSteering")]
        internal extern static CPServiceError disableDualSteering();
        #endregion

        #region AWS API
        [DllImport(SG3_LIB_NAME, EntryPoint = "enableAWS")]
        internal extern static CPServiceError enableAWS(byte servo);

        [DllImport(SG3_LIB_NAME, EntryPoint = "disableAWS")]
        internal extern static CPServiceError disableAWS();

        /// <summary>
        /// The rates here are ordered right then left, and getAWSSettings returns all four values
        /// in the same order.
        /// </summary>
        [DllImport(SG3_LIB_NAME, EntryPoint = "setAWSSettings")]
        internal extern static CPServiceError setAWSSettings(EDriveMode driveMode, EAWSMode awsMode, EAWSTrim trim, short right, short left);

        [DllImport(SG3_LIB_NAME, EntryPoint = "getAWSSettings")]
        internal extern static CPServiceError getAWSSettings(EDriveMode driveMode, out EAWSMode awsMode, out EAWSTrim trim, out short right, out short left);
        #endregion

        #region AVC API
        [DllImport(SG3_LIB_NAME, EntryPoint = "enableAVC")]
        internal extern static CPServiceError enableAVC();

        [DllImport(SG3_LIB_NAME, EntryPoint = "disableAVC")]
        internal extern static CPServiceError disableAVC();

        /// <summary>
        /// All three parameters share the ECPSIDS type, so the compiler cannot catch a mix-up in
        /// their order.
        /// </summary>
        [DllImport(SG3_LIB_NAME, EntryPoint = "setAVCCfg")]
        internal extern static CPServiceError setAVCCfg(ECPSIDS steeringGainOTFID, ECPSIDS throttleGainOTFID, ECPSIDS steeringPriorityOTFID);

        /// <summary>
        /// The three gains are signed bytes, so each must fit in -128 to 127. CharSet.Ansi has no
        /// effect here because no string is passed.
        /// </summary>
        [DllImport(SG3_LIB_NAME, EntryPoint = "setAVCValues", CharSet = CharSet.Ansi)]
        internal extern static CPServiceError setAVCValues(EDriveMode driveMode, byte avcEnabled, sbyte steeringGain, sbyte throttleGain, sbyte steeringPriority);

        /// <summary>
        /// The out values come back in the same order that setAVCValues takes them, so a read-back
        /// value can be passed straight to the setter.
        /// </summary>
        [DllImport(SG3_LIB_NAME, EntryPoint = "getAVCValues")]
        internal extern static CPServiceError getAVCValues(EDriveMode driveMode, out byte state, out sbyte steeringGain, out sbyte throttleGain, out sbyte steeringPriority);
        #endregion

        #region Auto Functions
        [DllImport(SG3_LIB_NAME)]
        internal extern static CPServiceError resetAuxChannelToDefaults(byte servo);
        #endregion

        #region Direct Servo Access
        /// <summary>
        /// setServoSourceId takes a device identifier, while setServoVSource takes an EVSource. The
        /// two calls take different kinds of source for the same servo index.
        /// </summary>
        [DllImport(SG3_LIB_NAME, EntryPoint = "setServoSourceId")]
        internal extern static CPServiceError setServoSourceId(byte servoIdx, ECPSIDS devID);

        [DllImport(SG3_LIB_NAME, EntryPoint = "setServoVSource")]
        internal extern static CPServiceError setServoVSource(byte servoIdx, EVSource devID);
        #endregion

        #region Analog Center Report
        /// <summary>
        /// flags is a raw byte passed through unchanged. getCenterReportAlarm returns the same byte
        /// for the given analog input.
        /// </summary>
        [DllImport(SG3_LIB_NAME, EntryPoint = "setCenterReportAlarm")]
        internal extern static CPServiceError setCenterReportAlarm(ECPSIDS analogID, byte flags);

        [DllImport(SG3_LIB_NAME, EntryPoint = "getCenterReportAlarm")]
        internal extern static CPServiceError getCenterReportAlarm(ECPSIDS analogID, out byte pValue);
        #endregion

        #region Model Dump API
        /// <summary>
        /// Neither model dump call passes any data across the interop boundary. Both rely entirely
        /// on state held inside the library.
        /// </summary>
        [DllImport(SG3_LIB_NAME, EntryPoint = "initializeModelDump")]
        internal extern static CPServiceError initializeModelDump();

        [DllImport(SG3_LIB_NAME, EntryPoint = "pushModelDump")]
        internal extern static CPServiceError pushModelDump();
        #endregion
    }
}
