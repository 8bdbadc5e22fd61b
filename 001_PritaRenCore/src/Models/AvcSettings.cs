/*
 * Holds one drive mode's stability control values and the buttons that tune them. Each setter
 * stores the new value and calls OnPropertyChanged only when the value differs, so change
 * notification fires only for real changes.
 */
namespace PritaRen.Core.Models
{
    /// <summary>
    /// Stability control (AVC) of one drive mode: whether it is on, its steering and throttle
    /// gains and steering priority in percent, and the button that tunes each of them.
    /// </summary>
    public class AvcSettings : PropertyChangedRepeater
    {
        /// <summary>
        /// A new instance starts enabled, with both gains and the steering priority at 50, half of
        /// 100 percent. No setter clamps, so a value outside 0 to 100 is stored as given.
        /// </summary>
        private bool _enabled = true;
        private int _steeringGain = 50;
        private int _throttleGain = 50;
        private int _steeringPriority = 50;
        /// <summary>
        /// The tuning buttons have no initializer, so they hold the type's default until a caller
        /// or deserialization sets them.
        /// </summary>
        private Trimmer _steeringGainOtfButton;
        private Trimmer _throttleGainOtfButton;
        private Trimmer _steeringPriorityOtfButton;

        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                // The static Equals compares the boxed values, so assigning the current value
                // returns before any notification.
                if (Equals(_enabled, value)) return;
                _enabled = value;
                OnPropertyChanged();
            }
        }

        public int SteeringGain
        {
            get { return _steeringGain; }
            set
            {
                if (Equals(_steeringGain, value)) return;
                _steeringGain = value;
                OnPropertyChanged();
            }
        }

        public int ThrottleGain
        {
            get { return _throttleGain; }
            set
            {
                if (Equals(_throttleGain, value)) return;
                _throttleGain = value;
                OnPropertyChanged();
            }
        }

        public int SteeringPriority
        {
            get { return _steeringPriority; }
            set
            {
                if (Equals(_steeringPriority, value)) return;
                _steeringPriority = value;
                OnPropertyChanged();
            }
        }

        public Trimmer SteeringGainOtfButton
        {
            get { return _steeringGainOtfButton; }
            set
            {
                if (Equals(_steeringGainOtfButton, value)) return;
                _steeringGainOtfButton = value;
                OnPropertyChanged();
            }
        }

        public Trimmer ThrottleGainOtfButton
        {
            get { return _throttleGainOtfButton; }
            set
            {
                if (Equals(_throttleGainOtfButton, value)) return;
                _throttleGainOtfButton = value;
                OnPropertyChanged();
            }
        }

        public Trimmer SteeringPriorityOtfButton
        {
            get { return _steeringPriorityOtfButton; }
            set
            {
                if (Equals(_steeringPriorityOtfButton, value)) return;
                _steeringPriorityOtfButton = value;
                OnPropertyChanged();
            }
        }
    }
}
