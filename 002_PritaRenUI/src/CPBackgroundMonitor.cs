/*
 * Bridges the CP service to the UI. Initialize resolves the service, monitor status and drive mode
 * manager, registers the event and telemetry callbacks and stores the CP serial number, and
 * StartMonitoring then launches two long-running loops. One loop polls all channel data on every
 * pass and copies stick inputs and trims into MonitorStatus when it flags them as needed.
 * Trim-change callbacks are queued and handed to the second loop through an auto-reset event,
 * while button, drive-mode and stick-center callbacks each run on their own pool task. Telemetry
 * callbacks are decoded by id into typed data for MonitorStatus, together with the time since the
 * previous handled packet. Initialize must run before StartMonitoring, since both loops use the
 * fields it fills.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using PritaRen.Core;
using PritaRen.Core.Services;
using PritaRen.Core.Models;
using PritaRen.UI.Common.Smart;

namespace PritaRen.UI
{
    public class CPBackgroundMonitor : ICPBackgroundMonitor
    {
        /// <summary>
        /// Tick count of the last telemetry packet handled without an exception; it starts at
        /// construction time, so the first packet's elapsed time is measured from when this object
        /// was created.
        /// </summary>
        private long _lastTelemetryTimeStamp = System.DateTime.Now.Ticks;
        /// <summary>
        /// Trim events wait here between the native callback, which enqueues, and
        /// MonitorTrimEvents, the only consumer; ConcurrentQueue lets the two threads share it
        /// without a lock.
        /// </summary>
        private ConcurrentQueue<TrimEvent> _trimEventQ = new ConcurrentQueue<TrimEvent>();
        /// <summary>
        /// Auto-reset, so several Set calls before one WaitOne wake the trim loop only once; that
        /// is enough because the loop drains the whole queue each time it wakes.
        /// </summary>
        private AutoResetEvent _trimResetEvent = new AutoResetEvent(false);
        private ICPService _cpService;
        private MonitorStatus _monitor;
        private DriveModeManager _dmManager;
        /// <summary>
        /// Hold the two long-running loop tasks; each loop has no exit condition and ends only if
        /// an exception escapes it.
        /// </summary>
        private Task _monitorThread;
        private Task _eventThread;

        private static int _instanceCount;

        /// <summary>
        /// Resolves the service on every call, but once monitoring runs it returns it without
        /// registering callbacks again, so the loops keep the monitor and drive mode manager they
        /// started with. The serial number is read only if the service reports itself initialized
        /// after registration.
        /// </summary>
        public ICPService Initialize()
        {
            _cpService = MvvmCross.Platform.Mvx.Resolve<ICPService>();
            if (IsRunning)
            {
                return _cpService;
            }
            _monitor = MvvmCross.Platform.Mvx.Resolve<MonitorStatus>();
            _dmManager = MvvmCross.Platform.Mvx.Resolve<DriveModeManager>();
            _cpService.Initialize(HandleEventCallback, HandleTelemetryCallback);
            if (_cpService.IsInitialized) InitSerialNumber();
            return _cpService;
        }

        public bool IsRunning { get; private set; }

        /// <summary>
        /// Starts both loops only while not running. LongRunning asks the scheduler for dedicated
        /// threads, since each loop blocks in Sleep or WaitOne for its whole life and would
        /// otherwise hold a pool thread.
        /// </summary>
        public void StartMonitoring()
        {
            _instanceCount++;
            if (!IsRunning)
            {
                _monitorThread = Task.Factory.StartNew(() => MonitorCPInputs(), TaskCreationOptions.LongRunning);
                _eventThread = Task.Factory.StartNew(() => MonitorTrimEvents(), TaskCreationOptions.LongRunning);
                IsRunning = true;
            }
        }

        private void InitSerialNumber()
        {
            var serialNum = _cpService.GetSerialNumber();

            // Store the serial number read from the CP in the system settings.
            var settings = MvvmCross.Platform.Mvx.Resolve<SystemSettings>();
            settings.SerialNumber = serialNum;
        }

        /// <summary>
        /// Runs about every 50 ms. A syncing-down error skips the rest of that pass, including the
        /// sleep, and retries at once; any other API error skips the rest of that pass and polls
        /// on after the sleep.
        /// </summary>
        private void MonitorCPInputs()
        {
            while (true)
            {
                try
                {
                    // Channel data goes to the monitor on every pass, before the optional input
                    // and trim reads, so servo values stay current whatever screen is shown.
                    var channelData = _cpService.GetAllChannelData();
                    _monitor.SetServoValues(channelData);
                    CheckAndUpdateInputs();
                    CheckAndUpdateTrims();
                    // Sleeping only at the end makes the period 50 ms plus the time the CP calls
                    // take; calls taking 10 ms give about 60 ms per pass.
                    Thread.Sleep(50);
                }
                catch (SG3CPApiException e)
                {
                    System.Console.WriteLine("Exception caught while monitoring CP inputs: " + e.Message);
                    if (CPServiceError.isSyncingDown == e.Error)
                    {
                        continue;
                    }
                    Thread.Sleep(50);
                }
            }
        }

        private void CheckAndUpdateInputs()
        {
            if (_monitor.InputValuesNeeded)
            {
                // The CP answers these two ids with the wheel and throttle input percents; they are
                // read only while a screen asks for them.
                var steering = _cpService.GetInputValue(ECPSIDS.TX_BATT_VOLTAGE);
                var throttle = _cpService.GetInputValue(ECPSIDS.RX_BATT_VOLTAGE);
                _monitor.SetInputValues(steering, throttle);
            }
        }

        private void CheckAndUpdateTrims()
        {
            // MonitorStatus decides when trims must be copied; GetTrimOutputValues reads them
            // through the service passed in.
            if (_monitor.TrimValuesUpdateNeeded)
            {
                System.Console.WriteLine("COPYING TRIM VALUES FROM CP TO UI");
                _monitor.GetTrimOutputValues(_cpService);
            }
        }

        /// <summary>
        /// Runs on whatever thread the service invokes callbacks on, so it only copies the native
        /// payload into a managed struct and hands the work off, keeping the callback short. Event
        /// ids not listed fall through the switch and are ignored.
        /// </summary>
        private void HandleEventCallback(PritaRen.Core.EEventId eventId, IntPtr payload)
        {
            switch (eventId)
            {
                case EEventId.TRIMCHANGED:
                    // PtrToStructure copies the struct out of native memory now, so nothing reads
                    // the payload pointer after the callback returns.
                    TrimEvent tevent = (TrimEvent)Marshal.PtrToStructure(payload, typeof(TrimEvent));
                    // Trim events go through the queue rather than Task.Run so that a single
                    // consumer handles them in arrival order.
                    _trimEventQ.Enqueue(tevent);
                    _trimResetEvent.Set();
                    break;

#pragma warning disable // CS1591 
                case EEventId.BUTTONPRESSED:
                    ButtonEvent click = (ButtonEvent)Marshal.PtrToStructure(payload, typeof(ButtonEvent));
                    // Pool tasks give no ordering guarantee, so two quick button or drive mode
                    // events may be handled in either order.
                    Task.Run(() => HandleButtonEvent(click));
                    break;
#pragma warning restore  // CS1591

                case EEventId.DRIVEMODECHANGED:
                    DriveModeEvent driveModeChg = (DriveModeEvent)Marshal.PtrToStructure(payload, typeof(DriveModeEvent));
                    Task.Run(() => HandleDriveModeEvent(driveModeChg));
                    break;

                case EEventId.STICKCENTER:
                    // The center handler takes no event data, so the payload is not read for this
                    // id.
                    Task.Run(() => _monitor.HandleCenterEvent());
                    break;
            }
        }

        /// <summary>
        /// Copies a fixed 16 bytes from the native payload whatever the telemetry id, so the
        /// payload must be at least that long.
        /// </summary>
        private static byte[] TelemetryPayloadToByteArray(IntPtr payload)
        {
            int size = 16;
            byte[] packet = new byte[size];
            Marshal.Copy(payload, packet, 0, size);
            return packet;
        }

        /// <summary>
        /// Swaps each byte pair in place starting at index 2 and leaves the first two bytes as they
        /// are. For 16 bytes the pairs are (2,3) through (14,15), so a packet ending 0x12 0x34 ends
        /// 0x34 0x12 afterward. With an odd length the last byte stays put because the loop stops
        /// before it.
        /// </summary>
        private static void UnSwapPacket(byte[] inBuf)
        {
            for (int i = 2; i < (inBuf.Length - 1); i += 2)
            {
                byte c = inBuf[i];
                inBuf[i] = inBuf[i + 1];
                inBuf[i + 1] = c;
            }
        }

        /// <summary>
        /// Telemetry ids share the event id type and are cast to ETelemetryId. The byte-swapped
        /// copy goes only to the telemetry logger; every typed event is marshaled again from the
        /// untouched native payload. Any exception during decoding is logged and swallowed. The
        /// timestamp and activity mark are then skipped, so the next packet's elapsed time also
        /// covers the failed one.
        /// </summary>
        private void HandleTelemetryCallback(PritaRen.Core.EEventId eventID, IntPtr payload)
        {
            try
            {
                var pkt = TelemetryPayloadToByteArray(payload);
                if (pkt != null)
                    UnSwapPacket(pkt);
                PritaRen.Core.Services.TelemetryLogger.GetInstance().CurrentPacket = pkt;
                // Milliseconds since the last handled packet: a gap of 2,500,000 ticks, at 10,000
                // ticks per millisecond, gives 250. Only the RPM, ESC and smart battery handlers
                // receive it.
                long elapsedTime = (System.DateTime.Now.Ticks - _lastTelemetryTimeStamp) / TimeSpan.TicksPerMillisecond;
                switch ((ETelemetryId)eventID)
                {
                    case ETelemetryId.QOS:
                        {
                            var qos = (TelemetryQosEvent)Marshal.PtrToStructure(payload, typeof(TelemetryQosEvent));
                            _monitor.HandleTelemetryQosEvent(new TelemetryQosData(qos.ReceiverVoltage, qos.F, qos.H));
                            break;
                        }
                    // All of these ids share the generic text layout. The id and secondary id
                    // become the device type and address, and the raw packet is passed along.
                    case ETelemetryId.CRAWLER:
                    case ETelemetryId.VARIO:
                    case ETelemetryId.NMEA_GPS_POSITION:
                    case ETelemetryId.NMEA_GPS_STATUS:
                    case ETelemetryId.NMEA_GPS_GEOID:
                    case ETelemetryId.NMEA_GPS_TIMEDATE:
                    case ETelemetryId.NMEA_GPS_COG:
                    case ETelemetryId.NMEA_GPS_GFORCE:
                    case ETelemetryId.NMEA_GPS_GFORCE_RAW:
                    case ETelemetryId.NMEA_GPS_EVENTS:
                    case ETelemetryId.ROTATION_RATE:
                    case ETelemetryId.GYRO_CONTROL:
                    case ETelemetryId.GYRO_SENSOR_MODE0:
                    case ETelemetryId.GYRO_SENSOR_MODE1:
                        {
                            var txt = (TelemetryTextGenEvent)Marshal.PtrToStructure(payload, typeof(TelemetryTextGenEvent));
                            _monitor.HandleTelemetryTextGenEvent(new TelemetryTextGenData { DeviceType = txt.ID, DeviceAddress = txt.SecondaryID, packet = txt.pkt });
                            break;
                        }
                    case ETelemetryId.RPM:
                        {
                            var rpm = (TelemetryRpmEvent)Marshal.PtrToStructure(payload, typeof(TelemetryRpmEvent));
                            _monitor.HandleTelemetryRpmEvent(new TelemetryRpmData(rpm.FlightPackVolts, rpm.Microseconds, rpm.Temperature), elapsedTime);
                            break;
                        }
                    case ETelemetryId.ESC:
                        {
                            var esc = (TelemetryEscEvent)Marshal.PtrToStructure(payload, typeof(TelemetryEscEvent));
                            _monitor.HandleTelemetryEscEvent(new TelemetryEscData(esc.rpm, esc.voltsInput, esc.tempFET, esc.currentMotor, esc.tempBEC, esc.voltsBEC, esc.currentBEC, esc.powerOut, esc.throttle), elapsedTime);
                            break;
                        }
                    case ETelemetryId.SMART_BATTERY:
                        {
                            var smartPacket = (RawSmartBatteryPacket)Marshal.PtrToStructure(payload, typeof(RawSmartBatteryPacket));
                            _monitor.HandleTelemetrySmartBattEvent(smartPacket.ParsePacket(), elapsedTime);
                            break;
                        }
                    default:
                        {
                            var raw = (TelemetryRawEvent)Marshal.PtrToStructure(payload, typeof(TelemetryRawEvent));
                            // Unhandled ids are dumped as hex on one console line: the event id,
                            // then the two id bytes and bytes 2 through 15.
                            System.Console.Write(string.Format("Unknown Telemetry({0:X2}): {1:X2} {2:X2}", (int)eventID, raw.ID, raw.SecondaryID));
                            System.Console.Write(string.Format(" {0:X2}", raw.Byte2));
                            System.Console.Write(string.Format(" {0:X2}", raw.Byte3));
                            System.Console.Write(string.Format(" {0:X2}", raw.Byte4));
                            System.Console.Write(string.Format(" {0:X2}", raw.Byte5));
                            System.Console.Write(string.Format(" {0:X2}", raw.Byte6));
                            System.Console.Write(string.Format(" {0:X2}", raw.Byte7));
                            System.Console.Write(string.Format(" {0:X2}", raw.Byte8));
                            System.Console.Write(string.Format(" {0:X2}", raw.Byte9));
                            System.Console.Write(string.Format(" {0:X2}", raw.Byte10));
                            System.Console.Write(string.Format(" {0:X2}", raw.Byte11));
                            System.Console.Write(string.Format(" {0:X2}", raw.Byte12));
                            System.Console.Write(string.Format(" {0:X2}", raw.Byte13));
                            System.Console.Write(string.Format(" {0:X2}", raw.Byte14));
                            System.Console.Write(string.Format(" {0:X2}\r\n", raw.Byte15));
                            break;
                        }
                }
                // Updated only after a packet is handled, so elapsed time is measured between
                // successful packets.
                _lastTelemetryTimeStamp = System.DateTime.Now.Ticks;
                _monitor.MarkTelemetryActivity();
            }
            catch (Exception e)
            {
                System.Console.WriteLine("Telem Exception({0:X2}): {1}", (ushort)eventID, e.Message);
            }
        }

        /// <summary>
        /// Sole consumer of the trim queue. Runs of consecutive events for the same switch are
        /// collapsed so that only the newest value in each run is sent; A=1, A=2, B=5, A=3 is
        /// handled as A=2, B=5, A=3. The roller's direction also comes from the last event of the
        /// run.
        /// </summary>
        private void MonitorTrimEvents()
        {
            while (true)
            {
                // Events queued before this loop starts still leave the event signaled, so they
                // are handled after the first wait.
                _trimResetEvent.WaitOne();

                TrimEvent evt;

                while (_trimEventQ.TryDequeue(out evt))
                {
                    TrimEvent nextEvt;
                    while (_trimEventQ.TryPeek(out nextEvt) && nextEvt.SwitchID == evt.SwitchID)
                        _trimEventQ.TryDequeue(out evt);
                    var trimmer = GetNormTrimmerFromDevID(evt.SwitchID, evt.Direction);
                    _monitor.HandleTrimEvent(trimmer, evt.UpdatedValue);
                }
            }
        }


        /// <summary>
        /// Button events carry no direction, so the trim roller's button maps through the default
        /// direction of 0 to ScrollWheelScrollDown.
        /// </summary>
        private void HandleButtonEvent(ButtonEvent click)
        {
            Trimmer trimmer = GetNormTrimmerFromDevID(click.SwitchID);
            _monitor.HandleCPButtonEvent(trimmer, click.Position);
        }


        /// <summary>
        /// The event contents are not used; the drive mode manager is only told that a change
        /// happened.
        /// </summary>
        private void HandleDriveModeEvent(DriveModeEvent driveModeChg)
        {
            _dmManager.HandleDriveModeEvent();
        }

        /// <summary>
        /// Unmapped switch IDs give Trimmer.Error rather than throwing. The roller is told by the
        /// direction of its trim.
        /// </summary>
        private Trimmer GetNormTrimmerFromDevID(ECPSIDS switchID, sbyte direction = 0)
        {
            switch (switchID)
            {
                case ECPSIDS.ID_WHEEL_STICK:
                    return Trimmer.Steering;
                case ECPSIDS.ID_THROTTLE_STICK:
                    return Trimmer.Throttle;
                case ECPSIDS.ID_TRIM_ROLLER:
                    return direction > 0 ? Trimmer.ScrollWheelScrollUp : Trimmer.ScrollWheelScrollDown;
                case ECPSIDS.TRIM_A:
                    return Trimmer.Aux1;
                case ECPSIDS.TRIM_B:
                    return Trimmer.Aux2;
                case ECPSIDS.TRIM_C:
                    return Trimmer.Aux3;
                case ECPSIDS.TRIM_D:
                    return Trimmer.Aux4;
                case ECPSIDS.TRIM_E:
                    return Trimmer.Aux5;
                case ECPSIDS.TRIM_F:
                    return Trimmer.Aux6;
                case ECPSIDS.TRIM_G:
                    return Trimmer.Aux7;
                case ECPSIDS.TRIM_H:
                    return Trimmer.Aux8;
                case ECPSIDS.TRIM_I:
                    return Trimmer.Aux9;
                case ECPSIDS.TRIM_J:
                    return Trimmer.Aux10;
                case ECPSIDS.TRIM_K:
                    return Trimmer.Aux11;
                case ECPSIDS.TRIM_DR:
                    return Trimmer.Aux12;
                case ECPSIDS.ST_B0:
                    return Trimmer.Aux13;
                default:
                    return Trimmer.Error;
            }
        }
    }
}
