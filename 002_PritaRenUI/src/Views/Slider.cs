/*
 * A touch slider whose value moves by dragging the handle or by tapping the end caps, drawn with
 * drawables stretched to the view's size. CurrentValue clamps to MinValue..MaxValue, raises
 * CurrentValueChanged unless suppressed, and posts a redraw, as every visual setter does.
 * OnTouchEvent offers each event first to TryHandleDrag and passes unclaimed ones to a
 * GestureDetector for taps. A SliderData shared with the detector's listener keeps the last touch
 * point and a timer that repeats end-cap taps during a held press. ClampTo can keep drags above or
 * below another slider.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using PritaRen.UI.Common;
using System;
using System.Threading;

namespace PritaRen.UI.Views
{
    public class Slider : View
    {
        // Properties
        private const int _TEXT_AREA_HEIGHT = 25;
        /// <summary>
        /// Vertical layout: a 25-pixel label row with its text baseline at 16, then the track from
        /// y 25 down to the view's Height.
        /// </summary>
        private const int _TEXT_BASELINE = 16;
        private const int _SLIDER_HEIGHT = 45;     //_HANDLE_WIDTH doesn't add any height
        private const int _HANDLE_WIDTH = 39;
        /// <summary>
        /// Each end cap is 59 pixels wide, and the value range maps onto the pixels between the two
        /// caps.
        /// </summary>
        private const int _ENDS_WIDTH = 59;
        private const int _RATE_LIMIT = 2;          // say only update 1 of 2 calls
        private const int _LABEL_MARGIN = 20;
        private string _valueFormat;
        private string _label;
        private string _labelRight;
        private string _labelLeft;
        /// <summary>
        /// Counts calls to SetHandleDraggedTo, including the final one on release. A rate-limited
        /// move raises CurrentValueChanged only when the count is divisible by _RATE_LIMIT.
        /// </summary>
        private float _rateLimitCounter;
        private float _increment;
        private float _maxValue;
        private float _minValue;
        /// <summary>
        /// Captured on a Down over the handle. Each move computes its value from these, not from
        /// the previous move, so rounding does not pile up and UndoDrag can restore the start.
        /// </summary>
        private float _dragStartValue;
        private float _currentValue;
        private float _dragStartX;
        private bool _isDraggingHandle;
        /// <summary>
        /// While true, the CurrentValue setter still clamps and redraws but skips
        /// CurrentValueChanged.
        /// </summary>
        private bool _suppressCVChanged;

        // Drawables
        private Drawable _negativeEnd;
        private Drawable _handle;
        private Drawable _positiveEnd;
        private Drawable _sliderArrow;
        private Paint _paint;
        private GestureDetector _touch;

        // Setup
        public Slider(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            GetAttributeValues(context, attrs);
            SetupPaintObjects();
            SetupTapGestureDetector(context);
        }

        private void GetAttributeValues(Context context, IAttributeSet attrs)
        {
            TypedArray attributeValues = context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.Slider, 0, 0);
            _valueFormat = attributeValues.GetString(Resource.Styleable.Slider_valueFormat);
            
            // Adds thousands grouping with no decimals to the first placeholder. Without the
            // format attribute the value alone is shown.
            _valueFormat = (_valueFormat ?? "{0}").Replace("{0}", "{0:N0}");

            _label = attributeValues.GetString(Resource.Styleable.Slider_label);

            _labelLeft = string.Empty;
            _labelRight = string.Empty;

            // Without the attributes the range is -10..10 with a step of 1.
            _minValue = attributeValues.GetFloat(Resource.Styleable.Slider_min_value, -10);
            _maxValue = attributeValues.GetFloat(Resource.Styleable.Slider_max_value, 10);
            _increment = attributeValues.GetFloat(Resource.Styleable.Slider_increment, 1);

            //call recycle for some reason, crash if you don't
            attributeValues.Recycle();

            

            //set to the middle
            CurrentValue = _minValue + ((_maxValue - _minValue) / 2);
        }

        /// <summary>
        /// The clamp is consulted only in SetHandleDraggedTo. With preventFromGoingBelow true, a
        /// drag applies only if the new value is above the other slider's value; otherwise only if
        /// it is below. End taps, hold repeats and direct CurrentValue assignments are not checked.
        /// </summary>
        public void ClampTo(Slider clampSlider, bool preventFromGoingBelow)
        {
            _clampSlider = clampSlider;
            _preventFromGoingBelow = preventFromGoingBelow;
        }

        private void SetupPaintObjects()
        {
            _negativeEnd = Resources.GetDrawable(Resource.Drawable.svg_neg_end, Context.Theme);
            _handle = Resources.GetDrawable(Resource.Drawable.svg_handle, Context.Theme);
            _positiveEnd = Resources.GetDrawable(Resource.Drawable.svg_pos_end, Context.Theme);
            _sliderArrow = Resources.GetDrawable(Resource.Drawable.svg_radio_checked, Context.Theme);

            _paint = new Paint(PaintFlags.AntiAlias | PaintFlags.Dither)
            {
                TextSize = 19,
                StrokeWidth = 1,
            };
        }

        private void SetupTapGestureDetector(Context context)
        {
            // The same SliderData goes to the listener and is kept here. The listener's OnDown and
            // TryHandleDrag both write touch coordinates into it, and the hold timer's ticks read
            // them back.
            _sharedHoldPressData = new SliderData();
            _sharedHoldPressData.HoldPressTick += HandleHoldPressTick;
            _touch = new GestureDetector(context, new TouchListener(_sharedHoldPressData));
            _touch.SingleTapConfirmed += OnSingleTap;
            _touch.DoubleTap += OnDoubleTap;
        }

        // Properties

        public float CurrentValue
        {
            get { return _currentValue; }
            set
            {
                // The value is stored and then clamped to the current range, so with -10..10
                // assigning 12 keeps 10. Changing MinValue or MaxValue later does not reclamp it.
                _currentValue = value;

                if (_currentValue > _maxValue)
                {
                    _currentValue = _maxValue;
                }
                else if (_currentValue < _minValue)
                {
                    _currentValue = _minValue;
                }

                if (!_suppressCVChanged)
                {
                    // Fires on every assignment, even when the clamped value equals the old one,
                    // unless a rate-limited drag has suppressed it.
                    CurrentValueChanged?.Invoke(this, EventArgs.Empty);
                }

                PostInvalidate();
            }
        }
        public event EventHandler CurrentValueChanged;

        public string Label
        {
            get { return _label; }
            set
            {
                _label = value;
                PostInvalidate();
            }
        }

        public string LeftLabel
        {
            get { return _labelLeft; }
            set
            {
                _labelLeft = value;
                PostInvalidate();
            }
        }

        public string RightLabel
        {
            get { return _labelRight; }
            set
            {
                _labelRight = value;
                PostInvalidate();
            }
        }

        public float MinValue
        {
            get { return _minValue; }
            set
            {
                _minValue = value;
                PostInvalidate();
            }
        }

        public float MaxValue
        {
            get { return _maxValue; }
            set
            {
                _maxValue = value;
                PostInvalidate();
            }
        }

        // Drawing

        protected override void OnDraw(Canvas canvas)
        {
            // If min is not below max, or the value lies outside them after a later range change,
            // the track is still painted but the handle is hidden.
            bool drawHandle = ValidateMinMax();
            int handleCenter = GetSliderPixelForValue(Width, CurrentValue);
            DrawSlider(canvas, handleCenter);
            DrawEnds(canvas);

            if (drawHandle)
            {
                DrawHandle(canvas, handleCenter);
            }

            DrawTopRow(canvas);
        }

        private bool ValidateMinMax()
        {
            return MinValue < MaxValue
                && MinValue <= CurrentValue
                && CurrentValue <= MaxValue;
        }

        private void DrawSlider(Canvas canvas, int handleCenter)
        {

            // draw grey background between ends
            _paint.Color = Context.GetColorExt(Resource.Color.fifthteenpercentgrey);
            canvas.DrawRect(_ENDS_WIDTH, _TEXT_AREA_HEIGHT, Width - _ENDS_WIDTH, Height, _paint);


            // draw ticks on top of grey
            DrawTicks(canvas);

            // draw the slider from middle value to Handle value
            int lineStart;
            // When zero lies strictly inside the range, the accent bar grows from the zero pixel
            // toward the handle, swapped so it is drawn left to right. Otherwise it starts at the
            // left end. Example: range -10..10 on a 418-pixel view (300 inner) puts zero at 209,
            // and a value of -5 gives 59 + 75 = 134, so the bar spans 134..209.
            if (_minValue < 0 && 0 < _maxValue)
            {
                lineStart = GetSliderPixelForValue(Width, 0); //if Min < value < Max, draw from middle value 
                if (lineStart > handleCenter)
                {
                    int t = handleCenter;
                    handleCenter = lineStart;
                    lineStart = t;
                }
            }
            else
            {
                lineStart = _ENDS_WIDTH;        //otherwise draw value starting at min
            }

            if (Enabled)
            {
                _paint.Color = Context.GetPrimaryAccentColor();
            }
            else
            {
                _paint.Color = Context.GetColorExt(Resource.Color.ninetypercentgrey);
            }

            canvas.DrawRect(lineStart, _TEXT_AREA_HEIGHT, handleCenter, Height, _paint);

            DrawCenterLine(canvas);
        }

        private void DrawCenterLine(Canvas canvas)
        {
            if (_minValue < 0 && 0 < _maxValue)
            {
                _paint.Color = Context.GetColorExt(Resource.Color.ninetypercentlightgrey);
                int middle = GetSliderPixelForValue(Width, 0); //if Min < value < Max, draw middle value easier to see
                canvas.DrawLine(middle, _TEXT_AREA_HEIGHT, middle, Height, _paint);
            }
        }

        private void DrawTicks(Canvas canvas)
        {
            _paint.Color = Context.GetColorExt(Resource.Color.ninetypercentgrey);
            // Ticks are inset by the handle width (39), so five lines split Width minus 78 into
            // six parts. With Width 418 they fall near 96, 152, 209, 266 and 322.
            int sliderWidth = Width - (_HANDLE_WIDTH * 2);
            int numberOfLines = 5;
            for (float i = 1; i <= numberOfLines; i++)
            {
                float lineValue = (sliderWidth) * (i / (numberOfLines + 1)) + _HANDLE_WIDTH;
                canvas.DrawLine(lineValue, _TEXT_AREA_HEIGHT, lineValue, Height, _paint);
            }
        }

        private void DrawEnds(Canvas canvas)
        {
            //draw the ends
            _negativeEnd.SetBounds(0, _TEXT_AREA_HEIGHT, _ENDS_WIDTH, Height);
            _negativeEnd.Draw(canvas);

            int rightStart = Width - _ENDS_WIDTH;
            _positiveEnd.SetBounds(rightStart, _TEXT_AREA_HEIGHT, Width, Height);
            _positiveEnd.Draw(canvas);
        }

        private void DrawHandle(Canvas canvas, int handleCenter)
        {
            // A disabled slider shows a grey bar from DrawSlider and no handle.
            if (!Enabled)
            {
                return;
            }

            //draw the handle
            int handleStart = handleCenter - (_HANDLE_WIDTH / 2);
            _handle.SetBounds(handleStart, _TEXT_AREA_HEIGHT, handleStart + _HANDLE_WIDTH, Height);
            _handle.Draw(canvas);
        }

        private int GetSliderPixelForValue(int canvasWidth, float value)
        {
            // Maps a value linearly between the two end caps. A zero-width range returns the left
            // end so there is no division by zero, and values outside min..max are not clamped
            // here.
            int sliderCanvasResult = canvasWidth - (_ENDS_WIDTH * 2);

            if (Math.Abs(_maxValue - _minValue) <= 0.000001)
            {
                return _ENDS_WIDTH;
            }

            //formula for increment is (val - min)/(max - min) (i.e 10 - -1000 / 1000 - -1000
            float sliderPercentageResult = (value - _minValue) / (_maxValue - _minValue);

            return (int)Math.Round(_ENDS_WIDTH + (sliderCanvasResult * sliderPercentageResult));
        }

        private void DrawTopRow(Canvas canvas)
        {
            int middlePixel = Width / 2;

            // Both CurrentValue and 100 - CurrentValue are passed, so a format attribute can show
            // the complement as {1}. Only {0} got the N0 grouping in GetAttributeValues.
            string currentValue = string.Format(_valueFormat, CurrentValue, 100 - CurrentValue);

            _paint.Color = Context.GetColorExt(Resource.Color.ninetypercentlightgrey);
            _paint.TextAlign = Paint.Align.Right;
            canvas.DrawText(_label, middlePixel, _TEXT_BASELINE, _paint);

            _paint.TextAlign = Paint.Align.Left;
            canvas.DrawText(currentValue, middlePixel + 22, _TEXT_BASELINE, _paint);

            if (!string.IsNullOrEmpty(_labelLeft))
            {
                _paint.TextAlign = Paint.Align.Left;
                canvas.DrawText(_labelLeft, _LABEL_MARGIN, _TEXT_BASELINE, _paint);
            }

            if (!string.IsNullOrEmpty(_labelRight))
            {
                _paint.TextAlign = Paint.Align.Right;
                canvas.DrawText(_labelRight, Width - _LABEL_MARGIN, _TEXT_BASELINE, _paint);
            }

            // The arrow drawable sits 8 to 18 pixels right of the middle, between y 4 and the text
            // baseline.
            _sliderArrow.SetBounds(middlePixel + 8, 4, middlePixel + 18, _TEXT_BASELINE);
            _sliderArrow.Draw(canvas);
        }

        // Dragging
        private SliderData _sharedHoldPressData;

        private Slider _clampSlider;

        private bool _preventFromGoingBelow;

        public override bool Enabled
        {
            get { return base.Enabled; }
            set
            {
                // Redraws so the bar colour and handle visibility follow the new state.
                base.Enabled = value;
                PostInvalidate();
            }
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            // A disabled slider returns false, so the touch is not consumed here.
            if (!Enabled)
            {
                return false;
            }

            // A handle drag takes priority. Only events TryHandleDrag does not claim reach the
            // gesture detector, so taps and hold timing see only touches that did not start on the
            // handle.
            bool returnVal = TryHandleDrag(e);

            if (!returnVal)
            {
                returnVal = _touch.OnTouchEvent(e);
            }

            return returnVal;
        }

        private bool TryHandleDrag(MotionEvent e)
        {
            bool returnVal = false;
            // Every event, claimed or not, updates the shared point that hold-timer ticks use for
            // repeated taps.
            float x = _sharedHoldPressData.X = e.GetX();
            float y = _sharedHoldPressData.Y = e.GetY();

            switch (e.Action)
            {
                case MotionEventActions.Down:
                    // check bounds
                    int sliderX = GetSliderPixelForValue(Width, CurrentValue);
                    // The hit area is the handle centre ±39 pixels, wider than the drawn handle.
                    // The touch must also be at or below the text baseline.
                    int sliderMin = sliderX - _HANDLE_WIDTH;
                    int sliderMax = sliderX + _HANDLE_WIDTH;
                    if (IsInSliderRegion(y) && sliderMin <= x && x <= sliderMax)
                    {
                        _isDraggingHandle = true;
                        // Keeps a scrolling parent from taking over the gesture while the handle
                        // is dragged.
                        Parent.RequestDisallowInterceptTouchEvent(true);

                        returnVal = true;

                        //store the start of the horizontal drag, and the current value
                        _dragStartX = x;
                        _dragStartValue = CurrentValue;
                    }
                    break;
                case MotionEventActions.Move:
                    if (_isDraggingHandle)
                    {
                        returnVal = true;

                        Parent.RequestDisallowInterceptTouchEvent(true);

                        // The vertical tolerance runs from one view height above the top to one
                        // height below the bottom. Leaving it restores the start value, and coming
                        // back resumes from the same start point.
                        if (IsNearSliderRegion(y))
                        {
                            SetHandleDraggedTo(x, rateLimit: true);
                        }
                        else
                        {
                            UndoDrag();
                        }
                    }
                    break;
                case MotionEventActions.Up:
                case MotionEventActions.Cancel:
                    if (_isDraggingHandle)
                    {
                        if (IsNearSliderRegion(y))
                        {
                            // set the value to the drag end value
                            SetHandleDraggedTo(x, rateLimit: false);
                        }
                        else
                        {
                            UndoDrag();
                        }

                        returnVal = true;
                    }
                     
                    // The hold-repeat timer is stopped on every release or cancel, whether or not
                    // a drag was active.
                    _sharedHoldPressData?.StopTimer();    
                    _isDraggingHandle = false;
                break;
            }

            return returnVal;
        }

        
        /// <summary>
        /// Called from the System.Threading.Timer callback, so it runs on a timer thread rather
        /// than the UI thread, as does any CurrentValueChanged it raises. After a 500 ms hold it
        /// ticks every 125 ms, repeating a tap at the last recorded point so a held end cap keeps
        /// stepping.
        /// </summary>
        private void HandleHoldPressTick(object sender, EventArgs e)
        {
           
            HandleTap(_sharedHoldPressData.X, _sharedHoldPressData.Y);
        }

        private void SetHandleDraggedTo(float toX, bool rateLimit)
        {
            // During a drag the change event is raised only on every other call. The release call
            // passes rateLimit false and never suppresses it.
            _suppressCVChanged = rateLimit && !((_rateLimitCounter % _RATE_LIMIT) == 0);

            // check if can SetCurrent to this value
            float difference = toX - _dragStartX;

            //formula from http://stackoverflow.com/questions/929103/convert-a-number-range-to-another-range-maintaining-ratio
            int sliderWidth = Width - (_ENDS_WIDTH * 2);
            //formula for percentage change is (max - min) / (maxVal - minVal)  (i.e (-1000 - 1000) / (1295 - 135)
            float sliderPercentChange = (_maxValue - _minValue) / sliderWidth;
            //the value change is the percentage of the width difference
            float rawValueChange = difference * sliderPercentChange;
            //current value is the drag start value + rawValueChange
            //the rawChange is rounded based on the _increment, so that it's a multiple of the _increment (i.e r(1001.2) with 1.0 _increment is 1001.0
            float dragToValue = _dragStartValue + (float)(Math.Round(rawValueChange / _increment) * _increment);

            // Rate-limited moves only apply when the value has changed; the unlimited call on
            // release always applies.
            if (Math.Abs(dragToValue - CurrentValue) >= 0.01
                || !rateLimit)
            {
                // Example: range -10..10, increment 1, Width 418 (300 inner pixels). A 47-pixel
                // drag gives 47 * 20 / 300 ≈ 3.13, rounded to 3 steps, so a start of 0 becomes 3.
                // Only the change is rounded, so the result is the start plus whole increments. A
                // clamp partner must be strictly passed in the set direction, or the move is
                // dropped.
                if (_clampSlider == null
                    || (_preventFromGoingBelow && dragToValue > _clampSlider.CurrentValue)
                    || (!_preventFromGoingBelow && dragToValue < _clampSlider.CurrentValue))
                {
                    CurrentValue = dragToValue;
                }
            }

            // Cleared so later assignments from taps or code raise the event normally.
            _suppressCVChanged = false;
            _rateLimitCounter++;
        }  

        private void UndoDrag()
        {
            CurrentValue = _dragStartValue;
        }

        /// <summary>
        /// Handled starts false, so a disabled slider leaves the tap unhandled.
        /// </summary>
        private void OnSingleTap(object sender, GestureDetector.SingleTapConfirmedEventArgs e)
        {
            e.Handled = false;
            if(!Enabled)
            {
                return;
            }

            float x = e.Event.GetX();
            float y = e.Event.GetY();
            e.Handled = HandleTap(x, y);
        }

        private void OnDoubleTap(object sender, GestureDetector.DoubleTapEventArgs e)
        {
            e.Handled = false;
            if (!Enabled)
            {
                return;
            }

            float x = e.Event.GetX();
            float y = e.Event.GetY();
            e.Handled = HandleTap(x, y);
            // A double tap on an end cap steps the value twice, and Handled reflects only the
            // first call.
            HandleTap(x, y); //double taps are useful
        }


        /// <summary>
        /// Only the end caps react. The left 59 pixels subtract one increment and the right 59 add
        /// one, for y at or below the text baseline. The CurrentValue setter clamps the result, so
        /// a tap at a limit changes nothing but still returns true.
        /// </summary>
        private bool HandleTap(float x, float y)
        {
            bool returnVal = false;
            if (IsInSliderRegion(y))
            {
                // check left side tap
                if (0 <= x && x <= _ENDS_WIDTH)
                {
                    returnVal = true;
                    CurrentValue -= _increment;
                }

                // check right side tap
                if (Width - _ENDS_WIDTH <= x && x <= Width)
                {
                    returnVal = true;
                    CurrentValue += _increment;
                }
            }

            return returnVal;
        }

        private bool IsInSliderRegion(float y)
        {
            // The region starts at the text baseline (16), above the bottom of the 25-pixel label
            // row, so touches on the lower part of that row count too.
            return _TEXT_BASELINE <= y && y <= Height;
        }

        private bool IsNearSliderRegion(float y)
        {
            return -Height <= y && y <= (Height * 2);
        }
    }

    /// <summary>
    /// Holds the last touch point and the hold-repeat timer. The timer is created stopped, is
    /// started by TouchListener.OnDown, and is stopped by Slider on Up or Cancel.
    /// </summary>
    class SliderData
    {
        public float X { get; set; }
        public float Y { get; set; }

        //hold press longer than 0.5s...
        const int _HOLD_START = 500;
        //..tick every 0.125s
        const int _HOLD_INTERVAL = 125;   
        private Timer _holdTimer;
        public event EventHandler HoldPressTick;

        internal SliderData()
        {
            // Created with infinite due time and period, the timer stays idle until StartTimer
            // first fires it after 500 ms and then every 125 ms.
            _holdTimer = new Timer(HandleHoldPress);
            _holdTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        internal void StartTimer()
        {
            _holdTimer.Change(_HOLD_START, _HOLD_INTERVAL);
        }

        internal void StopTimer()
        {
            _holdTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        private void HandleHoldPress(object state)
        {
            HoldPressTick?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Returning true from OnDown makes the detector's OnTouchEvent, and so Slider.OnTouchEvent,
    /// claim the Down, which keeps the rest of the gesture coming to this view. With the
    /// parameterless constructor _data is null and OnDown only returns true.
    /// </summary>
    public class TouchListener : GestureDetector.SimpleOnGestureListener
    {
        private SliderData _data;

        internal TouchListener(SliderData data)
        {
            _data = data;
        }

        public TouchListener()
        {
        }

        public override bool OnDown(MotionEvent e)
        {
            if (_data != null)
            {
                _data.X = e.GetX();
                _data.Y = e.GetY();
                // Starts the hold timer on any Down that reached the detector, meaning any touch
                // not taken as a handle drag. Away from the end caps the resulting ticks call
                // HandleTap, which changes nothing.
                _data.StartTimer();
            }
            return true;
        }
    }
}
