namespace PritaRen.Core.Models
{
    /// <summary>
    /// Telemetry file logging of a model: the button that starts and stops it, whether a started
    /// log runs until the model changes, and the file name without its extension.
    /// </summary>
    public class TelemFileSetup : PropertyChangedRepeater
    {
        private Trimmer _triggerOtfButton;
        private bool _oneTime;
        private string _fileName;

        public Trimmer TriggerOtfButton
        {
            get { return _triggerOtfButton; }
            set
            {
                if (Equals(_triggerOtfButton, value)) return;
                _triggerOtfButton = value;
                OnPropertyChanged();
            }
        }

        public bool OneTime
        {
            get { return _oneTime; }
            set
            {
                if (Equals(_oneTime, value)) return;
                _oneTime = value;
                OnPropertyChanged();
            }
        }

        public string FileName
        {
            get { return _fileName; }
            set
            {
                if (string.Equals(_fileName, value, System.StringComparison.Ordinal)) return;
                _fileName = value;
                OnPropertyChanged();
            }
        }
    }
}
