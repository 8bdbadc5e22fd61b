/*
 * Describes one programmable mix as plain data that is kept in Model.Mixes. Each setter stores its
 * value and calls OnPropertyChanged only when the value changes. SourceType chooses whether the
 * source channel group or the input button feeds the mix. ActivationType chooses whether the mix
 * is always on, follows the activation button or follows the listed drive modes. Nothing in this
 * class checks that these related fields agree with one another.
 */
using System.Collections.ObjectModel;

namespace PritaRen.Core.Models
{
    /// <summary>
    /// A programmable mix of a model. Its source is a channel group or an input button; it drives
    /// the target channel group by MixRight and MixLeft percent on each side of the source. It is
    /// active always, while a button is on, or in the drive modes listed by id.
    /// </summary>
    public class Mix : PropertyChangedRepeater
    {
        private string _name;
        /// <summary>
        /// A new mix is enabled and mixes at 100 percent on both sides of the source.
        /// </summary>
        private bool _enabled = true;
        private MixSourceType _sourceType;
        /// <summary>
        /// Both groups start at 0. Under the indexing described on SourceChannelGroup, 0 is the
        /// steering group, so a new mix points steering at steering until it is edited. The first
        /// aux feature would be group 2.
        /// </summary>
        private int _sourceChannelGroup;
        private int _targetChannelGroup;
        /// <summary>
        /// The input button and its TrimmerType matter when SourceType selects a button source. The
        /// channel group fields serve a channel group source.
        /// </summary>
        private Trimmer _inputOtfButton;
        private TrimmerBehavior _trimmerType;
        private MixActivationType _activationType;
        /// <summary>
        /// ActivationOtfButton serves button activation, and ActivationDriveModes serves drive mode
        /// activation, as chosen by ActivationType.
        /// </summary>
        private Trimmer _activationOtfButton;
        /// <summary>
        /// The list starts empty, so no drive mode activates the mix until ids are added. The
        /// entries are byte ids that match DriveMode.Id, which Model.CreateDriveMode assigns.
        /// </summary>
        private ObservableCollection<byte> _activationDriveModes = new ObservableCollection<byte>();
        private bool _trimInclude;
        private int _mixRight = 100;
        private int _mixLeft = 100;

        public string Name
        {
            get { return _name; }
            set
            {
                // The comparison is ordinal and therefore case sensitive. Renaming "Mix" to "mix"
                // counts as a change and raises a notification.
                if (string.Equals(_name, value, System.StringComparison.Ordinal)) return;
                _name = value;
                OnPropertyChanged();
            }
        }

        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                if (Equals(_enabled, value)) return;
                _enabled = value;
                OnPropertyChanged();
            }
        }

        public MixSourceType SourceType
        {
            get { return _sourceType; }
            set
            {
                if (Equals(_sourceType, value)) return;
                _sourceType = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Channel group index: steering and throttle by their channel constants, then the aux
        /// features from 2.
        /// </summary>
        public int SourceChannelGroup
        {
            get { return _sourceChannelGroup; }
            set
            {
                if (Equals(_sourceChannelGroup, value)) return;
                _sourceChannelGroup = value;
                OnPropertyChanged();
            }
        }

        public int TargetChannelGroup
        {
            get { return _targetChannelGroup; }
            set
            {
                if (Equals(_targetChannelGroup, value)) return;
                _targetChannelGroup = value;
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

        public MixActivationType ActivationType
        {
            get { return _activationType; }
            set
            {
                if (Equals(_activationType, value)) return;
                _activationType = value;
                OnPropertyChanged();
            }
        }

        public Trimmer ActivationOtfButton
        {
            get { return _activationOtfButton; }
            set
            {
                if (Equals(_activationOtfButton, value)) return;
                _activationOtfButton = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Ids of the drive modes that activate the mix.
        /// </summary>
        public ObservableCollection<byte> ActivationDriveModes
        {
            get { return _activationDriveModes; }
            set
            {
                // This is a reference comparison. Assigning a different collection with the same
                // contents still notifies. Adding to or removing from the existing collection
                // never passes through this setter.
                if (_activationDriveModes == value) return;
                _activationDriveModes = value;
                OnPropertyChanged();
            }
        }

        public bool TrimInclude
        {
            get { return _trimInclude; }
            set
            {
                if (Equals(_trimInclude, value)) return;
                _trimInclude = value;
                OnPropertyChanged();
            }
        }

        public int MixRight
        {
            get { return _mixRight; }
            set
            {
                // The side percentages are stored as given. Nothing here limits their range or
                // ties MixRight to MixLeft.
                if (Equals(_mixRight, value)) return;
                _mixRight = value;
                OnPropertyChanged();
            }
        }

        public int MixLeft
        {
            get { return _mixLeft; }
            set
            {
                if (Equals(_mixLeft, value)) return;
                _mixLeft = value;
                OnPropertyChanged();
            }
        }
    }
}
