/*
 * Holds the readings the telemetry page binds to; nothing in this class sets them, so they are
 * pushed in from outside through the public setters. Each setter returns early on an equal value
 * and otherwise stores it and raises PropertyChanged for that one property, so a repeated sample
 * causes no refresh. Units, per-sensor and alert settings and the RPM-as-speed flag are read
 * through Settings.CurrentModel on each access. The reset commands only call MonitorStatus reset
 * methods; the displayed values here change when their setters are next called.
 */
using MvvmCross.Core.ViewModels;
using PritaRen.Core.Models;

namespace PritaRen.Core.ViewModels
{
    /// <summary>
    /// View model for the telemetry dashboard page, showing the latest, minimum and maximum speed,
    /// temperature, receiver and flight pack voltage and motor current, each paired with a validity flag.
    /// </summary>
    public class DashboardTelemetryViewModel
        : PritaRenViewModel
    {		
        /// <summary>
        /// Read live from Settings with no notification of its own, as are UnitsMode and the
        /// settings getters further down.
        /// </summary>
        public Model CurrentModel
        {
            get { return Settings.CurrentModel; }
        }

        /// <summary>
        /// Has no setter, so a change of units shows in the view only when it reads UnitsMode
        /// again.
        /// </summary>
        public Units UnitsMode
		{
            get { return Settings.UnitsMode; }
		}

        /// <summary>
        /// Starts false like the other flags, while every float starts at 0, so until the setters
        /// run the page holds zero readings marked invalid.
        /// </summary>
        private bool _displayedSpeedIsValid;
        public bool DisplayedSpeedIsValid
        {
            get
            {
                return _displayedSpeedIsValid;
            }
            set
            {
                // Equals boxes both bools and compares them; returning early avoids a
                // PropertyChanged when the same flag arrives again.
                if(Equals(_displayedSpeedIsValid, value))
                {
                    return;
                }
                _displayedSpeedIsValid = value;
                // Raised only after the field is stored, so a handler reading the property sees
                // the new value.
                RaisePropertyChanged(() => DisplayedSpeedIsValid);
            }
        }

        private float _displayedSpeed;
        public float DisplayedSpeed
		{
			get
			{
				return _displayedSpeed;
			}
			set
			{
				// Equals uses float.Equals on the boxed values, so a repeated NaN counts as equal
				// and raises nothing, and 0.0 followed by -0.0 also raises nothing.
				if (Equals(_displayedSpeed, value))
				{
					return;
				}
				_displayedSpeed = value;
                // The lambda form takes the property name from the expression, so a rename keeps
                // the notification matched to the property.
                RaisePropertyChanged(() => DisplayedSpeed);
			}
		}

        /// <summary>
        /// Min and max are stored as given; no setter compares them with the latest value or each
        /// other, so keeping min &lt;= value &lt;= max is up to the caller.
        /// </summary>
        private float _displayedMinSpeed;
        public float DisplayedMinSpeed
        {
            get
            {
                return _displayedMinSpeed;
            }
            set
            {
                if (Equals(_displayedMinSpeed, value))
                {
                    return;
                }
                _displayedMinSpeed = value;
                RaisePropertyChanged(() => DisplayedMinSpeed);
            }
        }

        /// <summary>
        /// Not clamped or derived here: for example, setting DisplayedMaxSpeed to 10 while
        /// DisplayedSpeed is 12 is kept as is.
        /// </summary>
        private float _displayedMaxSpeed;
        public float DisplayedMaxSpeed
        {
            get
            {
                return _displayedMaxSpeed;
            }
            set
            {
                if (Equals(_displayedMaxSpeed, value))
                {
                    return;
                }
                _displayedMaxSpeed = value;
                RaisePropertyChanged(() => DisplayedMaxSpeed);
            }
        }


        /// <summary>
        /// Temperature repeats the speed pattern of flag, latest, min and max, each with its own
        /// notification; ResetTemperatureCommand resets its stats.
        /// </summary>
        private bool _displayedTempIsValid;
        public bool DisplayedTempIsValid
        {
            get
            {
                return _displayedTempIsValid;
            }
            set
            {
                if (Equals(_displayedTempIsValid, value))
                {
                    return;
                }
                _displayedTempIsValid = value;
                RaisePropertyChanged(() => DisplayedTempIsValid);
            }
        }

        /// <summary>
        /// Stored in whatever unit the caller supplies; UnitsMode is exposed for the view, but no
        /// conversion happens in this class.
        /// </summary>
        private float _displayedTemp;
        public float DisplayedTemp
		{
			get
			{
				return _displayedTemp;
			}
			set
			{
				if (Equals(_displayedTemp, value))
				{
					return;
				}
				_displayedTemp = value;
                RaisePropertyChanged(() => DisplayedTemp);
			}
		}

        private float _displayedMinTemp;
        public float DisplayedMinTemp
        {
            get
            {
                return _displayedMinTemp;
            }
            set
            {
                if (Equals(_displayedMinTemp, value))
                {
                    return;
                }
                _displayedMinTemp = value;
                RaisePropertyChanged(() => DisplayedMinTemp);
            }
        }

        private float _displayedMaxTemp;
        public float DisplayedMaxTemp
        {
            get
            {
                return _displayedMaxTemp;
            }
            set
            {
                if (Equals(_displayedMaxTemp, value))
                {
                    return;
                }
                _displayedMaxTemp = value;
                RaisePropertyChanged(() => DisplayedMaxTemp);
            }
        }


        /// <summary>
        /// Flight pack voltage follows the same four-property pattern, with
        /// ResetFlightPackBatteryCommand for its stats.
        /// </summary>
        private bool _displayedFlightPackVoltageIsValid;
        public bool DisplayedFlightPackVoltageIsValid
        {
            get
            {
                return _displayedFlightPackVoltageIsValid;
            }
            set
            {
                if (Equals(_displayedFlightPackVoltageIsValid, value))
                {
                    return;
                }
                _displayedFlightPackVoltageIsValid = value;
                RaisePropertyChanged(() => DisplayedFlightPackVoltageIsValid);
            }
        }

        private float _displayedFlightPackVoltage;
        public float DisplayedFlightPackVoltage
		{
			get
			{
				return _displayedFlightPackVoltage;
			}
			set
			{
				if (Equals(_displayedFlightPackVoltage, value))
				{
					return;
				}
				_displayedFlightPackVoltage = value;
                RaisePropertyChanged(() => DisplayedFlightPackVoltage);
			}
		}

        /// <summary>
        /// Both bounds start at 0 like every float here, so a min of 0 looks the same whether it
        /// was set to 0 or never set.
        /// </summary>
        private float _displayedMinFlightPackVoltage;
        public float DisplayedMinFlightPackVoltage
        {
            get
            {
                return _displayedMinFlightPackVoltage;
            }
            set
            {
                if (Equals(_displayedMinFlightPackVoltage, value))
                {
                    return;
                }
                _displayedMinFlightPackVoltage = value;
                RaisePropertyChanged(() => DisplayedMinFlightPackVoltage);
            }
        }

        private float _displayedMaxFlightPackVoltage;
        public float DisplayedMaxFlightPackVoltage
        {
            get
            {
                return _displayedMaxFlightPackVoltage;
            }
            set
            {
                if (Equals(_displayedMaxFlightPackVoltage, value))
                {
                    return;
                }
                _displayedMaxFlightPackVoltage = value;
                RaisePropertyChanged(() => DisplayedMaxFlightPackVoltage);
            }
        }

        /// <summary>
        /// Receiver voltage, same pattern; its reset is ResetRxBatteryCommand, which calls
        /// ResetRxVoltageStats.
        /// </summary>
        private bool _displayedRxVoltageIsValid;
        public bool DisplayedRxVoltageIsValid
        {
            get
            {
                return _displayedRxVoltageIsValid;
            }
            set
            {
                if (Equals(_displayedRxVoltageIsValid, value))
                {
                    return;
                }
                _displayedRxVoltageIsValid = value;
                RaisePropertyChanged(() => DisplayedRxVoltageIsValid);
            }
        }

        private float _displayedRxVoltage;
        public float DisplayedRxVoltage
        {
            get
            {
                return _displayedRxVoltage;
            }
            set
            {
                if (Equals(_displayedRxVoltage, value))
                {
                    return;
                }
                _displayedRxVoltage = value;
                RaisePropertyChanged(() => DisplayedRxVoltage);
            }
        }

        private float _displayedMinRxVoltage;
        public float DisplayedMinRxVoltage
        {
            get
            {
                return _displayedMinRxVoltage;
            }
            set
            {
                if (Equals(_displayedMinRxVoltage, value))
                {
                    return;
                }
                _displayedMinRxVoltage = value;
                RaisePropertyChanged(() => DisplayedMinRxVoltage);
            }
        }

        private float _displayedMaxRxVoltage;
        public float DisplayedMaxRxVoltage
        {
            get
            {
                return _displayedMaxRxVoltage;
            }
            set
            {
                if (Equals(_displayedMaxRxVoltage, value))
                {
                    return;
                }
                _displayedMaxRxVoltage = value;
                RaisePropertyChanged(() => DisplayedMaxRxVoltage);
            }
        }

        /// <summary>
        /// Motor current, same pattern; ResetMotorCurrentCommand resets its stats.
        /// </summary>
        private bool _displayedMotorCurrentIsValid;
        public bool DisplayedMotorCurrentIsValid
        {
            get
            {
                return _displayedMotorCurrentIsValid;
            }
            set
            {
                if (Equals(_displayedMotorCurrentIsValid, value))
                {
                    return;
                }
                _displayedMotorCurrentIsValid = value;
                RaisePropertyChanged(() => DisplayedMotorCurrentIsValid);
            }
        }

        private float _displayedMotorCurrent;
        /// <summary>
        /// Like the other floats it has no range check; a negative current is stored and shown as
        /// given.
        /// </summary>
        public float DisplayedMotorCurrent
        {
            get
            {
                return _displayedMotorCurrent;
            }
            set
            {
                if (Equals(_displayedMotorCurrent, value))
                {
                    return;
                }
                _displayedMotorCurrent = value;
                RaisePropertyChanged(() => DisplayedMotorCurrent);
            }
        }

        private float _displayedMinMotorCurrent;
        public float DisplayedMinMotorCurrent
        {
            get
            {
                return _displayedMinMotorCurrent;
            }
            set
            {
                if (Equals(_displayedMinMotorCurrent, value))
                {
                    return;
                }
                _displayedMinMotorCurrent = value;
                RaisePropertyChanged(() => DisplayedMinMotorCurrent);
            }
        }
        
        private float _displayedMaxMotorCurrent;
        public float DisplayedMaxMotorCurrent
        {
            get
            {
                return _displayedMaxMotorCurrent;
            }
            set
            {
                if (Equals(_displayedMaxMotorCurrent, value))
                {
                    return;
                }
                _displayedMaxMotorCurrent = value;
                RaisePropertyChanged(() => DisplayedMaxMotorCurrent);
            }
        }
        
        
        /// <summary>
        /// Each settings getter reads through Settings.CurrentModel on every access and raises
        /// nothing, so after a model switch a view sees the new settings only when it reads them
        /// again.
        /// </summary>
        public TelemetrySettings RpmSettings
        {
            get { return Settings.CurrentModel.RpmTelemetrySettings; }
        }

        /// <summary>
        /// Receiver voltage has its own settings here, while motor current has none among these
        /// getters.
        /// </summary>
        public TelemetrySettings RxVoltageSettings
        {
            get { return Settings.CurrentModel.RxVoltageTelemetrySettings; }
        }

        public TelemetrySettings FlightPackVoltageSettings
        {
            get { return Settings.CurrentModel.FlightPackVoltageTelemetrySettings; }
        }

        public TelemetrySettings TemperatureSettings
        {
            get { return Settings.CurrentModel.TemperatureTelemetrySettings; }
        }

        public AlertSettings AlertSettings
        {
            get { return Settings.CurrentModel.AlertSettings; }
        }

        /// <summary>
        /// Read live like the settings above; no notification is raised when the model's flag
        /// changes.
        /// </summary>
        public bool ShowRpmAsSpeed
        {
            get
            {
                return Settings.CurrentModel.ShowRpmAsSpeed;
            }
        }

        /// <summary>
        /// Each reset command is a new MvxCommand per read and only calls MonitorStatus; the
        /// displayed min and max here keep their old values until their setters are called again.
        /// </summary>
        public IMvxCommand ResetTemperatureCommand
		{
			get
			{
				return new MvxCommand(() =>
				{
                    MonitorStatus.ResetTemperatureStats();
				});
			}
		}
        /// <summary>
        /// Calls ResetRpmStats; this class has no separate speed reset and no rpm value property of
        /// its own.
        /// </summary>
        public IMvxCommand ResetRpmCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    MonitorStatus.ResetRpmStats();
                });
            }
        }
        public IMvxCommand ResetRxBatteryCommand
		{
			get
			{
				return new MvxCommand(() =>
				{
                    MonitorStatus.ResetRxVoltageStats();
				});
			}
		}
        public IMvxCommand ResetFlightPackBatteryCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // Calls ResetFlightPackVoltageStats, so the command name and the MonitorStatus
                    // method name differ for the same sensor.
                    MonitorStatus.ResetFlightPackVoltageStats();
                });
            }
        }
        
        public IMvxCommand ResetMotorCurrentCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    MonitorStatus.ResetMotorCurrentStats();
                });
            }
        }
    }
}
