namespace PritaRen.Core.Models
{
    /// <summary>
    /// An aux feature of a model: its name and the aux channel it drives. Aux channel 1 is the
    /// third servo, after steering and throttle.
    /// </summary>
    public class AuxFeatureSetup : PropertyChangedRepeater
    {
        private string _name;
        private int _auxChannelNumber;

        public string Name
        {
            get { return _name; }
            set
            {
                if (string.Equals(_name, value, System.StringComparison.Ordinal)) return;
                _name = value;
                OnPropertyChanged();
            }
        }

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
    }
}
