/*
 * Holds the editing state of a channel group's custom curve editor: which quadrant is shown, which
 * point is selected, and that point's X and Y with their bounds. The untyped class keeps this
 * state beside the inherited Values, and the generic subclass only narrows Values to a concrete
 * ChannelGroup type. Each setter drops writes of an unchanged value, so bindings see no extra
 * notifications.
 */
using MvvmCross.Core.ViewModels;
using PritaRen.Core.Models;

namespace PritaRen.Core.ViewModels
{
    /// <summary>
    /// Values here hides the base property with new, so the getter's cast throws if the stored
    /// object is not a TModel; code using the base type still reaches the same stored object.
    /// </summary>
    public abstract class ChannelGroupCurvesViewModel<TModel> : ChannelGroupCurvesViewModel where TModel : ChannelGroup
    {
        public new TModel Values
        {
            get { return (TModel)base.Values; }
            set
            {
                if (Equals(Values, value))
                {
                    return;
                }
                base.Values = value;
                RaisePropertyChanged(() => Values);
            }
        }
    }

    public abstract class ChannelGroupCurvesViewModel : ChannelGroupViewModel
    {
        /// <summary>
        /// Casts and stores through the base setter, so the typed and untyped views of Values
        /// always refer to one field in ChannelGroupViewModel.
        /// </summary>
        public new ChannelGroup Values
        {
            get { return (ChannelGroup)base.Values; }
            set
            {
                // This is a reference comparison unless ChannelGroup overloads ==, so assigning
                // the same object again raises nothing.
                if (Values == value)
                {
                    return;
                }
                base.Values = value;
                RaisePropertyChanged(() => Values);
            }
        }

        /// <summary>
        /// The editor starts on the top-right quadrant until a view sets another one.
        /// </summary>
        private Quadrant _customCurveQuadrant = Quadrant.TopRight;

        public Quadrant CustomCurveQuadrant
        {
            get { return _customCurveQuadrant; }
            set
            {
                if (Equals(_customCurveQuadrant, value))
                {
                    return;
                }
                _customCurveQuadrant = value;
                RaisePropertyChanged(() => CustomCurveQuadrant);
            }
        }

        /// <summary>
        /// The selected point index starts at 1, while the X and Y values and their bounds below
        /// start at 0 until set.
        /// </summary>
        private int _customCurveSelectedPoint = 1;
        public int CustomCurveSelectedPoint
        {
            get { return _customCurveSelectedPoint; }
            set
            {
                if (Equals(_customCurveSelectedPoint, value))
                {
                    return;
                }
                _customCurveSelectedPoint = value;
                RaisePropertyChanged(() => CustomCurveSelectedPoint);
            }
        }

        /// <summary>
        /// Nothing in this class clamps the selected X or Y into its Min and Max pair; whoever sets
        /// the bounds and values must keep them consistent.
        /// </summary>
        private int _customCurveSelectedX;
        public int CustomCurveSelectedX
        {
            get { return _customCurveSelectedX; }
            set
            {
                if (Equals(_customCurveSelectedX, value))
                {
                    return;
                }
                _customCurveSelectedX = value;
                RaisePropertyChanged(() => CustomCurveSelectedX);
            }
        }

        private int _customCurveSelectedMinX;
        public int CustomCurveSelectedMinX
        {
            get { return _customCurveSelectedMinX; }
            set
            {
                if (Equals(_customCurveSelectedMinX, value))
                {
                    return;
                }
                _customCurveSelectedMinX = value;
                RaisePropertyChanged(() => CustomCurveSelectedMinX);
            }
        }

        private int _customCurveSelectedMaxX;
        public int CustomCurveSelectedMaxX
        {
            get { return _customCurveSelectedMaxX; }
            set
            {
                if (Equals(_customCurveSelectedMaxX, value))
                {
                    return;
                }
                _customCurveSelectedMaxX = value;
                RaisePropertyChanged(() => CustomCurveSelectedMaxX);
            }
        }

        private int _customCurveSelectedY;
        public int CustomCurveSelectedY
        {
            get { return _customCurveSelectedY; }
            set
            {
                if (Equals(_customCurveSelectedY, value))
                {
                    return;
                }
                _customCurveSelectedY = value;
                RaisePropertyChanged(() => CustomCurveSelectedY);
            }
        }

        private int _customCurveSelectedMinY;
        public int CustomCurveSelectedMinY
        {
            get { return _customCurveSelectedMinY; }
            set
            {
                if (Equals(_customCurveSelectedMinY, value))
                {
                    return;
                }
                _customCurveSelectedMinY = value;
                RaisePropertyChanged(() => CustomCurveSelectedMinY);
            }
        }

        private int _customCurveSelectedMaxY;
        public int CustomCurveSelectedMaxY
        {
            get { return _customCurveSelectedMaxY; }
            set
            {
                if (Equals(_customCurveSelectedMaxY, value))
                {
                    return;
                }
                _customCurveSelectedMaxY = value;
                RaisePropertyChanged(() => CustomCurveSelectedMaxY);
            }
        }

    }
}
