/*
 * Holds a complete model profile that is saved and loaded with Newtonsoft.Json and that raises
 * change notifications for its properties. Value setters notify only on a changed value, and
 * setters for collections and settings objects compare references. After JSON loading,
 * ValidateOnDeserialized repairs the data. It pads the servo channels to six, guarantees at least
 * one drive mode, picks the current mode and aligns each drive mode's aux settings with
 * AuxFeaturesSetup. A new model goes through Init, which sets a localized name and then runs the
 * same repair. SupportsTelemetry, AuxChannels, CurrentDriveMode and HasWarnings are marked
 * JsonIgnore and are not saved.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using MvvmCross.Platform;
using Newtonsoft.Json;
using PritaRen.Core.Services;

namespace PritaRen.Core.Models
{
    /// <summary>
    /// One model (vehicle) profile: identity, receiver, power system and features, servo
    /// channels, drive modes, aux features, mixes and the telemetry, alert, timer and logging
    /// settings. Collections start empty, so JSON populates them without duplicates; Init gives a
    /// new model its defaults.
    /// </summary>
    public class Model : PropertyChangedRepeater
    {
        /// <summary>
        /// These are the servo numbers of steering and throttle. They match Channel.ServoNumber and
        /// the positions in Channels, so aux channel n is servo n + 1.
        /// </summary>
        public const int STEERING_CHANNEL = 0;
        public const int THROTTLE_CHANNEL = 1;
        /// <summary>
        /// Servo outputs of the transmitter: steering, throttle and four aux channels.
        /// </summary>
        public const int CHANNEL_COUNT = 6;

        private byte _id;
        private string _name;
        private int _sortOrder;
        private byte _modelMatch;
        /// <summary>
        /// The colour starts at the theme default. A JSON null would overwrite it through the
        /// setter, which is why ValidateOnDeserialized checks it again.
        /// </summary>
        private string _modelColorHex = ThemeColorHelper.GetDefaultModelColorHex();
        private string _modelImagePath;
        private BindType _bindingType;
        private Receiver _receiver;
        private bool _receiverSupportsTelemetry;
        private bool _receiverSupportsDSM2Only;
        /// <summary>
        /// A new model assumes the receiver has as many channels as the transmitter has outputs,
        /// which is six.
        /// </summary>
        private int _receiverNumChannels = CHANNEL_COUNT;
        private bool _hasExternalTelemetryModule;
        private PowerSystem _power;
        private bool _reverseCapable;
        /// <summary>
        /// Each feature flag below has its own aux channel number. The numbers start at 0 and are
        /// stored without any check against the flag or the channel count.
        /// </summary>
        private bool _avcActive;
        private bool _rossActive;
        private int _rossAuxChannel;
        private bool _independentBrake;
        private int _independentBrakeAuxChannel;
        private bool _dualElecMotors;
        private int _dualFrontMotorAuxChannel;
        private bool _elecAws;
        private int _elecAwsRearServoAuxChannel;
        private bool _gasDualServoSteering;
        private int _gasDualSteeringServoAuxChannel;
        private PoleCount _poleCount;
        private RollOutType _rollOutType;
        private float _rollOut;
        private bool _showRpmAsSpeed;
        private Trimmer _driveModeOtfButton;
        /// <summary>
        /// The current mode stays null until ValidateOnDeserialized picks one, so it is null on a
        /// freshly constructed or freshly loaded model.
        /// </summary>
        private DriveMode _currentDriveMode;
        /// <summary>
        /// The collections are created here, so Count and Add work without null checks before any
        /// load or Init runs.
        /// </summary>
        private ObservableCollection<DriveMode> _driveModes = new ObservableCollection<DriveMode>();
        private ObservableCollection<Channel> _channels = new ObservableCollection<Channel>();
        private ObservableCollection<AuxFeatureSetup> _auxFeaturesSetup = new ObservableCollection<AuxFeatureSetup>();
        private ObservableCollection<Mix> _mixes = new ObservableCollection<Mix>();
        private ObservableCollection<EWarning> _warnings = new ObservableCollection<EWarning>();
        /// <summary>
        /// The alert, telemetry, timer and logging settings objects also exist from construction,
        /// so a model never starts with any of them null.
        /// </summary>
        private AlertSettings _alertSettings = new AlertSettings();
        private TelemetrySettings _rpmTelemetrySettings = new TelemetrySettings();
        private TelemetrySettings _rxVoltageTelemetrySettings = new TelemetrySettings();
        private TelemetrySettings _flightPackVoltageTelemetrySettings = new TelemetrySettings();
        private TelemetrySettings _temperatureTelemetrySettings = new TelemetrySettings();
        private TimerSettings _timer1Settings = new TimerSettings();
        private TimerSettings _timer2Settings = new TimerSettings();
        private TimerSettings _timer3Settings = new TimerSettings();
        private TelemFileSetup _telemFileSettings = new TelemFileSetup();
        /// <summary>
        /// Drive time starts at TimeSpan.Zero and is saved with the model.
        /// </summary>
        private System.TimeSpan _driveTime;

        /// <summary>
        /// Runs after deserialization and from Init: fills in a missing colour, every servo
        /// channel, one drive mode if there is none, the current drive mode, and one aux setting
        /// per aux feature in each drive mode.
        /// </summary>
        [OnDeserialized]
        private void ValidateOnDeserialized(StreamingContext context = default(StreamingContext))
        {
            // The colour check runs first. The remaining steps touch only channels and drive
            // modes.
            if (ModelColorHex == null) ModelColorHex = ThemeColorHelper.GetDefaultModelColorHex();
            // Padding starts at the current count and never renumbers or removes anything. For
            // example, a model loaded with 4 channels gains servos 4 and 5, while one with 6 or
            // more gains none.
            for (var servo = Channels.Count; servo < CHANNEL_COUNT; servo++)
            {
                Channels.Add(new Channel { ServoNumber = servo });
            }
            // With the list empty, CreateDriveMode finds id 0 free, so the default mode always has
            // id 0.
            if (DriveModes.Count == 0) DriveModes.Add(CreateDriveMode());
            // CurrentDriveMode is not saved, so after a load it is null and Contains(null) is
            // false. The first mode then becomes current. A current mode that is no longer in the
            // list is replaced the same way. First() cannot fail here, because the previous step
            // guarantees at least one mode.
            if (!DriveModes.Contains(CurrentDriveMode)) CurrentDriveMode = DriveModes.First();
            // This runs after the default drive mode is created, so that new mode also receives
            // one aux setting per aux feature.
            ValidateAuxFeatureAcrossDriveModes();
        }

        /// <summary>
        /// Use this for a new model. The name is resolved through the MvvmCross container, so the
        /// string service must be registered first.
        /// </summary>
        public Model Init()
        {
            // The name is set before validation runs. The method returns this so that creation can
            // be chained as new Model().Init().
            Name = Mvx.Resolve<ILocalizedStringService>().DefaultModelName;
            // The parameter has a default value, so Init can run the same repair as a load. A new
            // model therefore gets six channels and one current drive mode with id 0.
            ValidateOnDeserialized();
            return this;
        }

        /// <summary>
        /// A new drive mode with its defaults and the lowest id no drive mode of this model has.
        /// It is not added to DriveModes.
        /// </summary>
        public DriveMode CreateDriveMode()
        {
            // Ids are searched upward from 0 with a linear scan. With existing ids 0, 1 and 3, the
            // loop stops at 2.
            byte id = 0;
            while (DriveModes.Any(m => m.Id == id)) id++;
            // The id is assigned after Init, so the value found above is the one the returned mode
            // keeps.
            var mode = new DriveMode().Init();
            mode.Id = id;
            return mode;
        }

        /// <summary>
        /// Gives every drive mode one aux setting per aux feature, in the same order and on the
        /// same aux channel. A missing one copies the input settings, which all drive modes share,
        /// from the first drive mode that has it; surplus ones are removed.
        /// </summary>
        public void ValidateAuxFeatureAcrossDriveModes()
        {
            // Walks the aux features by index. Index i of AuxFeaturesSetup pairs with index i of
            // every drive mode's AuxFeatures.
            for (var i = 0; i < AuxFeaturesSetup.Count; i++)
            {
                // The template is index i from the first drive mode, in list order, that has one.
                // If no mode has it, the template is null, and the new setting falls back to
                // Trimmer.None, TwoPosition and Toggle.
                var template = DriveModes.Where(m => m.AuxFeatures.Count > i).Select(m => m.AuxFeatures[i]).FirstOrDefault();
                foreach (var mode in DriveModes)
                {
                    // Earlier passes guarantee each mode already has at least i settings, so Add
                    // always lands exactly at index i. For example, with two setups, mode A
                    // holding two settings and mode B holding none, B copies A[0] on the first
                    // pass and A[1] on the second.
                    if (mode.AuxFeatures.Count <= i)
                    {
                        mode.AuxFeatures.Add(new AuxSettings
                        {
                            InputOtfButton = template?.InputOtfButton ?? Trimmer.None,
                            TrimmerType = template?.TrimmerType ?? TrimmerBehavior.TwoPosition,
                            TrimmerMomentaryOption = template?.TrimmerMomentaryOption ?? TrimmerMomentaryOption.Toggle
                        });
                    }
                    // The aux channel is copied into every mode, including modes that already had
                    // a setting. This overwrites any stored value, so AuxFeaturesSetup is the only
                    // source of the channel number.
                    mode.AuxFeatures[i].AuxChannelNumber = AuxFeaturesSetup[i].AuxChannelNumber;
                }
            }
            // Surplus settings are removed from the end after padding is done. For example, with
            // three setups, a mode holding five settings loses indices 4 and then 3.
            foreach (var mode in DriveModes)
            {
                while (mode.AuxFeatures.Count > AuxFeaturesSetup.Count)
                {
                    mode.AuxFeatures.RemoveAt(mode.AuxFeatures.Count - 1);
                }
            }
        }

        public byte Id
        {
            get { return _id; }
            set
            {
                if (Equals(_id, value)) return;
                _id = value;
                OnPropertyChanged();
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                // The comparison is ordinal, so a change in case alone still raises a
                // notification.
                if (string.Equals(_name, value, System.StringComparison.Ordinal)) return;
                _name = value;
                OnPropertyChanged();
            }
        }

        public int SortOrder
        {
            get { return _sortOrder; }
            set
            {
                if (Equals(_sortOrder, value)) return;
                _sortOrder = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The id the receiver is bound to, so it answers only this model.
        /// </summary>
        public byte ModelMatch
        {
            get { return _modelMatch; }
            set
            {
                if (Equals(_modelMatch, value)) return;
                _modelMatch = value;
                OnPropertyChanged();
            }
        }

        public string ModelColorHex
        {
            get { return _modelColorHex; }
            set
            {
                if (string.Equals(_modelColorHex, value, System.StringComparison.Ordinal)) return;
                _modelColorHex = value;
                OnPropertyChanged();
            }
        }

        public string ModelImagePath
        {
            get { return _modelImagePath; }
            set
            {
                if (string.Equals(_modelImagePath, value, System.StringComparison.Ordinal)) return;
                _modelImagePath = value;
                OnPropertyChanged();
            }
        }

        public BindType BindingType
        {
            get { return _bindingType; }
            set
            {
                if (Equals(_bindingType, value)) return;
                _bindingType = value;
                OnPropertyChanged();
            }
        }

        public Receiver Receiver
        {
            get { return _receiver; }
            set
            {
                if (Equals(_receiver, value)) return;
                _receiver = value;
                OnPropertyChanged();
            }
        }

        public bool ReceiverSupportsTelemetry
        {
            get { return _receiverSupportsTelemetry; }
            set
            {
                if (Equals(_receiverSupportsTelemetry, value)) return;
                _receiverSupportsTelemetry = value;
                OnPropertyChanged();
                // SupportsTelemetry is derived from this flag and has no setter of its own, so its
                // notification is raised here as well.
                OnPropertyChanged(nameof(SupportsTelemetry));
            }
        }

        public bool ReceiverSupportsDSM2Only
        {
            get { return _receiverSupportsDSM2Only; }
            set
            {
                if (Equals(_receiverSupportsDSM2Only, value)) return;
                _receiverSupportsDSM2Only = value;
                OnPropertyChanged();
            }
        }

        public int ReceiverNumChannels
        {
            get { return _receiverNumChannels; }
            set
            {
                if (Equals(_receiverNumChannels, value)) return;
                _receiverNumChannels = value;
                OnPropertyChanged();
            }
        }

        public bool HasExternalTelemetryModule
        {
            get { return _hasExternalTelemetryModule; }
            set
            {
                if (Equals(_hasExternalTelemetryModule, value)) return;
                _hasExternalTelemetryModule = value;
                OnPropertyChanged();
                // This also changes the derived SupportsTelemetry, so that property is announced
                // too.
                OnPropertyChanged(nameof(SupportsTelemetry));
            }
        }

        /// <summary>
        /// Telemetry comes from a telemetry receiver or from an external module.
        /// </summary>
        [JsonIgnore]
        public bool SupportsTelemetry
        {
            // Computed on every read from the two flags. It is never stored.
            get { return ReceiverSupportsTelemetry || HasExternalTelemetryModule; }
        }

        public PowerSystem Power
        {
            get { return _power; }
            set
            {
                if (Equals(_power, value)) return;
                _power = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The throttle's back side is reverse rather than brake.
        /// </summary>
        public bool ReverseCapable
        {
            get { return _reverseCapable; }
            set
            {
                if (Equals(_reverseCapable, value)) return;
                _reverseCapable = value;
                OnPropertyChanged();
            }
        }

        public bool AvcActive
        {
            get { return _avcActive; }
            set
            {
                if (Equals(_avcActive, value)) return;
                _avcActive = value;
                OnPropertyChanged();
            }
        }

        public bool RossActive
        {
            get { return _rossActive; }
            set
            {
                if (Equals(_rossActive, value)) return;
                _rossActive = value;
                OnPropertyChanged();
            }
        }

        public int RossAuxChannel
        {
            get { return _rossAuxChannel; }
            set
            {
                if (Equals(_rossAuxChannel, value)) return;
                _rossAuxChannel = value;
                OnPropertyChanged();
            }
        }

        public bool IndependentBrake
        {
            get { return _independentBrake; }
            set
            {
                if (Equals(_independentBrake, value)) return;
                _independentBrake = value;
                OnPropertyChanged();
            }
        }

        public int IndependentBrakeAuxChannel
        {
            get { return _independentBrakeAuxChannel; }
            set
            {
                if (Equals(_independentBrakeAuxChannel, value)) return;
                _independentBrakeAuxChannel = value;
                OnPropertyChanged();
            }
        }

        public bool DualElecMotors
        {
            get { return _dualElecMotors; }
            set
            {
                if (Equals(_dualElecMotors, value)) return;
                _dualElecMotors = value;
                OnPropertyChanged();
            }
        }

        public int DualFrontMotorAuxChannel
        {
            get { return _dualFrontMotorAuxChannel; }
            set
            {
                if (Equals(_dualFrontMotorAuxChannel, value)) return;
                _dualFrontMotorAuxChannel = value;
                OnPropertyChanged();
            }
        }

        public bool ElecAws
        {
            get { return _elecAws; }
            set
            {
                if (Equals(_elecAws, value)) return;
                _elecAws = value;
                OnPropertyChanged();
            }
        }

        public int ElecAwsRearServoAuxChannel
        {
            get { return _elecAwsRearServoAuxChannel; }
            set
            {
                if (Equals(_elecAwsRearServoAuxChannel, value)) return;
                _elecAwsRearServoAuxChannel = value;
                OnPropertyChanged();
            }
        }

        public bool GasDualServoSteering
        {
            get { return _gasDualServoSteering; }
            set
            {
                if (Equals(_gasDualServoSteering, value)) return;
                _gasDualServoSteering = value;
                OnPropertyChanged();
            }
        }

        public int GasDualSteeringServoAuxChannel
        {
            get { return _gasDualSteeringServoAuxChannel; }
            set
            {
                if (Equals(_gasDualSteeringServoAuxChannel, value)) return;
                _gasDualSteeringServoAuxChannel = value;
                OnPropertyChanged();
            }
        }

        public PoleCount PoleCount
        {
            get { return _poleCount; }
            set
            {
                if (Equals(_poleCount, value)) return;
                _poleCount = value;
                OnPropertyChanged();
            }
        }

        public RollOutType RollOutType
        {
            get { return _rollOutType; }
            set
            {
                if (Equals(_rollOutType, value)) return;
                _rollOutType = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Distance travelled per motor revolution, in millimetres.
        /// </summary>
        public float RollOut
        {
            get { return _rollOut; }
            set
            {
                if (Equals(_rollOut, value)) return;
                _rollOut = value;
                OnPropertyChanged();
            }
        }

        public bool ShowRpmAsSpeed
        {
            get { return _showRpmAsSpeed; }
            set
            {
                if (Equals(_showRpmAsSpeed, value)) return;
                _showRpmAsSpeed = value;
                OnPropertyChanged();
            }
        }

        public Trimmer DriveModeOtfButton
        {
            get { return _driveModeOtfButton; }
            set
            {
                if (Equals(_driveModeOtfButton, value)) return;
                _driveModeOtfButton = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The drive mode in use. It is not saved: loading makes the first drive mode current.
        /// </summary>
        [JsonIgnore]
        public DriveMode CurrentDriveMode
        {
            get { return _currentDriveMode; }
            set
            {
                // This is a reference comparison, so only a different DriveMode instance counts as
                // a change.
                if (_currentDriveMode == value) return;
                _currentDriveMode = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<DriveMode> DriveModes
        {
            get { return _driveModes; }
            set
            {
                if (_driveModes == value) return;
                _driveModes = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Every servo output, in servo number order.
        /// </summary>
        public ObservableCollection<Channel> Channels
        {
            get { return _channels; }
            set
            {
                if (_channels == value) return;
                _channels = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The channel of each aux feature, in the order of AuxFeaturesSetup; aux channel 1 is
        /// the servo after throttle.
        /// </summary>
        [JsonIgnore]
        public ObservableCollection<Channel> AuxChannels
        {
            // A new collection is built on each read, so adding to or removing from the result
            // leaves the model unchanged. Each feature's channel is Channels[AuxChannelNumber +
            // 1]; aux channel 1 gives Channels[2] and aux channel 4 gives Channels[5]. With six
            // channels, aux number 0 would return the throttle channel, and any number above 4
            // throws ArgumentOutOfRangeException.
            get { return new ObservableCollection<Channel>(AuxFeaturesSetup.Select(f => Channels[f.AuxChannelNumber + 1])); }
        }

        public ObservableCollection<AuxFeatureSetup> AuxFeaturesSetup
        {
            get { return _auxFeaturesSetup; }
            set
            {
                if (_auxFeaturesSetup == value) return;
                _auxFeaturesSetup = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// A mix's index in this list is its slot in the CP.
        /// </summary>
        public ObservableCollection<Mix> Mixes
        {
            get { return _mixes; }
            set
            {
                if (_mixes == value) return;
                _mixes = value;
                OnPropertyChanged();
            }
        }

        public AlertSettings AlertSettings
        {
            get { return _alertSettings; }
            set
            {
                // The settings setters compare references, so replacing one object with an equal
                // copy still raises a notification.
                if (_alertSettings == value) return;
                _alertSettings = value;
                OnPropertyChanged();
            }
        }

        public TelemetrySettings RpmTelemetrySettings
        {
            get { return _rpmTelemetrySettings; }
            set
            {
                if (_rpmTelemetrySettings == value) return;
                _rpmTelemetrySettings = value;
                OnPropertyChanged();
            }
        }

        public TelemetrySettings RxVoltageTelemetrySettings
        {
            get { return _rxVoltageTelemetrySettings; }
            set
            {
                if (_rxVoltageTelemetrySettings == value) return;
                _rxVoltageTelemetrySettings = value;
                OnPropertyChanged();
            }
        }

        public TelemetrySettings FlightPackVoltageTelemetrySettings
        {
            get { return _flightPackVoltageTelemetrySettings; }
            set
            {
                if (_flightPackVoltageTelemetrySettings == value) return;
                _flightPackVoltageTelemetrySettings = value;
                OnPropertyChanged();
            }
        }

        public TelemetrySettings TemperatureTelemetrySettings
        {
            get { return _temperatureTelemetrySettings; }
            set
            {
                if (_temperatureTelemetrySettings == value) return;
                _temperatureTelemetrySettings = value;
                OnPropertyChanged();
            }
        }

        public TimerSettings Timer1Settings
        {
            get { return _timer1Settings; }
            set
            {
                if (_timer1Settings == value) return;
                _timer1Settings = value;
                OnPropertyChanged();
            }
        }

        public TimerSettings Timer2Settings
        {
            get { return _timer2Settings; }
            set
            {
                if (_timer2Settings == value) return;
                _timer2Settings = value;
                OnPropertyChanged();
            }
        }

        public TimerSettings Timer3Settings
        {
            get { return _timer3Settings; }
            set
            {
                if (_timer3Settings == value) return;
                _timer3Settings = value;
                OnPropertyChanged();
            }
        }

        public TelemFileSetup TelemFileSettings
        {
            get { return _telemFileSettings; }
            set
            {
                if (_telemFileSettings == value) return;
                _telemFileSettings = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Time the transmitter has been on with this model active.
        /// </summary>
        public System.TimeSpan DriveTime
        {
            get { return _driveTime; }
            set
            {
                // TimeSpan values compare by duration, so setting the same length of time raises
                // no notification.
                if (Equals(_driveTime, value)) return;
                _driveTime = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The warnings list has no JsonIgnore, so it is saved and loaded with the model.
        /// </summary>
        public ObservableCollection<EWarning> Warnings
        {
            get { return _warnings; }
            set
            {
                if (_warnings == value) return;
                _warnings = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Computed on each read from Warnings.Count and never saved.
        /// </summary>
        [JsonIgnore]
        public bool HasWarnings
        {
            get { return Warnings.Count > 0; }
        }

        public void RemoveWarning(EWarning warning)
        {
            // Collection.Remove deletes only the first matching entry and does nothing when the
            // warning is absent.
            Warnings.Remove(warning);
        }
    }
}
