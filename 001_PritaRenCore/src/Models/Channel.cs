/*
 * Stores the settings of one servo output. Model pads its Channels list with these, numbered from
 * the current count up to 5, so ServoNumber also matches the channel's position in that list.
 */
namespace PritaRen.Core.Models
{
    /// <summary>
    /// One servo output of a model: its number (0 is steering, 1 throttle, then the aux channels),
    /// direction, travel on each side in percent and subtrim.
    /// </summary>
    public class Channel : PropertyChangedRepeater
    {
        private int _servoNumber;
        private bool _reverseChannel;
        /// <summary>
        /// A new channel is not reversed and has full travel, 100 percent on both the high and low
        /// side. None of the setters clamp these values.
        /// </summary>
        private int _highPercent = 100;
        private int _lowPercent = 100;
        /// <summary>
        /// Subtrim starts at zero, meaning no offset from centre.
        /// </summary>
        private int _subtrimValue;

        public int ServoNumber
        {
            get { return _servoNumber; }
            set
            {
                // An equal value returns early, so no change notification is raised for it.
                if (Equals(_servoNumber, value)) return;
                _servoNumber = value;
                OnPropertyChanged();
            }
        }

        public bool ReverseChannel
        {
            get { return _reverseChannel; }
            set
            {
                if (Equals(_reverseChannel, value)) return;
                _reverseChannel = value;
                OnPropertyChanged();
            }
        }

        public int HighPercent
        {
            get { return _highPercent; }
            set
            {
                if (Equals(_highPercent, value)) return;
                _highPercent = value;
                OnPropertyChanged();
            }
        }

        public int LowPercent
        {
            get { return _lowPercent; }
            set
            {
                if (Equals(_lowPercent, value)) return;
                _lowPercent = value;
                OnPropertyChanged();
            }
        }

        public int SubtrimValue
        {
            get { return _subtrimValue; }
            set
            {
                if (Equals(_subtrimValue, value)) return;
                _subtrimValue = value;
                OnPropertyChanged();
            }
        }
    }
}
