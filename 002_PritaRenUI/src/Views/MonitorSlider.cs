/*
 * Draws a fixed-size monitor bar with a title and current-percent row above it. An accent-coloured
 * band on the bar runs between the subtrim point and the current percent. Optional marker lines
 * with one-char labels show the low, subtrim and high points. Every setter stores its value and
 * calls PostInvalidate, and OnDraw repaints from the fields. All bar positions come from
 * GetSliderPixelForPercent, which maps -150..150 percent onto the inner pixels between two
 * 17-pixel ends. The labels and the up pointer appear only once RangeLabels holds three chars.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using PritaRen.UI.Common;
using System;

namespace PritaRen.UI.Views
{
    public class MonitorSlider : View
    {
        /// <summary>
        /// Layout is in fixed pixels: a 30-pixel text row on top, then the 23-pixel bar, so the bar
        /// spans y 30 to 53 (_SLIDER_BOTTOM).
        /// </summary>
        private const int _TEXT_AREA_HEIGHT = 30;
        private const int _TEXT_BASELINE = 23;
        private const int _SLIDER_HEIGHT = 23;
        /// <summary>
        /// The bar is always 440 pixels wide whatever the view's Width; only the top row centres on
        /// Width.
        /// </summary>
        private const int _SLIDER_WIDTH = 440;
        private const int _SLIDER_BOTTOM = _TEXT_AREA_HEIGHT + _SLIDER_HEIGHT;
        private const int _ENDS_WIDTH = 17;

        //value of the outer-most edge of the slider
        private const float _MAX_PCT = 150;

        /// <summary>
        /// Converts a raw subtrim value to percent: a SubtrimValue of 100 gives round(6.0) = 6
        /// percent.
        /// </summary>
        private const float _SUBTRIM_TO_PCT = 0.06F;

        private const string _DEFAULT_TITLE = "Monitor";

        private VectorDrawable _background;
        private VectorDrawable _sliderUpPointer;
        private VectorDrawable _sliderArrow;

        private Paint _paint;
        private string _title = _DEFAULT_TITLE;
        private bool _showPointerAndRangeLabels;
        private bool _reverseLabels;

        private int _lowPercent;
        private int _highPercent;
        private int _subtrimValue;
        private int _currentPercent;

        /// <summary>
        /// Null until RangeLabels is set; DrawLSHLines indexes it only when
        /// _showPointerAndRangeLabels says it holds three entries.
        /// </summary>
        private char[] _rangeLabels;

        public MonitorSlider(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            GetAttributeValues(context, attrs);
            SetupPaintObjects();
        }

        private void GetAttributeValues(Context context, IAttributeSet attrs)
        {
            TypedArray attributeValues = context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.MonitorSlider, 0, 0);

            // The default title stays unless the attribute is present, and a present but null
            // string also falls back to the default.
            if (attributeValues.HasValue(Resource.Styleable.MonitorSlider_title))
            {
                _title = attributeValues.GetString(Resource.Styleable.MonitorSlider_title) ?? _DEFAULT_TITLE;
            }

            //call recycle for some reason, crash if you don't
            attributeValues.Recycle();
        }

        private void SetupPaintObjects()
        {
            // Drawables are loaded once here and given new bounds on every draw.
            _background = (VectorDrawable)Resources.GetDrawable(Resource.Drawable.svg_monitor_slider_background, Context.Theme);
            _sliderArrow = (VectorDrawable)Resources.GetDrawable(Resource.Drawable.svg_radio_checked, Context.Theme);
            _sliderUpPointer = (VectorDrawable)Resources.GetDrawable(Resource.Drawable.svg_monitor_up_pointer, Context.Theme);
            _paint = new Paint(PaintFlags.AntiAlias | PaintFlags.Dither)
            {
                TextSize = 19,
                StrokeWidth = 1,
            };
        }

        public int LowPercent
        {
            get { return _lowPercent; }
            set
            {
                _lowPercent = value;
                PostInvalidate();
            }
        }
        public int HighPercent
        {
            get { return _highPercent; }
            set
            {
                _highPercent = value;
                PostInvalidate();
            }
        }
        public int SubtrimValue
        {
            get { return _subtrimValue; }
            set
            {
                _subtrimValue = value;
                PostInvalidate();
            }
        }
        public int CurrentPercent
        {
            get { return _currentPercent; }
            set
            {
                _currentPercent = value;
                PostInvalidate();
            }
        }

        public char[] RangeLabels
        {
            get { return _rangeLabels; }
            set
            {
                _rangeLabels = value;

                // Only lengths 3 and 0 are accepted: three chars turn the labels and pointer on,
                // an empty array turns them off. Any other length throws after the field has
                // already been assigned.
                if (_rangeLabels.Length != 3
                    && _rangeLabels.Length != 0)
                {
                    throw new ArgumentOutOfRangeException("Labels must be exactly 3 chars.");
                }

                _showPointerAndRangeLabels = _rangeLabels.Length == 3;
                PostInvalidate();
            }
        }

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                PostInvalidate();
            }
        }

        public bool ReverseLabels
        {
            get { return _reverseLabels; }
            set
            {
                _reverseLabels = value;
                PostInvalidate();
            }
        }

        /// <summary>
        /// DrawSlider leaves the paint in the accent colour, so it is set back to centred light
        /// grey here. DrawLSHLines uses that for its lines and labels, and DrawTopRow keeps the
        /// colour while changing alignment itself.
        /// </summary>
        protected override void OnDraw(Canvas canvas)
        {
            DrawSlider(canvas);

            _paint.TextAlign = Paint.Align.Center;
            _paint.Color = Context.GetColorExt(Resource.Color.ninetypercentlightgrey);

            if (_showPointerAndRangeLabels)
            {
                DrawLSHLines(canvas);
            }

            DrawTopRow(canvas);
        }

        private void DrawSlider(Canvas canvas)
        {
            // draw the slider background
            _background.SetBounds(0, _TEXT_AREA_HEIGHT, _SLIDER_WIDTH, _SLIDER_BOTTOM);
            _background.Draw(canvas);
            // Both ends of the band use the same percent scale; the subtrim is first converted
            // from its raw value through SubtrimPercent.
            int subtrimPixel = GetSliderPixelForPercent(SubtrimPercent);
            int currentPixel = GetSliderPixelForPercent(CurrentPercent);

            // draw the overlay
            if (_showPointerAndRangeLabels)
            {
                // The up pointer is a 12-pixel-wide marker centred on the current percent, just
                // below the bar: y 54 to 64, the bar ending at 53.
                _sliderUpPointer.SetBounds(currentPixel - 6, _TEXT_AREA_HEIGHT + 24, currentPixel + 6, _TEXT_AREA_HEIGHT + 34);
                _sliderUpPointer.Draw(canvas);
            }

            //always start from smaller subtrim or pct to larger
            if(currentPixel > subtrimPixel)
            {
                int temp = subtrimPixel;
                subtrimPixel = currentPixel;
                currentPixel = temp;
            }

            _paint.Color = Context.GetPrimaryAccentColor();
            // The band spans from the subtrim pixel to the current pixel, so it shows how far the
            // current percent lies from the subtrim on either side.
            canvas.DrawRect(currentPixel, _TEXT_AREA_HEIGHT, subtrimPixel, _TEXT_AREA_HEIGHT + _SLIDER_HEIGHT, _paint);
        }

        private void DrawLSHLines(Canvas canvas)
        {
            // LowPercent is negated, so it is given as a positive amount below zero: a LowPercent
            // of 100 draws its line at -100 percent. ReverseLabels swaps which outer char sits on
            // the left.
            DrawLineAndLabel(canvas, -LowPercent, _rangeLabels[_reverseLabels ? 2 : 0]);
            DrawLineAndLabel(canvas, SubtrimPercent, _rangeLabels[1]);
            DrawLineAndLabel(canvas, HighPercent, _rangeLabels[_reverseLabels ? 0 : 2]);
        }

        private void DrawLineAndLabel(Canvas canvas, int percent, char label)
        {
            int percentPixel = GetSliderPixelForPercent(percent);
            canvas.DrawLine(percentPixel, _TEXT_AREA_HEIGHT, percentPixel, _TEXT_AREA_HEIGHT + _SLIDER_HEIGHT, _paint);
            // The label baseline sits 29 pixels below the bar bottom, at y 82. It is centred on
            // the line by the Center alignment set in OnDraw.
            canvas.DrawText(label.ToString(), percentPixel, _TEXT_AREA_HEIGHT + _SLIDER_HEIGHT + 29, _paint);
        }

        public int SubtrimPercent
        {
            get
            {
                return (int)Math.Round(SubtrimValue * _SUBTRIM_TO_PCT);
            }
        }

        private int GetSliderPixelForPercent(int percent)
        {
            //current pixel is 17(ends width)+ round of (406(slider full size -ends width) * percent of whole range
            int sliderCanvasResult = _SLIDER_WIDTH - (_ENDS_WIDTH * 2);

            //formula for perecent is (val - min)/(max - min) (i.e 10 - -1000 / 1000 - -1000
            // this assumes a min value of -150 and a max value of 150
            float percentageResult = (percent - -_MAX_PCT) / (_MAX_PCT * 2);

            // Example: percent 0 gives (0 + 150) / 300 = 0.5, so 17 + 406 * 0.5 = 220, the bar
            // centre. -150 maps to 17 and 150 to 423. Values beyond ±150 are not clamped and land
            // outside that range.
            return (int)Math.Round(_ENDS_WIDTH + (sliderCanvasResult * percentageResult));
        }

        private void DrawTopRow(Canvas canvas)
        {
            // The title is right-aligned to end at the view's middle and the percent text starts
            // 22 pixels to its right. The arrow drawable fills x middle+8 to middle+18 and y 11 to
            // 23.
            int middlePixel = Width / 2;
            
            string currentPercent = string.Format("{0}%", CurrentPercent);

            _paint.TextAlign = Paint.Align.Right;
            canvas.DrawText(_title, middlePixel, _TEXT_BASELINE, _paint);

            _paint.TextAlign = Paint.Align.Left;
            canvas.DrawText(currentPercent, middlePixel + 22, _TEXT_BASELINE, _paint);

            _sliderArrow.SetBounds(middlePixel + 8 , _TEXT_AREA_HEIGHT - 19, middlePixel + 18, _TEXT_AREA_HEIGHT - 7);
            _sliderArrow.Draw(canvas);
        }
    }
}
