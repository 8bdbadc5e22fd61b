/*
 * Describes one drive mode: its identity, display name and flag colour, plus a SteeringSettings, a
 * ThrottleBrakeSettings, an AvcSettings, a ROSS ChannelGroup and a list of AuxSettings, all
 * exposed as notifying properties. A mode made in code is finished with Init, which sets the
 * localized default name and then runs the same repair step that runs after deserialization. Both
 * paths end with curve anchors present in the ROSS, steering and throttle/brake groups and with a
 * flag colour set.
 */
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using MvvmCross.Platform;
using PritaRen.Core.Services;

namespace PritaRen.Core.Models
{
    public class DriveMode : PropertyChangedRepeater
    {
        private byte _id;
        private int _number = 1;
        private string _name;
        /// <summary>
        /// New modes start with the theme's default colour. The repair step restores it only when
        /// the loaded value is null, so an empty string is kept.
        /// </summary>
        private string _flagColorHex = ThemeColorHelper.GetDefaultDriveModeModelColorHex();

        private SteeringSettings _steering = new SteeringSettings();
        private ThrottleBrakeSettings _throttleBrake = new ThrottleBrakeSettings();
        private AvcSettings _avc = new AvcSettings();
        /// <summary>
        /// A model saved without it gets a new one when loaded.
        /// </summary>
        private ChannelGroup _ross = new ChannelGroup();
        private ObservableCollection<AuxSettings> _auxFeatures = new ObservableCollection<AuxSettings>();

        /// <summary>
        /// Runs after deserialization to add curve anchor points and fill in a missing flag colour
        /// and ROSS group. Only Ross, Steering and ThrottleBrake are validated. If Steering or
        /// ThrottleBrake were null after loading, this would throw.
        /// </summary>
        [OnDeserialized]
        private void ValidateOnDeserialized(StreamingContext context = default(StreamingContext))
        {
            // A missing ROSS group is created first so that the Init call after it has an instance
            // to work on. Init on each group appends any curve anchors that are absent.
            if (Ross == null) Ross = new ChannelGroup();
            Ross.Init();
            Steering.Init();
            ThrottleBrake.Init();
            if (FlagColorHex == null) FlagColorHex = ThemeColorHelper.GetDefaultDriveModeModelColorHex();
        }

        public DriveMode Init()
        {
           // Resolves the string service through the MvvmCross container, so that service must be
           // registered before any mode is created with Init. The name is set before the repair
           // step runs.
           Name = Mvx.Resolve<ILocalizedStringService>().DefaultDriveModeName;
            ValidateOnDeserialized();
            return this;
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

        /// <summary>
        /// Backed by _number, which starts at 1 for a new mode.
        /// </summary>
        public int SortOrder
        {
            get { return _number; }
            set
            {
                if (Equals(_number, value)) return;
                _number = value;
                OnPropertyChanged();
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                // Uses ordinal comparison, so names that differ only in case count as changes.
                if (string.Equals(_name, value, System.StringComparison.Ordinal)) return;
                _name = value;
                OnPropertyChanged();
            }
        }



        public string FlagColorHex
        {
            get { return _flagColorHex; }
            set
            {
                if (string.Equals(_flagColorHex, value, System.StringComparison.Ordinal)) return;
                _flagColorHex = value;
                OnPropertyChanged();
            }
        }

        public SteeringSettings Steering
        {
            get { return _steering; }
            set
            {
                // Compares references only. A replacement object is not run through Init here, so
                // its curve anchors are added only by a later Init or by deserialization.
                if (_steering == value) return;
                _steering = value;
                OnPropertyChanged();
            }
        }

        public ThrottleBrakeSettings ThrottleBrake
        {
            get { return _throttleBrake; }
            set
            {
                if (_throttleBrake == value) return;
                _throttleBrake = value;
                OnPropertyChanged();
            }
        }

        public AvcSettings Avc
        {
            get { return _avc; }
            set
            {
                if (_avc == value) return;
                _avc = value;
                OnPropertyChanged();
            }
        }

        public ChannelGroup Ross
        {
            get { return _ross; }
            set
            {
                if (_ross == value) return;
                _ross = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<AuxSettings> AuxFeatures
        {
            get { return _auxFeatures; }
            set
            {
                if (_auxFeatures == value) return;
                _auxFeatures = value;
                OnPropertyChanged();
            }
        }
    }
}
