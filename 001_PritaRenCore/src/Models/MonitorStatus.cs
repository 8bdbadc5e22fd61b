using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using PritaRen.Core.Models.Smart;
using PritaRen.Core.Services;

namespace PritaRen.Core.Models
{
    /// <summary>
    /// Live state of the transmitter, fed by the background monitor and the phone's battery
    /// service: servo outputs, stick inputs, trims, control clicks and telemetry with the range of
    /// each value. Everything is raised on the feeding threads, so listeners post to the UI thread.
    /// </summary>
    public class MonitorStatus : INotifyPropertyChanged
    {
        /// <summary>
        /// QoS bars and telemetry count as current for this long after their last packet.
        /// </summary>
        private static readonly TimeSpan _TELEMETRY_LIFETIME = TimeSpan.FromSeconds(3);
        /// <summary>
        /// A button held at least this long gives a long click.
        /// </summary>
        private static readonly TimeSpan _LONG_CLICK = TimeSpan.FromSeconds(1);
        private const int _MAX_SIGNAL_BARS = 7;
        private const byte _BUTTON_PRESSED = 0;

        private readonly object _lock = new object();
        private readonly int[] _servoPercents = new int[Model.CHANNEL_COUNT];
        private readonly HashSet<Trimmer> _trimsToCopy = new HashSet<Trimmer>();
        private readonly Dictionary<Trimmer, short> _trimPercents = new Dictionary<Trimmer, short>();
        private readonly Dictionary<Trimmer, DateTime> _pressedSince = new Dictionary<Trimmer, DateTime>();
        private readonly TelemetryStat _rxVoltage = new TelemetryStat();
        private readonly TelemetryStat _speed = new TelemetryStat();
        private readonly TelemetryStat _temperature = new TelemetryStat();
        private readonly TelemetryStat _flightPackVoltage = new TelemetryStat();
        private Trimmer _lastTrimmer;
        private TelemetryQosData _lastQos;
        private DateTime _telemetryEndOfLife;
        private float _txVoltage;
        private short _steeringInputPercent;
        private short _throttleInputPercent;
        private DateTime _qosEndOfLife;
        private int _signalStrengthBars = 1;
        private float _displaySpeed;
        private bool _escTelemetryPresent;
        private bool _textGenReceived;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised with the decoded SmartBattery as sender.
        /// </summary>
        public event PropertyChangedEventHandler BatteryPropertyChanged;

        public event PropertyChangedEventHandler TextGenPropertyChanged;

        /// <summary>
        /// One notice per trim step, per trim passing its centre, and per button click (short or
        /// long, told on release).
        /// </summary>
        public event EventHandler<ClickEventArgs> TrimmerClicked;

        /// <summary>
        /// Every raw button report: the control and its state as the CP sends it.
        /// </summary>
        public event EventHandler<Tuple<Trimmer, byte>> CalibrationTrimmerPressed;

        /// <summary>
        /// Asks the background monitor to read the stick inputs.
        /// </summary>
        public bool InputValuesNeeded { get; set; }

        /// <summary>
        /// Set by a trim step; the background monitor then calls GetTrimOutputValues.
        /// </summary>
        public bool TrimValuesUpdateNeeded { get; set; }

        public bool TelemetryIsActive => DateTime.Now < _telemetryEndOfLife;

        public float TxVoltage
        {
            get { return _txVoltage; }
            set { SetProperty(ref _txVoltage, value); }
        }

        public short SteeringInputPercent
        {
            get { return _steeringInputPercent; }
            private set { SetProperty(ref _steeringInputPercent, value); }
        }

        public short ThrottleInputPercent
        {
            get { return _throttleInputPercent; }
            private set { SetProperty(ref _throttleInputPercent, value); }
        }

        public int PercentM0 => _servoPercents[0];
        public int PercentM1 => _servoPercents[1];
        public int PercentM2 => _servoPercents[2];
        public int PercentM3 => _servoPercents[3];
        public int PercentM4 => _servoPercents[4];
        public int PercentM5 => _servoPercents[5];

        public DateTime QosEndOfLife
        {
            get { return _qosEndOfLife; }
            private set { SetProperty(ref _qosEndOfLife, value); }
        }

        /// <summary>
        /// 1 to 7: all seven while no frame is lost between two QoS packets, one fewer for each
        /// lost frame, and one after a hold.
        /// </summary>
        public int SignalStrengthBars
        {
            get { return _signalStrengthBars; }
            private set { SetProperty(ref _signalStrengthBars, value); }
        }

        public float RxVoltage => _rxVoltage.Value;
        public float MinRxVoltage => _rxVoltage.Min;
        public float MaxRxVoltage => _rxVoltage.Max;
        public bool RxVoltageIsValid => _rxVoltage.IsValid;

        /// <summary>
        /// RPM as the sensor gives it: from the ESC (in tens of electrical RPM) once an ESC has
        /// reported, otherwise from the RPM sensor.
        /// </summary>
        public float Speed => _speed.Value;
        public float MinSpeed => _speed.Min;
        public float MaxSpeed => _speed.Max;
        public bool SpeedIsValid => _speed.IsValid;

        /// <summary>
        /// The speed as the dashboard last showed it.
        /// </summary>
        public float DisplaySpeed
        {
            get { return _displaySpeed; }
            set { SetProperty(ref _displaySpeed, value); }
        }

        public float Temperature => _temperature.Value;
        public float MinTemperature => _temperature.Min;
        public float MaxTemperature => _temperature.Max;
        public bool TemperatureIsValid => _temperature.IsValid;

        public float FlightPackVoltage => _flightPackVoltage.Value;
        public float MinFlightPackVoltage => _flightPackVoltage.Min;
        public float MaxFlightPackVoltage => _flightPackVoltage.Max;
        public bool FlightPackVoltageIsValid => _flightPackVoltage.IsValid;

        public TelemetryStat EscMotorCurrent { get; } = new TelemetryStat();

        public TelemetryStat EscRPM { get; } = new TelemetryStat();

        public bool EscTelemetryPresent
        {
            get { return _escTelemetryPresent; }
            private set { SetProperty(ref _escTelemetryPresent, value); }
        }

        /// <summary>
        /// Collects the text generator's lines from every packet.
        /// </summary>
        public TelemetryTextGenData TextGenData { get; } = new TelemetryTextGenData();

        public bool TextGenReceived
        {
            get { return _textGenReceived; }
            set { SetProperty(ref _textGenReceived, value); }
        }

        /// <summary>
        /// The trim percent last read from the CP for this trimmer, 0 before any. A
        /// PropertyChanged named TrimPercent follows each read.
        /// </summary>
        public short TrimPercent(Trimmer trimmer)
        {
            lock (_lock)
            {
                short percent;
                _trimPercents.TryGetValue(trimmer, out percent);
                return percent;
            }
        }

        /// <summary>
        /// The CP gives each servo output as a signed percent in an unsigned word; the first six
        /// are kept.
        /// </summary>
        public void SetServoValues(ushort[] values)
        {
            for (var i = 0; i < Math.Min(values.Length, _servoPercents.Length); i++)
            {
                int percent = (short)values[i];
                if (_servoPercents[i] == percent) continue;
                _servoPercents[i] = percent;
                OnPropertyChanged("PercentM" + i);
            }
        }

        public void SetInputValues(short steering, short throttle)
        {
            SteeringInputPercent = steering;
            ThrottleInputPercent = throttle;
        }

        /// <summary>
        /// Reads from the CP the trim percent of every trimmer stepped since the last call.
        /// </summary>
        public void GetTrimOutputValues(ICPService cp)
        {
            Trimmer[] trimmers;
            lock (_lock)
            {
                trimmers = _trimsToCopy.ToArray();
                _trimsToCopy.Clear();
                TrimValuesUpdateNeeded = false;
            }

            foreach (var trimmer in trimmers)
            {
                var percent = cp.GetTrimPercent(trimmer);
                lock (_lock)
                {
                    _trimPercents[trimmer] = percent;
                }
            }
            OnPropertyChanged(nameof(TrimPercent));
        }

        /// <summary>
        /// The CP reports a trim passing its centre without naming it, so the last trimmer stepped
        /// is told.
        /// </summary>
        public void HandleCenterEvent()
        {
            if (_lastTrimmer != Trimmer.None)
            {
                RaiseTrimmerClicked(ClickType.Center, _lastTrimmer);
            }
        }

        public void HandleTrimEvent(Trimmer trimmer, short value)
        {
            lock (_lock)
            {
                _trimsToCopy.Add(trimmer);
                TrimValuesUpdateNeeded = true;
            }
            _lastTrimmer = trimmer;
            RaiseTrimmerClicked(ClickType.Trim, trimmer);
        }

        /// <summary>
        /// Position 0 is a press; any other position releases a pressed control and makes the
        /// click.
        /// </summary>
        public void HandleCPButtonEvent(Trimmer trimmer, byte position)
        {
            CalibrationTrimmerPressed?.Invoke(this, Tuple.Create(trimmer, position));

            ClickType? click = null;
            lock (_lock)
            {
                DateTime pressedSince;
                if (position == _BUTTON_PRESSED)
                {
                    _pressedSince[trimmer] = DateTime.Now;
                }
                else if (_pressedSince.TryGetValue(trimmer, out pressedSince))
                {
                    _pressedSince.Remove(trimmer);
                    click = DateTime.Now - pressedSince >= _LONG_CLICK ? ClickType.LongClick : ClickType.ShortClick;
                }
            }

            if (click.HasValue)
            {
                RaiseTrimmerClicked(click.Value, trimmer);
            }
        }

        public void HandleTelemetryQosEvent(TelemetryQosData data)
        {
            if (data.ReceiverVoltageValid)
            {
                _rxVoltage.Update(data.ReceiverVoltage);
                OnPropertyChanged(nameof(RxVoltage));
            }

            var bars = _MAX_SIGNAL_BARS;
            if (_lastQos != null)
            {
                // The counts run on and wrap, so only their growth since the last packet counts.
                var lostFrames = (ushort)(data.FrameLosses - _lastQos.FrameLosses);
                var holds = (ushort)(data.Holds - _lastQos.Holds);
                bars = holds > 0 ? 1 : Math.Max(1, _MAX_SIGNAL_BARS - lostFrames);
            }
            _lastQos = data;
            SignalStrengthBars = bars;
            QosEndOfLife = DateTime.Now + _TELEMETRY_LIFETIME;
        }

        /// <summary>
        /// The RPM sensor's speed is taken only while no ESC has given one.
        /// </summary>
        public void HandleTelemetryRpmEvent(TelemetryRpmData data, long elapsedMs)
        {
            if (data.RpmValid && !EscRPM.IsValid)
            {
                _speed.Update(data.Rpm);
                OnPropertyChanged(nameof(Speed));
            }
            if (data.TemperatureValid)
            {
                _temperature.Update(data.Temperature);
                OnPropertyChanged(nameof(Temperature));
            }
            if (data.FlightPackVoltageValid)
            {
                _flightPackVoltage.Update(data.FlightPackVoltage);
                OnPropertyChanged(nameof(FlightPackVoltage));
            }
        }

        public void HandleTelemetryEscEvent(TelemetryEscData data, long elapsedMs)
        {
            EscTelemetryPresent = true;
            if (data.RpmValid)
            {
                EscRPM.Update(data.Rpm);
                _speed.Update(data.Rpm);
                OnPropertyChanged(nameof(Speed));
            }
            if (data.CurrentMotorValid)
            {
                EscMotorCurrent.Update(data.CurrentMotor);
                OnPropertyChanged(nameof(EscMotorCurrent));
            }
            if (data.TempFETValid)
            {
                _temperature.Update(data.TempFET);
                OnPropertyChanged(nameof(Temperature));
            }
            if (data.VoltsInputValid)
            {
                _flightPackVoltage.Update(data.VoltsInput);
                OnPropertyChanged(nameof(FlightPackVoltage));
            }
        }

        public void HandleTelemetrySmartBattEvent(SmartBattery battery, long elapsedMs)
        {
            // A frame changes several of the battery's fields, so no single name is given.
            BatteryPropertyChanged?.Invoke(battery, new PropertyChangedEventArgs(null));
        }

        public void HandleTelemetryTextGenEvent(TelemetryTextGenData data)
        {
            TextGenData.SetLine(data);
            TextGenReceived = true;
            TextGenPropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TextGenData)));
        }

        public void MarkTelemetryActivity()
        {
            _telemetryEndOfLife = DateTime.Now + _TELEMETRY_LIFETIME;
        }

        public void ResetTemperatureStats()
        {
            _temperature.Reset();
            OnPropertyChanged(nameof(Temperature));
        }

        public void ResetRpmStats()
        {
            _speed.Reset();
            EscRPM.Reset();
            OnPropertyChanged(nameof(Speed));
        }

        public void ResetRxVoltageStats()
        {
            _rxVoltage.Reset();
            OnPropertyChanged(nameof(RxVoltage));
        }

        public void ResetFlightPackVoltageStats()
        {
            _flightPackVoltage.Reset();
            OnPropertyChanged(nameof(FlightPackVoltage));
        }

        public void ResetMotorCurrentStats()
        {
            EscMotorCurrent.Reset();
            OnPropertyChanged(nameof(EscMotorCurrent));
        }

        private void RaiseTrimmerClicked(ClickType clickType, Trimmer trimmer)
        {
            TrimmerClicked?.Invoke(this, new ClickEventArgs { ClickType = clickType, Trimmer = trimmer });
        }

        private void SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged(propertyName);
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
