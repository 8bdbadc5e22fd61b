/*
 * Extends ChannelGroup with settings used only for steering: the main and override rates with
 * their buttons, the AWS mode and rear rate, and whether rear trim matches. A new instance starts
 * with both rates at 100, AWS mode set to MODE_CRAB and rear-trim matching on. Its trim and rate
 * buttons are preset.
 */
namespace PritaRen.Core.Models
{
    public class SteeringSettings : ChannelGroup
    {
        private int _rate = 100;
        private Trimmer _rateOtfButton = Trimmer.FTrimmerNorm;
        private int _overrideRate = 100;
        /// <summary>
        /// Left at the Trimmer default value, unlike RateOtfButton, which is preset to
        /// FTrimmerNorm.
        /// </summary>
        private Trimmer _overrideOtfButton;
        private EAWSMode _awsMode = EAWSMode.MODE_CRAB;
        private int _awsRearRate = 100;
        private bool _matchRearWheelTrim = true;

        /// <summary>
        /// Runs after the ChannelGroup field initializers and replaces the inherited trim button
        /// with BTrimmerNorm through the property setter. The equality check and notification
        /// therefore apply here as they do for any other assignment.
        /// </summary>
        public SteeringSettings()
            : base()
        {
            TrimOtfButton = Core.Models.Trimmer.BTrimmerNorm;
        }

        public int Rate
        {
            get { return _rate; }
            set
            {
                if (Equals(_rate, value)) return;
                _rate = value;
                OnPropertyChanged();
            }
        }
        
        public Trimmer RateOtfButton
        {
            get { return _rateOtfButton; }
            set
            {
                if (Equals(_rateOtfButton, value)) return;
                _rateOtfButton = value;
                OnPropertyChanged();
            }
        }
        public int OverrideRate
        {
            get { return _overrideRate; }
            set
            {
                if (Equals(_overrideRate, value)) return;
                _overrideRate = value;
                OnPropertyChanged();
            }
        }

        public Trimmer OverrideOtfButton
        {
            get { return _overrideOtfButton; }
            set
            {
                if (Equals(_overrideOtfButton, value)) return;
                _overrideOtfButton = value;
                OnPropertyChanged();
            }
        }

        public EAWSMode AwsMode
        {
            get { return _awsMode; }
            set
            {
                if (Equals(_awsMode, value)) return;
                _awsMode = value;
                OnPropertyChanged();
            }
        }

        public int AwsRearRate
        {
            get { return _awsRearRate; }
            set
            {
                if (Equals(_awsRearRate, value)) return;
                _awsRearRate = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Defaults to true for new instances. Nothing in this class reads it.
        /// </summary>
        public bool MatchRearWheelTrim
        {
            get { return _matchRearWheelTrim; }
            set
            {
                if (Equals(_matchRearWheelTrim, value)) return;
                _matchRearWheelTrim = value;
                OnPropertyChanged();

            }
        }
    }
}
