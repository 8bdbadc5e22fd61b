namespace PritaRen.Core.Models
{
    /// <summary>
    /// Settings of one aux feature in one drive mode. The input button, its behaviour and its
    /// momentary option are kept the same in every drive mode of a model.
    /// </summary>
    public class AuxSettings : ChannelGroupBase
    {
        private int _auxChannelNumber;
        private Trimmer _inputOtfButton;
        private TrimmerBehavior _trimmerType;
        private TrimmerMomentaryOption _trimmerMomentaryOption;

        public int AuxChannelNumber
        {
            get { return _auxChannelNumber; }
            set
            {
                if (Equals(_auxChannelNumber, value)) return;
                _auxChannelNumber = value;
                OnPropertyChanged();
            }
        }

        public Trimmer InputOtfButton
        {
            get { return _inputOtfButton; }
            set
            {
                if (Equals(_inputOtfButton, value)) return;
                _inputOtfButton = value;
                OnPropertyChanged();
            }
        }

        public TrimmerBehavior TrimmerType
        {
            get { return _trimmerType; }
            set
            {
                if (Equals(_trimmerType, value)) return;
                _trimmerType = value;
                OnPropertyChanged();
            }
        }

        public TrimmerMomentaryOption TrimmerMomentaryOption
        {
            get { return _trimmerMomentaryOption; }
            set
            {
                if (Equals(_trimmerMomentaryOption, value)) return;
                _trimmerMomentaryOption = value;
                OnPropertyChanged();
            }
        }
    }
}
