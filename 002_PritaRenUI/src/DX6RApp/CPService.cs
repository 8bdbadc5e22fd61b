/*
 * Implements ICPService by forwarding each request to static CPApi functions over the serial link
 * that Initialize opens, which Terminate closes. Before each call it turns UI-level values such as
 * Trimmer choices, servo numbers and mix indexes into ECPSIDS device ids. Each CPApi call here
 * runs inside lock(lockObj), so only one exchange with the device happens at a time. Most calls
 * that report a timeout are issued once more, and ExWrap judges the repeat's result against a
 * timeout budget that all methods share. Getters read settings for the drive mode cached in
 * _currentDriveMode, which GetAndUpdateDriveMode refreshes and SetModelMatchId sets to Normal.
 */
using System;
using System.Linq;
using Android.OS;
using PritaRen.Core;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using MvvmCross.Platform;
using PritaRen.Core.ViewModels;
using Point = PritaRen.Core.Models.Point;

namespace PritaRen.UI.DX6RApp
{
    public partial class CPService : ICPService
    {
        /// <summary>
        /// Passed as the linear flag only by UnreverseAllTrimmers; the OTF setters pass true to
        /// SetTrimmerReverse directly.
        /// </summary>
        private const bool _SUPPORTS_LINEAR = true;
        /// <summary>
        /// The port name and baud rate are handed to initLibSG3 on every attempt Initialize makes.
        /// </summary>
        private const string _SERIAL_PORT_NAME = "/dev/ttyS0";
        private const int    _BAUD_RATE        = 115200;

        /// <summary>
        /// Number of timed-out repeats in a row that ExWrap lets pass silently: with 2, the first
        /// and second are ignored and the third throws SG3CPApiException.
        /// </summary>
        private const int _MAX_TIMEOUT_ALLOWED = 2;

        /// <summary>
        /// The delegates are kept in fields because the native side holds only function pointers
        /// made from them; a delegate with no managed reference could be garbage collected while
        /// the library still calls through its pointer.
        /// </summary>
        private CPCallback     _eventCallback;
        private CPCallback     _telemetryCallback;
        /// <summary>
        /// Shared by every method, so timeouts from different calls in a row add up; it returns to
        /// zero only when ExWrap sees NoError.
        /// </summary>
        private int            _timeoutCount;
        /// <summary>
        /// Drive mode whose settings the Get... methods read. It starts at the enum's default
        /// value, is replaced by GetAndUpdateDriveMode and is set to Normal by SetModelMatchId.
        /// </summary>
        private EDriveMode     _currentDriveMode;
        /// <summary>
        /// Serializes every CPApi exchange and the shared fields. C# lock is reentrant for the same
        /// thread, so helpers that lock again while their caller already holds it do not deadlock.
        /// </summary>
        private object         lockObj = new object();
        /// <summary>
        /// One 16-slot buffer that GetAllChannelData refills and returns by reference, so every
        /// caller gets the same array and sees it overwritten by the next read.
        /// </summary>
        private ushort[]       _monitorBuffer = new ushort[16];

        /// <summary>
        /// Reports the Android Build.Model string of the device the app runs on.
        /// </summary>
        public string HwModel
        {
            get { return Build.Model; }
        }

        /// <summary>
        /// Stores both callbacks, turns each non-null one into a native pointer (IntPtr.Zero for
        /// null) and tries initLibSG3 up to six times, stopping at the first NoError. Factory mode
        /// is only queried after a successful start; otherwise IsFactoryMode keeps its earlier
        /// value, false on a new instance.
        /// </summary>
        void ICPService.Initialize(CPCallback eventCallback, CPCallback telemetryCallback)
        {
            lock(lockObj)
            {
                _eventCallback     = eventCallback;
                _telemetryCallback = telemetryCallback;

                var eventCallbackPtr     = _eventCallback     != null ? System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(eventCallback)     : IntPtr.Zero;
                var telemetryCallbackPtr = _telemetryCallback != null ? System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(telemetryCallback) : IntPtr.Zero;

                for (int i = 0; i < 6; i++)
                {
                    var ret = CPApi.initLibSG3(_SERIAL_PORT_NAME, _BAUD_RATE, eventCallbackPtr, telemetryCallbackPtr);
                    // Overwritten on every attempt, so after the loop it is false only when all
                    // six attempts failed.
                    IsInitialized = ret == CPServiceError.NoError;
                    if (IsInitialized) break;
                }

                if (IsInitialized)
                    IsFactoryMode = CPApi.isFactoryMode();
            }
        }

        public bool IsInitialized
        {
            get; private set;
        }

        /// <summary>
        /// Fixed at false in this implementation.
        /// </summary>
        public bool IsEmulated
        {
            get { return false; }
        }

        public bool IsFactoryMode
        {
            get; private set;
        }

        /// <summary>
        /// Closing the library under the lock means it cannot land in the middle of another
        /// exchange. IsInitialized is not cleared here.
        /// </summary>
        void ICPService.Terminate()
        {
            lock(lockObj)
            {
                CPApi.termLibSG3();
            }
        }

        /// <summary>
        /// The trailing flag goes in as byte 0 here, while GetVersionData sends 1 for the same
        /// query. On a timeout the query is sent again and only that second result goes to ExWrap;
        /// whichever call ran last wrote the returned byte.
        /// </summary>
        public byte GetProtocolVersion()
        {
            byte protocolVersion;
            lock(lockObj)
            {
                if(CPApi.getSG3ProtocolVersion(out protocolVersion, Convert.ToByte(false)) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.getSG3ProtocolVersion(out protocolVersion, Convert.ToByte(false)), _MAX_TIMEOUT_ALLOWED);
            }
            return protocolVersion;
        }

        /// <summary>
        /// Same shape as GetProtocolVersion: flag byte 0, one repeat on timeout, and the value from
        /// the last call is returned.
        /// </summary>
        public byte GetFieldIdProtocolVersion()
        {
            byte protocolVersion;
            lock (lockObj)
            {
                if (CPApi.getFieldIDProtocolVersion(out protocolVersion, Convert.ToByte(false)) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.getFieldIDProtocolVersion(out protocolVersion, Convert.ToByte(false)), _MAX_TIMEOUT_ALLOWED);
            }
            return protocolVersion;
        }

        /// <summary>
        /// Fills a 32-byte buffer and decodes it as ASCII, so a serial number cannot be longer than
        /// 32 characters.
        /// </summary>
        public string GetSerialNumber()
        {
            var val = new byte[32];
            lock(lockObj)
            {
                if (CPApi.getSerialNumber(val, val.Length) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.getSerialNumber(val, val.Length), _MAX_TIMEOUT_ALLOWED);
            }
            // The unused zero bytes after the serial number are left out.
            return System.Text.Encoding.ASCII.GetString(val).TrimEnd('\0');
        }

        /// <summary>
        /// All eight queries run under one lock, so no other exchange can come between them; the
        /// two protocol queries send flag byte 1. Each query gets its own repeat on timeout, and
        /// each repeat counts toward the shared timeout budget.
        /// </summary>
        public VersionData GetVersionData()
        {
            var ret = new VersionData();
            byte buildCount;
            byte minorVersion;
            byte majorVersion;
            byte protVersion;
            byte fieldIDProtVersion;
            byte productCode;
            byte fwMajor;
            byte fwMinor;
            byte fwBuild;
            // Three bytes decoded as ASCII with no trimming, so zero bytes in the reply stay in
            // the RFPID string as '\0' characters.
            var rfPid = new byte[3];

            lock(lockObj)
            {
                if(CPApi.getSG3SurfaceLibraryVersion(out majorVersion, out minorVersion, out buildCount) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.getSG3SurfaceLibraryVersion(out majorVersion, out minorVersion, out buildCount), _MAX_TIMEOUT_ALLOWED);
                if(CPApi.getSG3ProtocolVersion(out protVersion, Convert.ToByte(true)) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.getSG3ProtocolVersion(out protVersion, Convert.ToByte(true)), _MAX_TIMEOUT_ALLOWED);
                if(CPApi.getFieldIDProtocolVersion(out fieldIDProtVersion, Convert.ToByte(true)) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.getFieldIDProtocolVersion(out fieldIDProtVersion, Convert.ToByte(true)), _MAX_TIMEOUT_ALLOWED);
                if(CPApi.getProductCode(out productCode) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.getProductCode(out productCode), _MAX_TIMEOUT_ALLOWED);
                if(CPApi.getFirmwareMajorVersion(out fwMajor) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.getFirmwareMajorVersion(out fwMajor), _MAX_TIMEOUT_ALLOWED);
                if(CPApi.getFirmwareMinorVersion(out fwMinor) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.getFirmwareMinorVersion(out fwMinor), _MAX_TIMEOUT_ALLOWED);
                if(CPApi.getFirmwareBuildVersion(out fwBuild) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.getFirmwareBuildVersion(out fwBuild), _MAX_TIMEOUT_ALLOWED);
                if(CPApi.getRFPID(rfPid, rfPid.Length) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.getRFPID(rfPid, rfPid.Length), _MAX_TIMEOUT_ALLOWED);
            }
            // The fields are copied from locals after the lock is released, so building the result
            // holds up no other caller.
            ret.SG3Build             = buildCount;
            ret.SG3Major             = majorVersion;
            ret.SG3Minor             = minorVersion;
            ret.SG3ProtocolVersion   = protVersion;
            ret.FieldIDProtocolVersion = fieldIDProtVersion;
            ret.ProductCode          = productCode;
            ret.FirmwareBuild        = fwBuild;
            ret.FirmwareMajor        = fwMajor;
            ret.FirmwareMinor        = fwMinor;
            ret.RFPID                = System.Text.Encoding.ASCII.GetString(rfPid);
            return ret;
        }

        /// <summary>
        /// The bind type that GetBindStatus reports is discarded here.
        /// </summary>
        public void WakeUp()
        {
            var radio = Mvx.Resolve<SystemSettings>().CurrentModel;
            BindType dummyBindType;
            GetBindStatus(out dummyBindType);
        }

        public void Sleep()
        {
            var radio = Mvx.Resolve<SystemSettings>().CurrentModel;
        }

        /// <summary>
        /// The frame rate is sent before startBind within one lock, so no other exchange can run
        /// between the two steps.
        /// </summary>
        public void StartBinding(EFrameRate frameRate)
        {
            var radio = Mvx.Resolve<SystemSettings>().CurrentModel;

            lock(lockObj)
            {
                if(CPApi.setFrameRate(frameRate) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.setFrameRate(frameRate),_MAX_TIMEOUT_ALLOWED);
                if(CPApi.startBind() == CPServiceError.TimeoutError)
                    ExWrap(CPApi.startBind(),_MAX_TIMEOUT_ALLOWED);
            }
        }

        /// <summary>
        /// StartBinding does not send a bind type, so it has to be set through this method.
        /// </summary>
        public void SetBindingType(BindType bindingType)
        {
            lock(lockObj)
            {
                if(CPApi.setBindType(bindingType) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.setBindType(bindingType), _MAX_TIMEOUT_ALLOWED);
            }
        }

        public void SetFrameRate(EFrameRate frameRate)
        {
            lock(lockObj)
            {
                if(CPApi.setFrameRate(frameRate) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.setFrameRate(frameRate), _MAX_TIMEOUT_ALLOWED);
            }
        }

        /// <summary>
        /// enableRFCommunications receives byte 0 here and byte 1 in EnableRadio.
        /// </summary>
        public void DisableRadio()
        {
            lock(lockObj)
            {
                if(CPApi.enableRFCommunications(Convert.ToByte(false)) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.enableRFCommunications(Convert.ToByte(false)), _MAX_TIMEOUT_ALLOWED);
            }
        }

        public void EnableRadio()
        {
            lock (lockObj)
            {
                if (CPApi.enableRFCommunications(Convert.ToByte(true)) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.enableRFCommunications(Convert.ToByte(true)), _MAX_TIMEOUT_ALLOWED);
            }
        }

        public void InitializeModelDump()
        {
            lock (lockObj)
            {
                if (CPApi.initializeModelDump() == CPServiceError.TimeoutError)
                    ExWrap(CPApi.initializeModelDump(), _MAX_TIMEOUT_ALLOWED);
            }
        }

        /// <summary>
        /// On a timeout, setCenterReportAlarm is sent once more without going through ExWrap, so
        /// neither attempt touches the timeout budget. pushModelDump is then sent once, and any
        /// result other than NoError, including a timeout, throws at once.
        /// </summary>
        public void PushModelDump()
        {
            lock (lockObj)
            {
                var reply = CPApi.setCenterReportAlarm(ECPSIDS.ModelName, Convert.ToByte(ECenterReportAlarmFlag.Enabled));

                if (reply == CPServiceError.TimeoutError)
                    CPApi.setCenterReportAlarm(ECPSIDS.ModelName, Convert.ToByte(ECenterReportAlarmFlag.Enabled));

                reply = CPApi.pushModelDump();
                if (reply != CPServiceError.NoError)
                {
                    throw new SG3CPApiException(reply);
                }
            }
        }

        /// <summary>
        /// After the id is sent, the cached drive mode becomes Normal outside the lock. Getters
        /// then read Normal-mode settings until GetAndUpdateDriveMode fetches the device's actual
        /// mode.
        /// </summary>
        public void SetModelMatchId(byte value)
        {
            lock (lockObj)
            {
                if (CPApi.setModelMatchID(value) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.setModelMatchID(value), _MAX_TIMEOUT_ALLOWED);
            }
            _currentDriveMode = EDriveMode.Normal;
        }
        
        public byte GetModelMatchId()
        {
            byte val;
            lock (lockObj)
            {
                if (CPApi.getModelMatchID(out val) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.getModelMatchID(out val), _MAX_TIMEOUT_ALLOWED);
            }
            return val;
        }

        /// <summary>
        /// The control is prepared first: a trimmer leaves common-trim mode and a button becomes a
        /// toggle. It is then selected as the drive-mode switch. A trimmer is also set to numPos
        /// positions, non-momentary, unreversed, non-cyclic and non-linear. Inputs that are neither
        /// kind only get the switch selection.
        /// </summary>
        public void SetDriveModeSwitch(Trimmer trimmer, int numPos)
        {
            if (TrimmerHelper.IsTrimmer(trimmer))
                SetTrimMode(trimmer, false);
            else if (TrimmerHelper.IsButton(trimmer))
                lock (lockObj)
                    SetDigitalToggle(trimmer, true);

            lock (lockObj)
            {
                var devID = GetDevIDFromTrimmer(trimmer);

                if (CPApi.setDriveModeSwitch(devID) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.setDriveModeSwitch(devID), _MAX_TIMEOUT_ALLOWED);

                if (TrimmerHelper.IsTrimmer(trimmer))
                    SetTrimControl(devID, numPos, false, false, false, false);
            }
        }

        public void SetDriveModeTable(EDriveMode[] pValue)
        {
            lock (lockObj)
            {
                if (CPApi.setDriveModeTable(pValue) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.setDriveModeTable(pValue), _MAX_TIMEOUT_ALLOWED);
            }
        }

        /// <summary>
        /// The device writes its mode straight into the cache under the lock, so the returned value
        /// and the mode that later getters use are the same.
        /// </summary>
        public EDriveMode GetAndUpdateDriveMode()
        {
            lock (lockObj)
            {
                if (CPApi.getCurrentDriveMode(out _currentDriveMode) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.getCurrentDriveMode(out _currentDriveMode), _MAX_TIMEOUT_ALLOWED);

                return _currentDriveMode;
            }
        }

        /// <summary>
        /// After the three assignments, returned slots 0, 1 and 2 hold what the device put in slots
        /// 2, 3 and 1, and slot 3 keeps its own value. For example, raw {10, 20, 30, 40} comes back
        /// as {30, 40, 20, 40}.
        /// </summary>
        public short[] GetRadioRawCalibrationInputs()
        {
            var data = new GlueData();
            data.Init();
            lock (lockObj)
            {
                if (CPApi.getGlueData(out data) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.getGlueData(out data), _MAX_TIMEOUT_ALLOWED);
            }

            data.Channels[0] = data.Channels[2];
            data.Channels[2] = data.Channels[1];
            data.Channels[1] = data.Channels[3];
            return data.Channels;
        }

        /// <summary>
        /// Array slot 0 is sent as Throttle, slot 1 as Push and slot 2 as Steering, with max before
        /// min in each call. Arrays shorter than three throw IndexOutOfRangeException partway
        /// through, after the earlier slots were already sent.
        /// </summary>
        public void SetRadioCalibrationValues(short[] mins, short[] maxes, short[] centers)
        {
            lock (lockObj)
            {
                //...for some reason our GlueIndex enum has 2,3,1 as the indices...
                if (CPApi.setCalibration(EGlueIndex.Throttle, maxes[0], mins[0], centers[0]) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.setCalibration(EGlueIndex.Throttle, maxes[0], mins[0], centers[0]), _MAX_TIMEOUT_ALLOWED);

                if (CPApi.setCalibration(EGlueIndex.Push, maxes[1], mins[1], centers[1]) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.setCalibration(EGlueIndex.Push, maxes[1], mins[1], centers[1]), _MAX_TIMEOUT_ALLOWED);

                if (CPApi.setCalibration(EGlueIndex.Steering, maxes[2], mins[2], centers[2]) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.setCalibration(EGlueIndex.Steering, maxes[2], mins[2], centers[2]), _MAX_TIMEOUT_ALLOWED);
            }
        }

        /// <summary>
        /// The fill happens under the lock, but the array is returned by reference, so its contents
        /// can change once the lock is released and another thread reads again.
        /// </summary>
        public ushort[] GetAllChannelData()
        {
            lock (lockObj)
            {
                if (CPApi.getAllChannelMonitorData(_monitorBuffer) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.getAllChannelMonitorData(_monitorBuffer), _MAX_TIMEOUT_ALLOWED);

                return _monitorBuffer;
            }
        }

        /// <summary>
        /// The servo number and limit are passed unchanged; SetServoLowLimit and SetServoSubtrim
        /// follow the same pattern for their own settings.
        /// </summary>
        public void SetServoHighLimit(byte servo, short limit)
        {
            lock (lockObj)
            {
                if (CPApi.setServoTravelLimitHigh(servo, limit) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.setServoTravelLimitHigh(servo, limit), _MAX_TIMEOUT_ALLOWED);
            }
        }

        public void SetServoLowLimit(byte servo, short limit)
        {
            lock (lockObj)
            {
                if (CPApi.setServoTravelLimitLow(servo, limit) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.setServoTravelLimitLow(servo, limit), _MAX_TIMEOUT_ALLOWED);
            }
        }

        public void SetServoSubtrim(byte servo, short subtrim)
        {
            lock (lockObj)
            {
                if (CPApi.setServoSubTrim(servo, subtrim) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.setServoSubTrim(servo, subtrim), _MAX_TIMEOUT_ALLOWED);
            }
        }

        /// <summary>
        /// reversed goes to the device as byte 1 and not reversed as byte 0.
        /// </summary>
        public void SetServoReverse(byte servo, bool reversed)
        {
            lock (lockObj)
            {
                if (CPApi.setServoReverse(servo, Convert.ToByte(reversed)) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.setServoReverse(servo, Convert.ToByte(reversed)), _MAX_TIMEOUT_ALLOWED);
            }
        }

        /// <summary>
        /// The given id is read through getOutputValue; the value comes from the last call made.
        /// </summary>
        public short GetInputValue(ECPSIDS inputID)
        {
            short val;
            lock(lockObj)
            {
                if(CPApi.getOutputValue(inputID, out val) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.getOutputValue(inputID, out val), _MAX_TIMEOUT_ALLOWED);
            }
            return val;
        }

        /// <summary>
        /// Only the steering channel number selects the steering curve id; any other servo number,
        /// not only throttle, addresses the throttle curve.
        /// </summary>
        public void SetCurveType(EDriveMode driveMode, int servoNumber, ECurveType curveType)
        {
            var devId = servoNumber == Model.STEERING_CHANNEL ? ECPSIDS.SteeringCurveType : ECPSIDS.ThrottleCurveType;
            lock (lockObj)
            {
                if (CPApi.setChannelCurveType(devId, driveMode, curveType) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.setChannelCurveType(devId, driveMode, curveType), _MAX_TIMEOUT_ALLOWED);
            }
        }

        /// <summary>
        /// The rates are narrowed to short, so values outside -32768..32767 wrap, e.g. 40000
        /// becomes -25536.
        /// </summary>
        public void SetExpoCurveRates(EDriveMode driveMode, int servoNumber, int rightThrottle, int leftBrake)
        {
            var devId = servoNumber == Model.STEERING_CHANNEL ? ECPSIDS.ModelSteeringExpo : ECPSIDS.ModelThrottleExpo;
            lock (lockObj)
            {
                if (CPApi.setExpoRates(devId, driveMode, (short)rightThrottle, (short)leftBrake) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.setExpoRates(devId, driveMode, (short)rightThrottle, (short)leftBrake), _MAX_TIMEOUT_ALLOWED);
            }
        }

        /// <summary>
        /// Reads the rates for the cached drive mode, not a mode the caller picks.
        /// </summary>
        public void GetExpoCurveRates(int servoNumber, out int right, out int left)
        {
            var devId = servoNumber == Model.STEERING_CHANNEL ? ECPSIDS.ModelSteeringExpo : ECPSIDS.ModelThrottleExpo;
            short expoRight;
            short expoLeft;
            lock (lockObj)
            {
                if (CPApi.getExpoRates(devId, _currentDriveMode, out expoRight, out expoLeft) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.getExpoRates(devId, _currentDriveMode, out expoRight, out expoLeft), _MAX_TIMEOUT_ALLOWED);
            }

            right = expoRight;
            left = expoLeft;
        }

        /// <summary>
        /// After the control is assigned, SetTrimmerReverse sets up trimmers as three-position
        /// momentary linear inputs; buttons and switches are left as they are.
        /// </summary>
        public void SetExpoCurveOtfButton(int servoNumber, Trimmer trimmer)
        {
            var devId = servoNumber == Model.STEERING_CHANNEL ? ECPSIDS.ModelSteeringExpo : ECPSIDS.ModelThrottleExpo;
            var sourceDevId = GetDevIDFromTrimmer(trimmer);

            lock (lockObj)
            {
                if (CPApi.setExpoOTFId(devId, sourceDevId) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.setExpoOTFId(devId, sourceDevId), _MAX_TIMEOUT_ALLOWED);
                SetTrimmerReverse(trimmer, sourceDevId, true);
            }
        }

        /// <summary>
        /// Sorts the points by X, copies the X and Y values into two seven-slot short arrays and
        /// sends the point count together with flag bits. Example: (50,10), (0,0), (100,20) becomes
        /// xs {0,50,100,0,0,0,0} and ys {0,10,20,0,0,0,0}, with count Three | InvertTop, plus
        /// AllowSCurve when shape is SCurve.
        /// </summary>
        public void SetCustomChannelCurve(EDriveMode driveMode, int servoNumber, CurveShape shape, System.Collections.Generic.IEnumerable<Point> points)
        {
            var devId = servoNumber == Model.STEERING_CHANNEL ? ECPSIDS.SteeringCurveType : ECPSIDS.ThrottleCurveType;
            // OrderBy is deferred, so each later enumeration sorts again; xs and ys still line up
            // because the sort is stable and keeps points with equal X in input order.
            points = points.OrderBy(p => p.X);
            // More than seven points makes List.CopyTo throw ArgumentException; fewer leave the
            // remaining slots at zero.
            var xs = new short[7];
            points.Select(p => (short)p.X).ToList().CopyTo(xs);
            var ys = new short[7];
            points.Select(p => (short)p.Y).ToList().CopyTo(ys);
            // The plain point count becomes the enum value, and the flag bits below are ORed on
            // top of it.
            var count = (ECurvePoints)(short)points.Count();

            //Because the CPApi uses a bitmask to communicate the count there's //
            //an extra param we need to consider with the count value.  Count  //
            //always assumes we're setting from the bottom to the top -- which  //
            //is great for CCPPM and that's the original intention of the API   //
            //call.  Increasing bottom to top however isn't ideal for our       //
            //incremental loading (loading the curve before the CurveType thus  //
            //when the 3 points are technically toward the bottom of the range. //
            //This message on the client codebase should be what we send to     //
            //indicte that the user is *not* setting values from bottom to top, //
            //but instead is setting an S Curve and the mid point being the upper or //
            //lower value doesn't mean the actual middle index in the list of points. //
            if (points.Count() == (short)ECurvePoints.Three)
                count |= ECurvePoints.InvertTop;

            // AllowSCurve is added whatever the point count is.
            if (shape == CurveShape.SCurve)
                count |= ECurvePoints.AllowSCurve;

            lock (lockObj)
            {
                if (CPApi.setChannelCurve(devId, driveMode, count, xs, ys) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.setChannelCurve(devId, driveMode, count, xs, ys), _MAX_TIMEOUT_ALLOWED);
            }
        }

        /// <summary>
        /// Reads the speed for the cached drive mode; the servo number is narrowed to byte, so 257
        /// addresses servo 1.
        /// </summary>
        public int GetServoSpeed(int servoNumber)
        {
            short abrSpeed;
            lock (lockObj)
            {
                if (CPApi.getServoSpeedValue((byte)servoNumber, _currentDriveMode, out abrSpeed) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.getServoSpeedValue((byte)servoNumber, _currentDriveMode, out abrSpeed), _MAX_TIMEOUT_ALLOWED);
            }
            return abrSpeed;
        }

        public void SetServoSpeed(EDriveMode driveMode, int servoNumber, int speed)
        {
            lock (lockObj)
            {
                if (CPApi.setServoSpeedValue((byte)servoNumber, driveMode, (short)speed) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.setServoSpeedValue((byte)servoNumber, driveMode, (short)speed), _MAX_TIMEOUT_ALLOWED);
            }
        }

        /// <summary>
        /// Same pattern as SetExpoCurveOtfButton: the control is assigned, then only a trimmer gets
        /// reversal setup.
        /// </summary>
        public void SetServoSpeedOtfButton(int servoNumber, Trimmer trimmer)
        {
            var sourceDevId = GetDevIDFromTrimmer(trimmer);
            lock (lockObj)
            {
                if (CPApi.setServoSpeedOTFId((byte)servoNumber, sourceDevId) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.setServoSpeedOTFId((byte)servoNumber, sourceDevId), _MAX_TIMEOUT_ALLOWED);
                SetTrimmerReverse(trimmer, sourceDevId, true);
            }
        }

        /// <summary>
        /// No OTF id is sent here. The trimmer gets reversal setup under the lock, and the same
        /// trimmer then becomes the servo's trim source through SetServoTrimId, which takes the
        /// lock itself.
        /// </summary>
        public void SetTrimmerOtfButton(int servoNumber, Trimmer trimmer)
        {
            var sourceDevId = GetDevIDFromTrimmer(trimmer);
            lock (lockObj)
            {
                SetTrimmerReverse(trimmer, sourceDevId, true);
            }
            SetServoTrimId(servoNumber, trimmer);
        }
        
        /// <summary>
        /// Trimmer.None returns before any device call.
        /// </summary>
        public void SetTrimMode(Trimmer trimmer, bool useCommonTrim)
        {
            if (trimmer == Trimmer.None)
                return;
            var sourceDevId = GetDevIDFromTrimmer(trimmer);
            lock (lockObj)
            {
                if (CPApi.setTrimCommonMode(sourceDevId, Convert.ToByte(useCommonTrim)) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.setTrimCommonMode(sourceDevId, Convert.ToByte(useCommonTrim)), _MAX_TIMEOUT_ALLOWED);
            }
        }

        /// <summary>
        /// trimSteps is narrowed to byte, so 300 goes out as 44; Trimmer.None returns early.
        /// </summary>
        public void SetTrimSteps(EDriveMode driveMode, Trimmer trimmer, int trimSteps)
        {
            if (trimmer == Trimmer.None)
                return;
            var devId = GetDevIDFromTrimmer(trimmer);
            lock (lockObj)
            {
                if (CPApi.setTrimSteps(devId, driveMode, (byte)trimSteps) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.setTrimSteps(devId, driveMode, (byte)trimSteps), _MAX_TIMEOUT_ALLOWED);
            }
        }

        /// <summary>
        /// Trimmer.None returns 0 without asking the device; any other trimmer is read for the
        /// cached drive mode.
        /// </summary>
        public short GetTrimPercent(Trimmer trimmer)
        {
            short trimVal = 0;
            if (trimmer != Trimmer.None)
            {
                var devId = GetDevIDFromTrimmer(trimmer);

                lock (lockObj)
                {
                    if (CPApi.getTrimCurrentValue(devId, _currentDriveMode, out trimVal) == CPServiceError.TimeoutError)
                        ExWrap(CPApi.getTrimCurrentValue(devId, _currentDriveMode, out trimVal), _MAX_TIMEOUT_ALLOWED);
                }
            }
            return trimVal;
        }

        /// <summary>
        /// There is no None check here: Trimmer.None maps to ECPSIDS.None, which is sent as it is.
        /// </summary>
        public void SetTrimPercent(EDriveMode driveMode, Trimmer trimmer, short trimValue)
        {
            var devId = GetDevIDFromTrimmer(trimmer);
            lock (lockObj)
            {
                if (CPApi.setTrimCurrentValue(devId, driveMode, trimValue) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.setTrimCurrentValue(devId, driveMode, trimValue), _MAX_TIMEOUT_ALLOWED);
            }
        }

        /// <summary>
        /// Selected drive modes become one flag word sent as ushort. A mixIndex above the supported
        /// range gives ECPSIDS.None as the target.
        /// </summary>
        public void SetMixDriveModeActviation(int mixIndex, System.Collections.Generic.ICollection<byte> driveModes)
        {
            var targetDevId = GetDevIDFromMixIndex(mixIndex);
            var driveModeFlags = GetMixActivationDriveModeFlags(driveModes);

            lock (lockObj)
            {
                if (CPApi.setPMixDriveModeActivation(targetDevId, (ushort)driveModeFlags) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.setPMixDriveModeActivation(targetDevId, (ushort)driveModeFlags), _MAX_TIMEOUT_ALLOWED);
            }
        }

        /// <summary>
        /// Each listed mode adds its flag, and other byte values are ignored. {Normal, Rock} gives
        /// Normal | Rock, and an empty collection gives 0.
        /// </summary>
        private EDriveModeFlags GetMixActivationDriveModeFlags(System.Collections.Generic.ICollection<byte> driveModes)
        {
            var flags = (EDriveModeFlags)0;
            if (driveModes.Contains((byte)EDriveMode.Normal))
                flags |= EDriveModeFlags.Normal;
            if (driveModes.Contains((byte)EDriveMode.Sport))
                flags |= EDriveModeFlags.Sport;
            if (driveModes.Contains((byte)EDriveMode.Rock))
                flags |= EDriveModeFlags.Rock;
            if (driveModes.Contains((byte)EDriveMode.Snow))
                flags |= EDriveModeFlags.Snow;
            if (driveModes.Contains((byte)EDriveMode.Stunt))
                flags |= EDriveModeFlags.Stunt;

            return flags;
        }

        /// <summary>
        /// Activation always uses the high position. The control is then set up with toggle equal
        /// to !isButtonMomentary, outside this lock.
        /// </summary>
        public void SetMixButtonActivation(int mixIndex, Trimmer trimmer, bool isButtonMomentary)
        {
            var targetDevId = GetDevIDFromMixIndex(mixIndex);
            var lowHighPosition = EPositionFlags.High;
            var sourceDevId = GetDevIDFromTrimmer(trimmer);

            lock (lockObj)
            {
                if (CPApi.setPMixButtonActivation(targetDevId, sourceDevId, (ushort)lowHighPosition) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.setPMixButtonActivation(targetDevId, sourceDevId, (ushort)lowHighPosition), _MAX_TIMEOUT_ALLOWED);
            }

            ConfigureMixActivationButton(trimmer, !isButtonMomentary, sourceDevId);
        }

        /// <summary>
        /// The mix gets ECPSIDS.ModelRoss as its activation source at the high position, and no
        /// control behavior is set.
        /// </summary>
        public void SetMixAlwaysOn(int mixIndex)
        {
            var targetDevId = GetDevIDFromMixIndex(mixIndex);
            var lowHighPosition = EPositionFlags.High;

            lock (lockObj)
            {
                if (CPApi.setPMixButtonActivation(targetDevId, ECPSIDS.ModelRoss, (ushort)lowHighPosition) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.setPMixButtonActivation(targetDevId, ECPSIDS.ModelRoss, (ushort)lowHighPosition), _MAX_TIMEOUT_ALLOWED);
            }
        }

        /// <summary>
        /// Sends the mix with ECPSIDS.None as source and target, trim excluded and both rates 0.
        /// </summary>
        public void SetMixDisabled(int mixIndex)
        {
            var targetDevId = GetDevIDFromMixIndex(mixIndex);
            lock (lockObj)
            {
                if (CPApi.setPMix(targetDevId, ECPSIDS.None,
                    Convert.ToByte(false), ECPSIDS.None, 0, 0) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.setPMix(targetDevId, ECPSIDS.None,
                    Convert.ToByte(false), ECPSIDS.None, 0, 0), _MAX_TIMEOUT_ALLOWED);
            }
        }

        /// <summary>
        /// The mix parameters are sent first. After that, only a trimmer or a button has its
        /// behavior set; other sources get the mix alone.
        /// </summary>
        public void SetMixSourceInput(int mixIndex,
                                      Trimmer trimmer,
                                      TrimmerBehavior behavior,
                                      int targetServo, bool trimInclude,
                                      int mixRight, int mixLeft)
        {
            var mixDevId    = GetDevIDFromMixIndex(mixIndex);
            var sourceDevId = GetDevIDFromTrimmer(trimmer); //Could be a Trimmer, Button or Switch.//          

            SendMixParameters(mixIndex, targetServo, trimInclude, mixRight, mixLeft, sourceDevId);

            if (TrimmerHelper.IsTrimmer(trimmer))
            {
                ConfigureAuxAndMixTrimmerBehavior(trimmer, behavior, behavior != TrimmerBehavior.Locked, false);
            }
            else if (TrimmerHelper.IsButton(trimmer))
            {
                ConfigureAuxAndMixButtonBehavior(trimmer, behavior);
            }
        }   

        /// <summary>
        /// The source id comes from the servo channel rather than from a physical control, and no
        /// control behavior is set.
        /// </summary>
        public void SetMixSourceGroup(int mixIndex,
                                      int sourceServo,
                                      int targetServo, bool trimInclude,
                                      int mixRight, int mixLeft)
        {
            var sourceDevId = GetDevIDFromSourceChannel(sourceServo);
            var mixDevId    = GetDevIDFromMixIndex(mixIndex);

            //Lastly, set up the mix itself//
            SendMixParameters(mixIndex, targetServo, trimInclude, mixRight, mixLeft, sourceDevId);
        }

        /// <summary>
        /// A button becomes toggle or momentary. Otherwise a trimmer gets two positions, momentary
        /// when not a toggle, and reversal from TrimmerHelper. In this branch IsButton is already
        /// false, so only IsTrimmer decides.
        /// </summary>
        private void ConfigureMixActivationButton(Trimmer trimmer, bool isButtonToggle, ECPSIDS devID)
        {
            if (TrimmerHelper.IsButton(trimmer))
            {
                lock (lockObj)
                    SetDigitalToggle(trimmer, isButtonToggle);
            }
            else
            {
                // set trim
                bool isReversed = TrimmerHelper.IsReversed(trimmer);
                bool isMomentary = !isButtonToggle;

                if (TrimmerHelper.IsTrimmer(trimmer) || TrimmerHelper.IsButton(trimmer))
                    SetTrimControl(devID, 2, isMomentary, isReversed, false, false);
            }
        }

        /// <summary>
        /// mixIndex and targetServo are offsets added to base ids. For example, mixIndex 2 and
        /// target 1 send PMixSourceTarget0+2 as the mix and TertServoPri+1 as the target. The rates
        /// are narrowed to short.
        /// </summary>
        private void SendMixParameters(int mixIndex, int targetServo,
                                            bool trimInclude, 
                                            int mixRight, int mixLeft,
                                             ECPSIDS source)
        {
            var mixDevId    = GetDevIDFromMixIndex(mixIndex);
            var targetDevId = GetDevIDFromTargetChannel(targetServo);
            lock (lockObj)
            {
                if (CPApi.setPMix(mixDevId, source, Convert.ToByte(trimInclude), targetDevId,
                    (short)mixRight, (short)mixLeft) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.setPMix(mixDevId, source, Convert.ToByte(trimInclude), targetDevId,
                        (short)mixRight, (short)mixLeft), _MAX_TIMEOUT_ALLOWED);
            }
        }

        public void SetThrottleRate(EDriveMode driveMode, int rate)
        {
            lock (lockObj)
            {
                if (CPApi.setThrottleRate(driveMode, (short)rate) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.setThrottleRate(driveMode, (short)rate), _MAX_TIMEOUT_ALLOWED);
            }
        }

        /// <summary>
        /// Reads the rate for the cached drive mode, like GetBrakeRate, GetMoaRearRate and
        /// GetTractionRampRate.
        /// </summary>
        public int GetThrottleRate()
        {
            short rate;
            lock (lockObj)
            {
                if (CPApi.getThrottleRate(_currentDriveMode, out rate) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.getThrottleRate(_currentDriveMode, out rate), _MAX_TIMEOUT_ALLOWED);
            }
            return rate;
        }

        public void SetBrakeRate(EDriveMode driveMode, int rate)
        {
            lock (lockObj)
            {
                if (CPApi.setBrakeRate(driveMode, (short)rate) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.setBrakeRate(driveMode, (short)rate), _MAX_TIMEOUT_ALLOWED);
            }
        }

        public int GetBrakeRate()
        {
            short rate;
            lock (lockObj)
            {
                if (CPApi.getBrakeRate(_currentDriveMode, out rate) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.getBrakeRate(_currentDriveMode, out rate), _MAX_TIMEOUT_ALLOWED);
            }
            return rate;
        }

        /// <summary>
        /// The OTF id and the trimmer's reversal setup are done under one lock; a button or switch
        /// only gets the id.
        /// </summary>
        public void SetThrottleRateOtfButton(Trimmer trimmer)
        {
            var id = GetDevIDFromTrimmer(trimmer);

            lock (lockObj)
            {
                if (CPApi.setThrottleRateOTFId(id) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.setThrottleRateOTFId(id), _MAX_TIMEOUT_ALLOWED);
                SetTrimmerReverse(trimmer, id, true);
            }
        }

        public void SetBrakeRateOtfButton(Trimmer trimmer)
        {
            var id = GetDevIDFromTrimmer(trimmer);

            lock (lockObj)
            {
                if (CPApi.setBrakeRateOTFId(id) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.setBrakeRateOTFId(id), _MAX_TIMEOUT_ALLOWED);
                SetTrimmerReverse(trimmer, id, true);
            }
        }

        /// <summary>
        /// Anything that is not a button, including switches and Trimmer.None, goes to the
        /// trim-control branch: two positions, non-momentary, reversal from TrimmerHelper, linear.
        /// </summary>
        public void SetIdleUpOtfButton(Trimmer trimmer)
        {
            var id = GetDevIDFromTrimmer(trimmer);

            lock (lockObj)
            {
                if (CPApi.setIdleUpOTFId(id) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.setIdleUpOTFId(id), _MAX_TIMEOUT_ALLOWED);

                if (TrimmerHelper.IsButton(trimmer) == true)
                {
                    SetDigitalToggle(trimmer, true);
                }
                else
                {
                    bool isReversed            = TrimmerHelper.IsReversed(trimmer);
                    SetTrimControl(id, 2, false, isReversed, false, true); // non momentary
                }
            }
            
        }

        /// <summary>
        /// position is narrowed to byte before it is sent.
        /// </summary>
        public void SetIdleUpValue(int position)
        {
            lock (lockObj)
            {
                if (CPApi.setIdleUpValue((byte)position) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.setIdleUpValue((byte)position), _MAX_TIMEOUT_ALLOWED);
            }
        }

        /// <summary>
        /// The servo number goes out as byte; DisableMoa takes no servo.
        /// </summary>
        public void EnableMoa(int servoNumber)
        {
            lock (lockObj)
            {
                if (CPApi.enableMOA((byte)servoNumber) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.enableMOA((byte)servoNumber), _MAX_TIMEOUT_ALLOWED);
            }
        }

        public void DisableMoa()
        {
            lock (lockObj)
            {
                if (CPApi.disableMOA() == CPServiceError.TimeoutError)
                    ExWrap(CPApi.disableMOA(), _MAX_TIMEOUT_ALLOWED);
            }
        }

        public void SetMoaOtfButton(Trimmer trimmer)
        {
            var devId = GetDevIDFromTrimmer(trimmer);

            lock (lockObj)
            {
                if (CPApi.setMoaOTFId(devId) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.setMoaOTFId(devId), _MAX_TIMEOUT_ALLOWED);
                SetTrimmerReverse(trimmer, devId, true);
            }
        }

        public void SetMoaRearRate(EDriveMode driveMode, int rate)
        {
            lock (lockObj)
            {
                if (CPApi.setMoaRearRate(driveMode, (short)rate) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.setMoaRearRate(driveMode, (short)rate), _MAX_TIMEOUT_ALLOWED);
            }
        }

        public int GetMoaRearRate()
        {
            short rate;
            lock (lockObj)
            {
                if (CPApi.getMoaRearRate(_currentDriveMode, out rate) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.getMoaRearRate(_currentDriveMode, out rate), _MAX_TIMEOUT_ALLOWED);
            }
            return rate;
        }

        public void SetAbsEnabled(EDriveMode driveMode, bool enabled)
        {
            lock (lockObj)
            {
                if (CPApi.setAbsEnabled(driveMode, Convert.ToByte(enabled)) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.setAbsEnabled(driveMode, Convert.ToByte(enabled)), _MAX_TIMEOUT_ALLOWED);
            }
        }

        /// <summary>
        /// pulses and delay are narrowed to byte and engagementPoint and width to short, so
        /// out-of-range ints wrap instead of failing.
        /// </summary>
        public void SetAbsParameters(EDriveMode driveMode, int pulses, int engagementPoint, int width, int delay)
        {
            lock (lockObj)
            {
                if (CPApi.setABSParameters(driveMode, (byte)pulses, (short)engagementPoint, (short)width, (byte)delay)
                    == CPServiceError.TimeoutError)
                    ExWrap(CPApi.setABSParameters(driveMode, (byte)pulses, (short)engagementPoint, (short)width, (byte)delay),
                        _MAX_TIMEOUT_ALLOWED);
            }
        }

        public void SetTractionEnabled(EDriveMode driveMode, bool enabled)
        {
            lock (lockObj)
            {
                if (CPApi.setTractionEnabled(driveMode, Convert.ToByte(enabled)) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.setTractionEnabled(driveMode, Convert.ToByte(enabled)), _MAX_TIMEOUT_ALLOWED);
            }
        }

        /// <summary>
        /// Only the cutoff value goes to the device; driveMode is not part of this call.
        /// </summary>
        public void SetTractionCutoffPct(EDriveMode driveMode, int value)
        {
            lock (lockObj)
            {
                if (CPApi.setTractionCutoffPct((short)value) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.setTractionCutoffPct((short)value), _MAX_TIMEOUT_ALLOWED);
            }
        }

        public void SetTractionRampRate(EDriveMode driveMode, int value)
        {
            lock (lockObj)
            {
                if (CPApi.setTractionRampRate(driveMode, (short)value) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.setTractionRampRate(driveMode, (short)value), _MAX_TIMEOUT_ALLOWED);
            }
        }

        public int GetTractionRampRate()
        {
            short rate;
            lock (lockObj)
            {
                if (CPApi.getTractionRampRate(_currentDriveMode, out rate) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.getTractionRampRate(_currentDriveMode, out rate), _MAX_TIMEOUT_ALLOWED);
            }
            return rate;
        }

        public void SetTractionOtfButton(Trimmer trimmer)
        {
            var devId = GetDevIDFromTrimmer(trimmer);

            lock (lockObj)
            {
                if (CPApi.setTractionOTFId(devId) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.setTractionOTFId(devId), _MAX_TIMEOUT_ALLOWED);
                SetTrimmerReverse(trimmer, devId, true);
            }
        }

        public void EnableIndependentBrake(int servoNumber)
        {
            lock (lockObj)
            {
                if (CPApi.enableIndependentBrake((byte)servoNumber) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.enableIndependentBrake((byte)servoNumber), _MAX_TIMEOUT_ALLOWED);
            }
        }

        public void DisableIndependentBrake()
        {
            lock (lockObj)
            {
                if (CPApi.disableIndependentBrake() == CPServiceError.TimeoutError)
                    ExWrap(CPApi.disableIndependentBrake(), _MAX_TIMEOUT_ALLOWED);
            }
        }

        /// <summary>
        /// The servo number goes out as byte; DisableRoss takes no servo.
        /// </summary>
        public void EnableRoss(int servoNumber)
        {
            lock (lockObj)
            {
                if (CPApi.enableROSS((byte)servoNumber) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.enableROSS((byte)servoNumber), _MAX_TIMEOUT_ALLOWED);
            }
        }

        public void DisableRoss()
        {
            lock (lockObj)
            {
                if (CPApi.disableROSS() == CPServiceError.TimeoutError)
                    ExWrap(CPApi.disableROSS(), _MAX_TIMEOUT_ALLOWED);
            }
        }

        /// <summary>
        /// The id is sent under the lock. A trimmer then becomes a two-position momentary control,
        /// and any other non-None control a momentary (non-toggle) button. Trimmer.None only gets
        /// the id.
        /// </summary>
        public void SetRossOtfButton(Trimmer trimmer)
        {
            var devId = GetDevIDFromTrimmer(trimmer);
            lock (lockObj)
            {
                if (CPApi.setROSSOTFId(devId) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.setROSSOTFId(devId), _MAX_TIMEOUT_ALLOWED);  
            }

            if (TrimmerHelper.IsTrimmer(trimmer))
            {             
                SetTrimControl(devId, 2, true, false, false, false);
            }
            else if (trimmer != Trimmer.None)
            {
                lock (lockObj)
                    SetDigitalToggle(trimmer, false);
            }              
        }

        /// <summary>
        /// The same rate goes to both sides, so GetSteeringRate, which returns the left side, reads
        /// back the value set here.
        /// </summary>
        public void SetSteeringRate(EDriveMode driveMode, int rate)
        {
            lock (lockObj)
            {
                if (CPApi.setSteeringRates(driveMode, (short)rate, (short)rate) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.setSteeringRates(driveMode, (short)rate, (short)rate), _MAX_TIMEOUT_ALLOWED);
            }
        }

        /// <summary>
        /// Reads the rates for the cached drive mode; the right-side value is discarded.
        /// </summary>
        public int GetSteeringRate()
        {
            short rightRate, leftRate;
            lock (lockObj)
            {
                if (CPApi.getSteeringRates(_currentDriveMode, out rightRate, out leftRate) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.getSteeringRates(_currentDriveMode, out rightRate, out leftRate), _MAX_TIMEOUT_ALLOWED);
            }
            return leftRate;
        }

        public int GetSteeringRearRate()
        {
            short rightRate, leftRate;
            lock (lockObj)
            {
                EAWSMode awsMode;
                EAWSTrim matchAwsTrims;
                if (CPApi.getAWSSettings(_currentDriveMode, out awsMode, out matchAwsTrims, out rightRate, out leftRate) 
                    == CPServiceError.TimeoutError)
                    ExWrap(CPApi.getAWSSettings(_currentDriveMode, out awsMode, out matchAwsTrims, out rightRate, out leftRate),
                        _MAX_TIMEOUT_ALLOWED);
            }
            // Only the right rear rate is returned. SetAwsSettings writes it as the requested rate
            // and the left one as its negation, so a stored 40 reads back as 40.
            return rightRate;
        }

        public void SetSteeringRateOtfButton(Trimmer trimmer)
        {
            var devId = GetDevIDFromTrimmer(trimmer);

            lock (lockObj)
            {
                if (CPApi.setSteeringRateOTFId(devId) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.setSteeringRateOTFId(devId), _MAX_TIMEOUT_ALLOWED);
                SetTrimmerReverse(trimmer, devId, true);
            }
        }

        public void EnableDualSteering(int servoNumber)
        {
            lock (lockObj)
            {
                if (CPApi.enableDualSteering((byte)servoNumber) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.enableDualSteering((byte)servoNumber), _MAX_TIMEOUT_ALLOWED);
            }
        }

        public void DisableDualSteering()
        {
            lock (lockObj)
            {
                if (CPApi.disableDualSteering() == CPServiceError.TimeoutError)
                    ExWrap(CPApi.disableDualSteering(), _MAX_TIMEOUT_ALLOWED);
            }
        }

        public void EnableAws(int servoNumber)
        {
            lock (lockObj)
            {
                if (CPApi.enableAWS((byte)servoNumber) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.enableAWS((byte)servoNumber), _MAX_TIMEOUT_ALLOWED);
            }
        }

        public void DisableAws()
        {
            lock (lockObj)
            {
                if (CPApi.disableAWS() == CPServiceError.TimeoutError)
                    ExWrap(CPApi.disableAWS(), _MAX_TIMEOUT_ALLOWED);
            }
        }

        /// <summary>
        /// The rear rate goes out as right = rate and left = its negation, computed in int before
        /// narrowing. For example, 25 is sent as (25, -25).
        /// </summary>
        public void SetAwsSettings(EDriveMode driveMode, EAWSMode awsMode, bool matchAwsTrims, int rearRate)
        {
            var matchTrims = matchAwsTrims ? EAWSTrim.Yes : EAWSTrim.No;
            lock (lockObj)
            {
                if (CPApi.setAWSSettings(driveMode, awsMode, matchTrims, (short)rearRate, (short)(0 - rearRate)) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.setAWSSettings(driveMode, awsMode, matchTrims, (short)rearRate, (short)(0 - rearRate)), _MAX_TIMEOUT_ALLOWED);
            }
        }

        public void SetSteeringOverrideOtfButton(Trimmer trimmer)
        {
            var devId = GetDevIDFromTrimmer(trimmer);

            lock (lockObj)
            {
                if (CPApi.setSteeringOverrideOTFId(devId) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.setSteeringOverrideOTFId(devId), _MAX_TIMEOUT_ALLOWED);
                SetTrimmerReverse(trimmer, devId, true);
            }
        }

        public void SetSteeringOverrideRate(int rate)
        {
            lock (lockObj)
            {
                if (CPApi.setSteeringOverrideRate((short)rate) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.setSteeringOverrideRate((short)rate), _MAX_TIMEOUT_ALLOWED);
            }
        }

        public void EnableAvc()
        {
            lock (lockObj)
            {
                if (CPApi.enableAVC() == CPServiceError.TimeoutError)
                    ExWrap(CPApi.enableAVC(), _MAX_TIMEOUT_ALLOWED);
            }
        }

        public void DisableAvc()
        {
            lock (lockObj)
            {
                if (CPApi.disableAVC() == CPServiceError.TimeoutError)
                    ExWrap(CPApi.disableAVC(), _MAX_TIMEOUT_ALLOWED);
            }
        }

        /// <summary>
        /// The three control ids are set in one call, then each of the three controls that is a
        /// trimmer gets reversal setup, in the order given.
        /// </summary>
        public void SetAvcOtfButtons(Trimmer steeringGainTrimmer, Trimmer throttleGainTrimmer, Trimmer steeringPriorityTrimmer)
        {
            var steeringGainDevId = GetDevIDFromTrimmer(steeringGainTrimmer);
            var throttleGainDevId = GetDevIDFromTrimmer(throttleGainTrimmer);
            var steeringPriorityDevId = GetDevIDFromTrimmer(steeringPriorityTrimmer);

            lock (lockObj)
            {
                if (CPApi.setAVCCfg(steeringGainDevId, throttleGainDevId, steeringPriorityDevId) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.setAVCCfg(steeringGainDevId, throttleGainDevId, steeringPriorityDevId), _MAX_TIMEOUT_ALLOWED);
                SetTrimmerReverse(steeringGainTrimmer, steeringGainDevId, true);
                SetTrimmerReverse(throttleGainTrimmer, throttleGainDevId, true);
                SetTrimmerReverse(steeringPriorityTrimmer, steeringPriorityDevId, true);
            }
        }

        /// <summary>
        /// The ints are narrowed to sbyte, so values outside -128..127 wrap; 200 is sent as -56.
        /// </summary>
        public void SetAvcSettings(EDriveMode driveMode, bool avcEnabled, int steeringGain, int throttleGain, int steeringPriority)
        {
            lock (lockObj)
            {
                if (CPApi.setAVCValues(driveMode, Convert.ToByte(avcEnabled), (sbyte)steeringGain, (sbyte)throttleGain, (sbyte)steeringPriority)
                    == CPServiceError.TimeoutError)
                    ExWrap(CPApi.setAVCValues(driveMode, Convert.ToByte(avcEnabled), (sbyte)steeringGain, (sbyte)throttleGain, (sbyte)steeringPriority),
                        _MAX_TIMEOUT_ALLOWED);
            }
        }

        /// <summary>
        /// Reads values for the cached drive mode. The device returns steering gain, throttle gain
        /// and priority in that order, and they are reassigned to the out parameters by name; the
        /// enabled byte is dropped.
        /// </summary>
        public void GetAvcSettings(out int priority, out int steeringGain, out int throttleGain)
        {
            sbyte sp,sg,tg;
            lock(lockObj)
            {
                byte isEnabled;
                if(CPApi.getAVCValues(_currentDriveMode, out isEnabled, out sg, out tg, out sp) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.getAVCValues(_currentDriveMode, out isEnabled, out sg, out tg, out sp), _MAX_TIMEOUT_ALLOWED);
            }
            priority     = sp;
            steeringGain = sg;
            throttleGain = tg;
        }

        public void ResetAuxChannelToDefaults(int servoNumber)
        {
            lock(lockObj)
            {
                if(CPApi.resetAuxChannelToDefaults((byte)servoNumber) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.resetAuxChannelToDefaults((byte)servoNumber), _MAX_TIMEOUT_ALLOWED);
            }
        }

        /// <summary>
        /// Trimmer.None or an unmapped control sends ECPSIDS.None as the servo's source.
        /// </summary>
        public void SetServoSourceId(int servoNumber, Trimmer trimmer)
        {
            var devId = GetDevIDFromTrimmer(trimmer);
            lock (lockObj)
            {
                if (CPApi.setServoSourceId((byte)servoNumber, devId) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.setServoSourceId((byte)servoNumber, devId), _MAX_TIMEOUT_ALLOWED);
            }
        }

        /// <summary>
        /// The aux channel becomes an offset from EVSource.Aux_1, so channel 0 is Aux_1 and channel
        /// 2 is two values past it.
        /// </summary>
        private void SetServoVSource(int servoNumber, int auxChannel)
        {
            var vsrc = GetVSourceIDFromAuxChannel(auxChannel);
            lock (lockObj)
            {
                if (CPApi.setServoVSource((byte)servoNumber, vsrc) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.setServoVSource((byte)servoNumber, vsrc), _MAX_TIMEOUT_ALLOWED);
            }
        }

        /// <summary>
        /// Dispatches by control kind. Inputs that are none of trimmer, button, InputA, InputB or
        /// None are left unconfigured.
        /// </summary>
        public void ConfigureAuxInput(Trimmer trimmer, TrimmerBehavior behavior, TrimmerMomentaryOption momentaryOption,
                                           int servoNumber, int auxChannel)
        {
            if (TrimmerHelper.IsTrimmer(trimmer))
            {
                ConfigureAuxAsTrimmer(trimmer, behavior, momentaryOption, servoNumber, auxChannel);
            }
            else if (TrimmerHelper.IsButton(trimmer))
            {
                ConfigureAuxAsButton(trimmer, behavior, servoNumber, auxChannel);
            }
            else if(trimmer == Trimmer.InputA ||
                    trimmer == Trimmer.InputB ||
                    trimmer == Trimmer.None)
            {
                ConfigureDefaultAux(trimmer, servoNumber, auxChannel);
            }
        }

        /// <summary>
        /// Sets the source and the virtual source. Passing Trimmer.None to SetTrimmerOtfButton then
        /// sets the servo's trim id to ECPSIDS.None, because None is not one of
        /// GetDevIDFromTrimmer's cases.
        /// </summary>
        private void ConfigureDefaultAux(Trimmer trimmer, int servoNumber, int auxChannel)
        {
            SetServoSourceId(servoNumber, trimmer);
            SetServoVSource(servoNumber, auxChannel);
            SetTrimmerOtfButton(servoNumber, Trimmer.None);
        }

        private void SetServoTrimId(int servoNumber, Trimmer trimmer)
        {
            var devId = GetDevIDFromTrimmer(trimmer);
            lock (lockObj)
            {
                if (CPApi.setServoTrimId((byte)servoNumber, devId) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.setServoTrimId((byte)servoNumber, devId), _MAX_TIMEOUT_ALLOWED);
            }
        }

        /// <summary>
        /// Runs the default wiring first, then sets the button's toggle mode from behavior.
        /// </summary>
        private void ConfigureAuxAsButton(Trimmer trimmer, TrimmerBehavior behavior,
                                                int servoNumber, int auxChannel)
        {
            ConfigureDefaultAux(trimmer, servoNumber, auxChannel);
            ConfigureAuxAndMixButtonBehavior(trimmer, behavior);
        }

        /// <summary>
        /// Same wiring as the default, but the trimmer is also the servo's trim id. Linear mode is
        /// on only for Locked, and momentary follows the option.
        /// </summary>
        private void ConfigureAuxAsTrimmer(Trimmer trimmer, TrimmerBehavior behavior, TrimmerMomentaryOption momentaryOption, 
                                          int servoNumber, int auxChannel)
        {
            SetServoSourceId(servoNumber, trimmer);
            SetServoVSource(servoNumber, auxChannel);
            SetTrimmerOtfButton(servoNumber, trimmer);

            ConfigureAuxAndMixTrimmerBehavior(trimmer, behavior, 
                momentaryOption == TrimmerMomentaryOption.Momentary,
                behavior == TrimmerBehavior.Locked);
        }

        /// <summary>
        /// No logging id is sent here; only the control's behavior is set. A trimmer gets two
        /// positions, momentary; any other non-None control becomes a momentary button.
        /// </summary>
        public void SetFileLoggingTriggerButton(Trimmer trimmer)
        {
            var devID = GetDevIDFromTrimmer(trimmer);

            if(TrimmerHelper.IsTrimmer(trimmer))
            {
                SetTrimControl(devID, 2, true, false, false, false);
            }
            else if(trimmer != Trimmer.None)
            {
                lock(lockObj)
                    SetDigitalToggle(trimmer, false);
            }
        }

        /// <summary>
        /// NoError resets the timeout counter. A timeout increments it and returns quietly while
        /// the count is at most maxTimeoutAllowed, so with 2 the third timeout in a row throws. Any
        /// other error throws at once without changing the counter.
        /// </summary>
        private void ExWrap(CPServiceError error, int maxTimeoutAllowed = _MAX_TIMEOUT_ALLOWED)
        {
            if (error != CPServiceError.NoError)
            {
                if (error == CPServiceError.TimeoutError && ++_timeoutCount <= maxTimeoutAllowed)
                    return;

                throw new SG3CPApiException(error);
            }

            _timeoutCount = 0;
        }

        /// <summary>
        /// Moves an id that is k steps past ModelRudderSteering to k steps past ModelRocker; the
        /// byte arithmetic wraps modulo 256.
        /// </summary>
        private ECPSIDS GetExtendedDevID(ECPSIDS devID)
        {
            return (ECPSIDS)(byte)((byte)ECPSIDS.ModelRocker + ((byte)devID - (byte)ECPSIDS.ModelRudderSteering));
        }

        /// <summary>
        /// Both members of each trimmer pair share one device id; SetTrimmerReverse alone tells
        /// them apart by reversing the second member. Controls not listed, including Trimmer.None,
        /// give ECPSIDS.None.
        /// </summary>
        private ECPSIDS GetDevIDFromTrimmer(Trimmer trimmer)
        {
            switch (trimmer)
            {
                case Trimmer.RudDig1:
                case Trimmer.RudDig2:
                    return ECPSIDS.ModelTrimmer1;

                case Trimmer.ThrottleDig1:
                case Trimmer.ThrottleDig2:
                    return ECPSIDS.ModelTrimmer2;

                case Trimmer.ThrottleDig3:
                case Trimmer.ThrottleDig4:
                    return ECPSIDS.ModelTrimmer3;

                case Trimmer.AuxDig1:
                case Trimmer.AuxDig2:
                    return ECPSIDS.ModelTrimmer4;

                case Trimmer.AuxToggleSw:
                    return ECPSIDS.ModelDigSwitchType3;

                case Trimmer.AuxDig3:
                case Trimmer.AuxDig4:
                    return ECPSIDS.ModelTrimmer5;

                case Trimmer.AuxDig5:
                case Trimmer.AuxDig6:
                    return ECPSIDS.ModelTrimmer6;

                case Trimmer.DemoSw:
                    return ECPSIDS.ModelDigSwitch1;

                case Trimmer.InputA:
                    return ECPSIDS.ModelDigSwitch2;

                case Trimmer.DemoSwToggle:
                    return ECPSIDS.ModelDigSwitchType1;

                case Trimmer.InputAToggle:
                    return ECPSIDS.ModelDigSwitchType2;

                case Trimmer.InputB:
                    return ECPSIDS.ModelName;

                // The buttons, switch and knob go by the ids their events carry.
                case Trimmer.EButton:
                    return ECPSIDS.TRIM_E;

                case Trimmer.HButton:
                    return ECPSIDS.TRIM_H;

                case Trimmer.ISwitchNorm:
                    return ECPSIDS.TRIM_I;

                case Trimmer.JKnob:
                    return ECPSIDS.TRIM_J;

                case Trimmer.LeftButton:
                    return ECPSIDS.ID_SWITCH_LEFT;

                case Trimmer.RightButton:
                    return ECPSIDS.ID_SWITCH_RIGHT;

                default:
                    break;
            }

            return ECPSIDS.None;
        }

        /// <summary>
        /// Adds the channel to Aux_1 in byte arithmetic, so a negative or large channel wraps
        /// modulo 256.
        /// </summary>
        private EVSource GetVSourceIDFromAuxChannel(int auxChannel)
        {
            return (EVSource)(byte)((byte)EVSource.Aux_1 + (byte)auxChannel);
        }

        /// <summary>
        /// Every caller in this class calls it while holding lockObj; the lock taken here again
        /// covers the callers outside it.
        /// </summary>
        public void SetDigitalToggle(Trimmer trimmer, bool isToggle)
        {
            // The id is narrowed to byte for setSwitchIsToggle.
            var devId = GetDevIDFromTrimmer(trimmer);

            lock (lockObj)
            {
                if (CPApi.setSwitchIsToggle((byte)devId, isToggle) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.setSwitchIsToggle((byte)devId, isToggle), _MAX_TIMEOUT_ALLOWED);
            }
        }

        /// <summary>
        /// Each flag goes to the device as byte 0 or 1, and numPos as a byte. Locking again is
        /// harmless when the caller already holds lockObj.
        /// </summary>
        private void SetTrimControl(ECPSIDS devID, int numPos, bool isMomentary,
            bool isReversed, bool isCyclic, bool isLinear)
        {
            lock (lockObj)
            {
                if (CPApi.setTrimControl(devID, (byte)numPos, Convert.ToByte(isMomentary), Convert.ToByte(isReversed),
                        Convert.ToByte(isCyclic), Convert.ToByte(isLinear)) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.setTrimControl(devID, (byte)numPos, Convert.ToByte(isMomentary), Convert.ToByte(isReversed),
                        Convert.ToByte(isCyclic), Convert.ToByte(isLinear)), _MAX_TIMEOUT_ALLOWED);
            }
        }

        /// <summary>
        /// Only trimmers are changed. Both sets become three-position momentary controls with the
        /// given linear flag. The second member of each pair (Dig2, Dig4, Dig6) is reversed and the
        /// first member is not.
        /// </summary>
        private void SetTrimmerReverse(Trimmer trimmer, ECPSIDS devID, bool isLinear)
        {
            if (!TrimmerHelper.IsTrimmer(trimmer))
                return;

            bool isMomentary = true;
            bool isReversed = true;

            switch (trimmer)
            {
                case Trimmer.ThrottleDig2:
                case Trimmer.ThrottleDig4:
                case Trimmer.RudDig2:
                case Trimmer.AuxDig6:
                case Trimmer.AuxDig2:
                case Trimmer.AuxDig4:
                    SetTrimControl(devID, 3, isMomentary, isReversed, false, isLinear);
                    return;
            }

            switch (trimmer)
            {
                case Trimmer.ThrottleDig1:
                case Trimmer.ThrottleDig3:
                case Trimmer.RudDig1:
                case Trimmer.AuxDig5:
                case Trimmer.AuxDig1:
                case Trimmer.AuxDig3:
                    SetTrimControl(devID, 3, isMomentary, false, false, isLinear);
                    return;
            }
        }

        /// <summary>
        /// Passes the first member of each pair with its device id, so all six trimmer ids end up
        /// unreversed, three-position, momentary and linear.
        /// </summary>
        public void UnreverseAllTrimmers()
        {
            lock (lockObj)
            {
                SetTrimmerReverse(Trimmer.RudDig1,       ECPSIDS.ModelTrimmer1, _SUPPORTS_LINEAR);
                SetTrimmerReverse(Trimmer.ThrottleDig1,  ECPSIDS.ModelTrimmer2, _SUPPORTS_LINEAR);
                SetTrimmerReverse(Trimmer.ThrottleDig3,  ECPSIDS.ModelTrimmer3, _SUPPORTS_LINEAR);
                SetTrimmerReverse(Trimmer.AuxDig1,       ECPSIDS.ModelTrimmer4, _SUPPORTS_LINEAR);
                SetTrimmerReverse(Trimmer.AuxDig3,       ECPSIDS.ModelTrimmer5, _SUPPORTS_LINEAR);
                SetTrimmerReverse(Trimmer.AuxDig5,       ECPSIDS.ModelTrimmer6, _SUPPORTS_LINEAR);
            }
        }

        /// <summary>
        /// Steering and throttle map to their expo ids. Any other servo is an offset from
        /// ModelTertPosPri, so servo 3 gives ModelTertPosPri+3.
        /// </summary>
        private ECPSIDS GetDevIDFromSourceChannel(int sourceServo)
        {
            if (sourceServo == Model.STEERING_CHANNEL)
                return ECPSIDS.ModelSteeringExpo;
            if (sourceServo == Model.THROTTLE_CHANNEL)
                return ECPSIDS.ModelThrottleExpo;

            return (ECPSIDS)(byte)((byte)ECPSIDS.ModelTertPosPri + sourceServo);
        }

        /// <summary>
        /// The byte value of EVSource.TertServoPri plus the servo is reinterpreted as an ECPSIDS
        /// id.
        /// </summary>
        private ECPSIDS GetDevIDFromTargetChannel(int targetServo)
        {
            return (ECPSIDS)(byte)((byte)EVSource.TertServoPri + targetServo);
        }

        /// <summary>
        /// Index n gives PMixSourceTarget0+n. Results past PMixSourceTarget15 collapse to
        /// ECPSIDS.None, so index 16 gives None.
        /// </summary>
        private ECPSIDS GetDevIDFromMixIndex(int mixIndex)
        {
            var devId = (ECPSIDS)(byte)((byte)ECPSIDS.PMixSourceTarget0 + mixIndex);
            if ((byte)devId > (byte)ECPSIDS.PMixSourceTarget15) // only 16 mixes supported on the slider
                return ECPSIDS.None;
            return devId;
        }

        /// <summary>
        /// Cyclic gives two positions and everything else three. Locked forces momentary whatever
        /// the caller passed. Reversal comes from TrimmerHelper, and the cyclic flag is always sent
        /// as false.
        /// </summary>
        private void ConfigureAuxAndMixTrimmerBehavior(Trimmer trimmer, TrimmerBehavior behavior, bool isMomentary, bool isLinear)
        {
            var numPos = behavior == TrimmerBehavior.Cyclic ? 2 : 3;
            isMomentary = behavior == TrimmerBehavior.Locked || isMomentary;
            var isReversed = TrimmerHelper.IsReversed(trimmer);

            var devID = GetDevIDFromTrimmer(trimmer);

            if (TrimmerHelper.IsTrimmer(trimmer) || TrimmerHelper.IsButton(trimmer))
            {
                SetTrimControl(devID, numPos, isMomentary, isReversed, false, isLinear);
            }
        }

        /// <summary>
        /// The button becomes a toggle only for TrimmerBehavior.Toggle; every other behavior makes
        /// it momentary.
        /// </summary>
        private void ConfigureAuxAndMixButtonBehavior(Trimmer trimmer, TrimmerBehavior behavior)
        {
            lock (lockObj)
                SetDigitalToggle(trimmer, behavior == TrimmerBehavior.Toggle);
        }
    }
}
