/*
 * Holds the settings for one group of channels as bindable properties, and each setter stores a
 * value and calls OnPropertyChanged only when it differs from the current one. ChannelGroupBase
 * carries the servo speed, the trim step count and a speed button. ChannelGroup adds the curve
 * type, two expo values, a custom curve shape and point list, and the trim settings. After
 * loading, or when Init is called on a new instance, the custom curve gets anchor points at X =
 * -100, 0 and 100 if any are missing. Setting CurveType to CURVE_NORMAL zeroes both expo values.
 */
using System.Linq;
using System.Runtime.Serialization;

namespace PritaRen.Core.Models
{
    public abstract class ChannelGroupBase : PropertyChangedRepeater
    {
        private Trimmer _speedOtfButton;
        /// <summary>
        /// New instances start with a servo speed of 100 and 9 trim steps.
        /// </summary>
        private int _speed = 100;
        private int _trimSteps = 9;

        public int ServoSpeed
        {
            get { return _speed; }
            set
            {
                // object.Equals compares the two values, so assigning the same number again raises
                // no notification.
                if (Equals(_speed, value)) return;
                _speed = value;
                OnPropertyChanged();
            }
        }

        public Trimmer SpeedOtfButton
        {
            get { return _speedOtfButton; }
            set
            {
                if (Equals(_speedOtfButton, value)) return;
                _speedOtfButton = value;
                OnPropertyChanged();
            }
        }

        public int TrimSteps
        {
            get { return _trimSteps; }
            set
            {
                if (Equals(_trimSteps, value)) return;
                _trimSteps = value;
                OnPropertyChanged();
            }
        }
    }

    public class ChannelGroup : ChannelGroupBase
    {
        private ECurveType _curveType;
        private int _servo0Expo;
        private int _servo1Expo;
        private Trimmer _expoOtfButton;
        private CurveShape _curveShape;
        private TrimTypes _trimMode;
        private Trimmer _trimOtfButton;
        private int _trim;

        /// <summary>
        /// Each anchor is checked by X alone, so an existing point such as (0, 20) keeps its Y and
        /// no second X = 0 point is added. Missing anchors are appended at the end rather than
        /// sorted in: a list holding only (50, 60) becomes (50, 60), (0, 0), (-100, -100), (100,
        /// 100). Each Add raises the collection's change event.
        /// </summary>
        [OnDeserialized]
        private void ValidateOnDeserialized(StreamingContext context = default(StreamingContext))
        {
            if (CustomCurvePoints.All(p => p.X != 0))
                CustomCurvePoints.Add(new Point(0, 0));
            if (CustomCurvePoints.All(p => p.X != -100))
                CustomCurvePoints.Add(new Point(-100, -100));
            if (CustomCurvePoints.All(p => p.X != 100))
                CustomCurvePoints.Add(new Point(100, 100));
        }
        /// <summary>
        /// Runs the same anchor check on an instance built in code and returns that instance, so
        /// new ChannelGroup().Init() can be chained. Calling it again adds nothing, because every
        /// anchor is already present.
        /// </summary>
        public ChannelGroup Init()
        {
            ValidateOnDeserialized();
            return this;
        }


        public ECurveType CurveType
        {
            get { return _curveType; }
            set
            {
                if (Equals(_curveType, value)) return;
                _curveType = value;
                OnPropertyChanged();
                // The CurveType notification is raised before the expo values are reset, so a
                // listener that reacts to it still sees the old expo values. Each reset then
                // raises its own notification unless that value was already 0.
                if (_curveType == ECurveType.CURVE_NORMAL)
                {
                    Servo0Expo = 0;
                    Servo1Expo = 0;
                }
            }
        }


        public int Servo0Expo
        {
            get { return _servo0Expo; }
            set
            {
                if (Equals(_servo0Expo, value)) return;
                _servo0Expo = value;
                OnPropertyChanged();
            }
        }

        public int Servo1Expo
        {
            get { return _servo1Expo; }
            set
            {
                if (Equals(_servo1Expo, value)) return;
                _servo1Expo = value;
                OnPropertyChanged();
            }
        }

        public Trimmer ExpoOtfButton
        {
            get { return _expoOtfButton; }
            set
            {
                if (Equals(_expoOtfButton, value)) return;
                _expoOtfButton = value;
                OnPropertyChanged();
            }
        }

        public CurveShape CustomCurveShape
        {
            get { return _curveShape; }
            set
            {
                if (Equals(_curveShape, value)) return;
                _curveShape = value;
                OnPropertyChanged();
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<Point> CustomCurvePoints
        {
            get { return _customCurvePoints; }
            set
            {
                // Compares references only, so a different collection holding the same points
                // still replaces the old one and notifies. The new collection does not go through
                // the anchor check here.
                if (_customCurvePoints == value) return;
                _customCurvePoints = value;
                OnPropertyChanged();
            }
        }

        public TrimTypes TrimMode
        {
            get { return _trimMode; }
            set
            {
                if (Equals(_trimMode, value)) return;
                _trimMode = value;
                OnPropertyChanged();
            }
        }

        public Trimmer TrimOtfButton
        {
            get { return _trimOtfButton; }
            set
            {
                if (Equals(_trimOtfButton, value)) return;
                _trimOtfButton = value;
                OnPropertyChanged();
            }
        }

        public int Trim
        {
            get { return _trim; }
            set
            {
                if (Equals(_trim, value)) return;
                _trim = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Starts empty, so a new group has no curve points until Init or deserialization adds the
        /// three anchors.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<Point> _customCurvePoints = new System.Collections.ObjectModel.ObservableCollection<Point>();
    }
}
