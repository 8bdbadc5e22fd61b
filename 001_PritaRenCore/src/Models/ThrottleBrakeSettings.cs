/*
 * Extends ChannelGroup with throttle and brake settings: separate throttle and brake rates, TC,
 * ABS, idle-up and the AWD power split, most of them with a button that can be assigned. Each
 * value is a notifying property whose default comes from its field initializer. The constructor
 * presets the inherited trim button to ATrimmerNorm. No setter checks ranges, so any int is stored
 * as given.
 */
namespace PritaRen.Core.Models
{
    public class ThrottleBrakeSettings : ChannelGroup
    {
        /// <summary>
        /// Both rates start at 100. Only the brake rate gets a preset button (GTrimmerNorm); the
        /// throttle rate button stays at the Trimmer default value.
        /// </summary>
        private int _throttleRate = 100;
        private int _brakeRate = 100;
        private Trimmer _throttleRateOtfButton;
        private Trimmer _brakeRateOtfButton = Trimmer.GTrimmerNorm;
        private bool _tcEnabled;
        /// <summary>
        /// TC defaults to disabled, with a cutoff of 50 and a ramp rate of 10. These numbers are
        /// kept while TCEnabled is false, so enabling it again restores them.
        /// </summary>
        private int _tcCutoffPoint = 50;
        private int _tcRampRate = 10;
        private Trimmer _tcOtfButton;
        /// <summary>
        /// ABS defaults to disabled, with an engagement point of 50, a pulse width of 50, 10 pulses
        /// per second and no delay.
        /// </summary>
        private bool _absEnabled;
        private int _absEngagementPoint = 50;
        private int _absPulseWidth = 50;
        private int _absPulsePerSecond = 10;
        /// <summary>
        /// Counted in tenths of a second, so a stored 15 stands for 1.5 s. It starts at 0.
        /// </summary>
        private int _absDelayTenthsOfSecond;
        private Trimmer _idleUpOtfButton;
        /// <summary>
        /// Idle-up starts at position 0 with the Trimmer default button.
        /// </summary>
        private int _idleUpPosition;
        /// <summary>
        /// Starts at 50. Only this front value is stored here.
        /// </summary>
        private int _awdFrontPowerDistribution = 50;
        private Trimmer _awdOtfButton;

        /// <summary>
        /// Runs after ChannelGroup's initializers. TrimOtfButton is assigned through its setter, so
        /// the usual equality check and notification apply during construction.
        /// </summary>
        public ThrottleBrakeSettings() : base()
        {
            TrimOtfButton = Core.Models.Trimmer.ATrimmerNorm;
        }

        public int ThrottleRate
        {
            get { return _throttleRate; }
            set
            {
                if (Equals(_throttleRate, value)) return;
                _throttleRate = value;
                OnPropertyChanged();
            }
        }
        public Trimmer ThrottleRateOtfButton
        {
            get { return _throttleRateOtfButton; }
            set
            {
                if (Equals(_throttleRateOtfButton, value)) return;
                _throttleRateOtfButton = value;
                OnPropertyChanged();
            }
        }

        public int BrakeRate
        {
            get { return _brakeRate; }
            set
            {
                if (Equals(_brakeRate, value)) return;
                _brakeRate = value;
                OnPropertyChanged();
            }
        }
        public Trimmer BrakeRateOtfButton
        {
            get { return _brakeRateOtfButton; }
            set
            {
                if (Equals(_brakeRateOtfButton, value)) return;
                _brakeRateOtfButton = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Changing TCEnabled leaves TCCutoffPoint, TCRampRate and TCOtfButton unchanged, because
        /// no setter here reads another property.
        /// </summary>
        public bool TCEnabled
        {
            get { return _tcEnabled; }
            set
            {
                if (Equals(_tcEnabled, value)) return;
                _tcEnabled = value;
                OnPropertyChanged();
            }
        }

        public int TCCutoffPoint
        {
            get { return _tcCutoffPoint; }
            set
            {
                if (Equals(_tcCutoffPoint, value)) return;
                _tcCutoffPoint = value;
                OnPropertyChanged();
            }
        }
        public int TCRampRate
        {
            get { return _tcRampRate; }
            set
            {
                if (Equals(_tcRampRate, value)) return;
                _tcRampRate = value;
                OnPropertyChanged();
            }
        }

        public Trimmer TCOtfButton
        {
            get { return _tcOtfButton; }
            set
            {
                if (Equals(_tcOtfButton, value)) return;
                _tcOtfButton = value;
                OnPropertyChanged();
            }
        }

        public bool AbsEnabled
        {
            get { return _absEnabled; }
            set
            {
                if (Equals(_absEnabled, value)) return;
                _absEnabled = value;
                OnPropertyChanged();
            }
        }
        public int AbsEngagementPoint
        {
            get { return _absEngagementPoint; }
            set
            {
                if (Equals(_absEngagementPoint, value)) return;
                _absEngagementPoint = value;
                OnPropertyChanged();
            }
        }
        public int AbsPulseWidth
        {
            get { return _absPulseWidth; }
            set
            {
                if (Equals(_absPulseWidth, value)) return;
                _absPulseWidth = value;
                OnPropertyChanged();
            }
        }
        public int AbsPulsePerSecond
        {
            get { return _absPulsePerSecond; }
            set
            {
                if (Equals(_absPulsePerSecond, value)) return;
                _absPulsePerSecond = value;
                OnPropertyChanged();
            }
        }
        public int AbsDelayTenthsOfSecond
        {
            get { return _absDelayTenthsOfSecond; }
            set
            {
                if (Equals(_absDelayTenthsOfSecond, value)) return;
                _absDelayTenthsOfSecond = value;
                OnPropertyChanged();
            }
        }

        public Trimmer IdleUpOtfButton
        {
            get { return _idleUpOtfButton; }
            set
            {
                if (Equals(_idleUpOtfButton, value)) return;
                _idleUpOtfButton = value;
                OnPropertyChanged();
            }
        }

        public int IdleUpPosition
        {
            get { return _idleUpPosition; }
            set
            {
                if (Equals(_idleUpPosition, value)) return;
                _idleUpPosition = value;
                OnPropertyChanged();
            }
        }
        public int AwdFrontPowerDistribution
        {
            get { return _awdFrontPowerDistribution; }
            set
            {
                if (Equals(_awdFrontPowerDistribution, value)) return;
                _awdFrontPowerDistribution = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Like the TC and idle-up buttons, the AWD button starts at the Trimmer default value.
        /// </summary>
        public Trimmer AwdOtfButton
        {
            get { return _awdOtfButton; }
            set
            {
                if (Equals(_awdOtfButton, value)) return;
                _awdOtfButton = value;
                OnPropertyChanged();
            }
        }
    }
}
