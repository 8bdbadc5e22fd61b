using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Util;
using Android.Views;

using MvvmCross.Platform;
using PritaRen.Core.Models;
using PritaRen.UI.Common;

using System;

namespace PritaRen.UI.Views
{
    /// <summary>
    /// View for analog dial to show individual PIDs over time
    /// </summary>
    class GaugeView : SurfaceView
    {
        private float _diameter;
        /// <summary>
        /// Degrees of roll out; the setter keeps this at 1 or more.
        /// </summary>
        private float _rollOut = 90.0f;
        private float _maximum = 100.0f;
        private float _threshold = 50.0f;
        /// <summary>
        /// Starts at the maximum, so the needle sits at full scale until a value is set.
        /// </summary>
        private float _currentValue = 100.0f;
        private bool _display = true;

        /// <summary>
        /// Used only when the style attribute is present but is not a whole number.
        /// </summary>
        private static readonly GaugeStyle _DEFAULT_STYLE = GaugeStyle.RPM;
        private static readonly float _POINT_RADIUS = 4f;
        private static readonly float _LINE_WIDTH = 3f;
        private static readonly float _DIAL_WIDTH = 2f;

        private GaugeStyle _style;
        private Point _center;

        private Paint _needlePointPaint;
        private Paint _needlePaint;
        private Paint _warningRegionPaint;
        private Paint _dialPaint;
        private Paint _valuePaint;
        private Paint _valueLabelPaint;
        private Paint _captionPaint;

        private RectF _centerPoint;
        private RectF _warningRect;
        private RectF _dialRect;

        private float _needleRadius;

        private int _labelSize;
        private int _valueSize;

        private int _warningWidth;
        private int _startCapLength;

        private string _rpmLabelStr;
        private string _gasLabelStr;
        private string _speedLabelStr;
        private string _gasUnitsLabelStr;
        private string _gasStartLabelStr;
        private string _gasEndLabelStr;

        private bool _showSpeed;
        private float _minimum;

        /// <summary>
        /// Builds the gauge view and draws it
        /// </summary>
        /// <param name="context">Context of view</param>
        /// <param name="attrs">Attribute set</param>
        public GaugeView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            GetAttributeValues(context, attrs);
            // A surface view does not draw by default; the gauge draws itself in OnDraw.
            SetWillNotDraw(false);

            // Paints are built after the attributes are read, because their text sizes and warning
            // width come from those attributes.
            var themeColor = Context.GetPrimaryAccentColor();
            var blackColor = context.GetColorExt(Resource.Color.gray_07);

            MakeNeedlePaint(blackColor);
            MakeWarningRegionPaint(themeColor);
            MakeDialPaint();
            MakeValueLabelPaint(themeColor);
            MakeValuePaint(themeColor);
            MakeCaptionPaint(blackColor);
        }

        #region init

        /// <summary>
        /// Makes the text paint for the gauge
        /// </summary>
        /// <param name="blackColor">Text color</param>
        private void MakeCaptionPaint(Color blackColor)
        {
            _captionPaint = new Paint();
            _captionPaint.Color = blackColor;
            _captionPaint.AntiAlias = true;
            _captionPaint.TextSize = _labelSize;
            _captionPaint.TextAlign = Paint.Align.Center;
        }

        /// <summary>
        /// Make the text paint for the value display
        /// </summary>
        /// <param name="themeColor">Text color</param>
        private void MakeValuePaint(Color themeColor)
        {
            _valuePaint = new Paint();
            _valuePaint.Color = themeColor;
            _valuePaint.AntiAlias = true;
            _valuePaint.TextSize = _valueSize;
            _valuePaint.TextAlign = Paint.Align.Center;
        }

        /// <summary>
        /// Makes the text paint for the value label display
        /// </summary>
        /// <param name="themeColor">Text color</param>
        private void MakeValueLabelPaint(Color themeColor)
        {
            _valueLabelPaint = new Paint();
            _valueLabelPaint.Color = themeColor;
            _valueLabelPaint.AntiAlias = true;
            _valueLabelPaint.TextSize = _labelSize;
            _valueLabelPaint.TextAlign = Paint.Align.Center;
        }

        /// <summary>
        /// Makes the paint for the dial
        /// </summary>
        private void MakeDialPaint()
        {
            _dialPaint = new Paint();
            _dialPaint.Color = Context.GetColorExt(Resource.Color.gray_05);
            _dialPaint.StrokeWidth = _DIAL_WIDTH;
            _dialPaint.AntiAlias = true;
            _dialPaint.StrokeCap = Paint.Cap.Butt;
            _dialPaint.SetStyle(Paint.Style.Stroke);
        }

        /// <summary>
        /// Makes the paint for the warning region
        /// </summary>
        /// <param name="themeColor">Color of warning region</param>
        private void MakeWarningRegionPaint(Color themeColor)
        {
            _warningRegionPaint = new Paint();
            _warningRegionPaint.Color = themeColor;
            _warningRegionPaint.StrokeWidth = _warningWidth;
            _warningRegionPaint.AntiAlias = true;
            _warningRegionPaint.StrokeCap = Paint.Cap.Butt;
            _warningRegionPaint.SetStyle(Paint.Style.Stroke);
        }

        /// <summary>
        /// Makes the paint for the needle
        /// </summary>
        /// <param name="blackColor">Color of needle</param>
        private void MakeNeedlePaint(Color blackColor)
        {
            _needlePointPaint = new Paint();
            _needlePointPaint.SetStyle(Paint.Style.Fill);
            _needlePointPaint.AntiAlias = true;
            _needlePointPaint.Color = blackColor;

            _needlePaint = new Paint();
            _needlePaint.SetStyle(Paint.Style.Stroke);
            _needlePaint.StrokeWidth = _LINE_WIDTH;
            _needlePaint.AntiAlias = true;
            _needlePaint.StrokeCap = Paint.Cap.Round;
            _needlePaint.Color = blackColor;
        }

        /// <summary>
        /// Gets the attributes for this view from XML
        /// </summary>
        /// <param name="context">App context</param>
        /// <param name="attrs">XML attributes for the view</param>
        private void GetAttributeValues(Context context, IAttributeSet attrs)
        {
            var attributeValues = context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.Gauge, 0, 0);

            GetGaugeStyle(attributeValues);

            // Read as whole numbers, so a fractional or dimension value in XML falls back to these
            // defaults.
            _diameter = attributeValues.GetInt(Resource.Styleable.Gauge_diameter, 50);
            _needleRadius = attributeValues.GetInt(Resource.Styleable.Gauge_needleRadius, 20);

            GetLabelTextSize(attributeValues);
            GetValueTextSize(attributeValues);

            GetLabelStrings(attributeValues);

            attributeValues.Recycle();
        }

        /// <summary>
        /// Gets the gauge style for the dial
        /// </summary>
        /// <param name="attributeValues">XML attributes for the view</param>
        private void GetGaugeStyle(TypedArray attributeValues)
        {
            if (attributeValues.HasValue(Resource.Styleable.Gauge_style))
            {
                var styleValue = attributeValues.GetString(Resource.Styleable.Gauge_style);

                if (styleValue != null)
                {
                    // The style arrives as a string; any value that parses is cast straight to the
                    // enum, even numbers outside its range.
                    if (!Int32.TryParse(styleValue, out var intValue))
                    {
                        _style = _DEFAULT_STYLE;
                    }
                    else
                    {
                        // A number other than 1 or 2 draws as a battery gauge, because each
                        // drawing branch treats every style it does not name that way.
                        _style = (GaugeStyle)intValue;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the labels that will be displayed on the gauge
        /// </summary>
        /// <param name="attributeValues">XML attributes for the view</param>
        private void GetLabelStrings(TypedArray attributeValues)
        {
            _rpmLabelStr = attributeValues.GetString(Resource.Styleable.Gauge_rpmLabel) ?? "-";
            _gasLabelStr = attributeValues.GetString(Resource.Styleable.Gauge_gaugeLabel) ?? "-";
            // The speed unit label is read from resources at build time, so a later change of
            // units needs a new view.
            _speedLabelStr = Resources.GetString(UnitsStringService.GetSpeedAbbreviation());

            // Temperature ignores the units attribute and picks Fahrenheit or Celsius from the
            // system settings instead.
            if (_style == GaugeStyle.Temperature)
            {
                switch (Mvx.Resolve<SystemSettings>().UnitsMode)
                {
                    case Units.ImperialUS:
                        _gasUnitsLabelStr = Context.Resources.GetString(Resource.String.gauge_degrees_fahreheit_label);
                        break;
                    default:
                        _gasUnitsLabelStr = Context.Resources.GetString(Resource.String.gauge_degrees_celsius_label);
                        break;
                }
            }
            else
            {
                _gasUnitsLabelStr = attributeValues.GetString(Resource.Styleable.Gauge_unitsLabel) ?? "-";
            }

            _gasStartLabelStr = attributeValues.GetString(Resource.Styleable.Gauge_startString) ?? "-";
            _gasEndLabelStr = attributeValues.GetString(Resource.Styleable.Gauge_endString) ?? "-";

            _warningWidth = attributeValues.GetInt(Resource.Styleable.Gauge_warningWidth, 15);
            _startCapLength = attributeValues.GetInt(Resource.Styleable.Gauge_startCapLength, 10);
        }

        /// <summary>
        /// Gets the text size for the values
        /// </summary>
        /// <param name="attributeValues">XML attributes for the view</param>
        private void GetValueTextSize(TypedArray attributeValues)
        {
            var valueSizeString = attributeValues.GetString(Resource.Styleable.Gauge_valueTextSize);
            _valueSize = 30;

            if (valueSizeString != null)
            {
                // A trailing "px" is removed so "24px" parses as 24; any other unit fails to parse
                // and the default is used.
                if (valueSizeString.EndsWith("px"))
                {
                    valueSizeString = valueSizeString.Remove(valueSizeString.Length - 2, 2);
                }

                // TryParse sets the field to 0 on failure, so the default is set again here.
                if (!Int32.TryParse(valueSizeString, out _valueSize))
                {
                    _valueSize = 30;
                }
            }
        }

        /// <summary>
        /// Gets the text size for the labels that will be rendered
        /// </summary>
        /// <param name="attributeValues">XML attributes for the view</param>
        private void GetLabelTextSize(TypedArray attributeValues)
        {
            var labelSizeString = attributeValues.GetString(Resource.Styleable.Gauge_labelTextSize);
            _labelSize = 18;

            if (labelSizeString != null)
            {
                if (labelSizeString.EndsWith("px"))
                {
                    labelSizeString = labelSizeString.Remove(labelSizeString.Length - 2, 2);
                }

                // TryParse sets the field to 0 on failure, so the default is set again here.
                if (!Int32.TryParse(labelSizeString, out _labelSize))
                {
                    _labelSize = 18;
                }
            }
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the value for the speed toggle
        /// </summary>
        public bool ToggleToSpeed
        {
            get => _showSpeed;
            set
            {
                _showSpeed = value;
                PostInvalidate();
            }
        }

        /// <summary>
        /// Gets or sets the roll out for the needle
        /// </summary>
        public float RollOut
        {
            get => _rollOut;
            set
            {
                _rollOut = value;
                // Values below 1, including negatives, are raised to 1.
                if (_rollOut < 1.0)
                {
                    _rollOut = 1;
                }
                PostInvalidate();
            }
        }

        /// <summary>
        /// Gets or sets the minimum value for the gauge
        /// </summary>
        public float Minimum
        {
            get => _minimum;
            set
            {
                _minimum = value;
                // Raising the maximum by one is the only correction, so a minimum well above the
                // maximum can still leave the range empty; GetMinMaxRange covers that case.
                if (_maximum <= _minimum)
                {
                    _maximum++;
                }
                PostInvalidate();
            }
        }

        /// <summary>
        /// Gets or sets the maximum value for the gauge
        /// </summary>
        public float Maximum
        {
            get => _maximum;
            set
            {
                _maximum = value;
                if (_maximum <= _minimum)
                {
                    _maximum++;
                }
                PostInvalidate();
            }
        }

        /// <summary>
        /// Gets or sets the threshold where the warning region will be applied
        /// </summary>
        public float Threshold
        {
            get => _threshold;
            set
            {
                _threshold = value;
                PostInvalidate();
            }
        }

        public float CurrentValue
        {
            get => _currentValue;
            set
            {
                _currentValue = value;
                PostInvalidate();
            }
        }

        public bool DisplayEnabled
        {
            get => _display;
            set
            {
                _display = value;
                PostInvalidate();
            }
        }
        #endregion

        /// <summary>
        /// Centers the drawing position
        /// </summary>
        /// <param name="w">Width</param>
        /// <param name="h">Height</param>
        /// <param name="oldW">Old Width</param>
        /// <param name="oldH">Old Height</param>
        protected override void OnSizeChanged(int w, int h, int oldW, int oldH)
        {
            base.OnSizeChanged(w, h, oldW, oldH);

            // RPM dials are centred in the view, while the other styles put the pivot 25 pixels
            // above the bottom edge for their upper arc.
            if (_style == GaugeStyle.RPM)
            {
                _center = new Point((Width / 2) - 2, Height / 2);
            }
            else
            {
                _center = new Point((Width / 2), Height - 25);
            }

            _centerPoint = new RectF(_center.X - _POINT_RADIUS, _center.Y - _POINT_RADIUS, _center.X + _POINT_RADIUS, _center.Y + _POINT_RADIUS);

            // The arc rectangle is inset by half the stroke width so the stroke stays inside the
            // diameter. With diameter 50 and width 15 the offset is 17.5.
            var widthCenterOffset = (_diameter / 2f) - (_warningRegionPaint.StrokeWidth / 2);
            _warningRect = new RectF(_center.X - widthCenterOffset, _center.Y - widthCenterOffset, _center.X + widthCenterOffset, _center.Y + widthCenterOffset);
            widthCenterOffset = (_diameter / 2f) - (_dialPaint.StrokeWidth / 2);
            _dialRect = new RectF(_center.X - widthCenterOffset, _center.Y - widthCenterOffset, _center.X + widthCenterOffset, _center.Y + widthCenterOffset);
        }

        /// <summary>
        /// Draws the gauge
        /// </summary>
        /// <param name="canvas"></param>
        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            // With display off, the dial and the needle still draw, but the needle is held at the
            // start of its sweep.
            if (_display)
            {
                DrawWarningRegion(canvas);
            }

            DrawDial(canvas);
            DrawNeedle(canvas);

            if (_display)
            {
                DrawText(canvas);
            }
        }

        /// <summary>
        /// Gets the min/max range for the gauge
        /// </summary>
        /// <returns></returns>
        private float GetMinMaxRange()
        {
            // A range of 10 stands in when the bounds overlap, which avoids dividing by zero or by
            // a negative number.
            if (_maximum <= _minimum)
            {
                return 10.0f;
            }
            return _maximum - _minimum;
        }

        /// <summary>
        /// Draws text for the gauge
        /// </summary>
        /// <param name="canvas"></param>
        private void DrawText(Canvas canvas)
        {
            if (_style == GaugeStyle.RPM)
            {
                DrawRpmText(canvas);
            }
            else if (_style == GaugeStyle.Temperature)
            {
                DrawTemperatureText(canvas);
            }
            else
            {
                DrawBatteryText(canvas);
            }
        }

        /// <summary>
        /// Draws the text for the battery gauge
        /// </summary>
        /// <param name="canvas"></param>
        private void DrawBatteryText(Canvas canvas)
        {
            var valueString = _currentValue.ToString("N1");
            float width = _valuePaint.MeasureText(valueString);

            canvas.DrawText(valueString, _center.X, 22, _valuePaint);
            canvas.DrawText(_gasUnitsLabelStr, _center.X + (width / 2) + 4, 17, _valueLabelPaint);

            canvas.DrawText(_gasLabelStr, _center.X, Height - 7, _captionPaint);

            // The start and end labels sit at 30 degrees on each side, at 85% of the needle
            // radius, above the pivot.
            var angle = 30 * (Math.PI / 180);
            var betweenX = (Math.Cos(angle) * _needleRadius) * 0.85;
            var betweenY = (Math.Sin(angle) * _needleRadius) * 0.85;

            canvas.DrawText(_gasStartLabelStr, _center.X - (float)betweenX, _center.Y - (float)betweenY, _captionPaint);
            canvas.DrawText(_gasEndLabelStr, _center.X + (float)betweenX, _center.Y - (float)betweenY, _captionPaint);
        }

        /// <summary>
        /// Draws the text for the temperature gauge
        /// </summary>
        /// <param name="canvas"></param>
        private void DrawTemperatureText(Canvas canvas)
        {
            var valueString = _currentValue.ToString("N0");
            float width = _valuePaint.MeasureText(valueString);

            canvas.DrawText(valueString, _center.X, 22, _valuePaint);
            canvas.DrawText("°", _center.X + (width / 2) + 1, 17, _valueLabelPaint);
            canvas.DrawText(_gasUnitsLabelStr, _center.X + (width / 2) + 4, 17, _valueLabelPaint);

            canvas.DrawText(_gasLabelStr, _center.X, Height - 7, _captionPaint);
        }

        /// <summary>
        /// Draws the text for the RPM guage
        /// </summary>
        /// <param name="canvas"></param>
        private void DrawRpmText(Canvas canvas)
        {
            var valueString = _currentValue.ToString("N0");
            var labelString = _showSpeed ? _speedLabelStr : _rpmLabelStr;

            // The RPM text is placed to the right of the pivot, 15 pixels short of the needle
            // radius.
            var textX = _center.X + _needleRadius - 15;

            float labelWidth = _valueLabelPaint.MeasureText(_rpmLabelStr);

            canvas.DrawText(labelString, textX, _center.Y - (_labelSize / 2) - 5, _valueLabelPaint);
            canvas.DrawText(valueString, textX, _center.Y + (_valueSize / 2), _valuePaint);
        }

        /// <summary>
        /// Draws the needle on the gauge
        /// </summary>
        /// <param name="canvas"></param>
        private void DrawNeedle(Canvas canvas)
        {
            if (_style == GaugeStyle.RPM)
            {
                DrawRpmNeedle(canvas);
            }
            else
            {
                DrawGasNeedle(canvas);
            }
        }

        /// <summary>
        /// Draws the gas needle from 225 degress to 315
        /// 225 degress - 315 degrees moves in the clockwise direction
        /// </summary>
        /// <param name="canvas"></param>
        private void DrawGasNeedle(Canvas canvas)
        {
            var radius = _needleRadius;
            // Maps the value onto a 90 degree sweep. With range 0 to 100 and value 50 this gives
            // 45 degrees, or 270 degrees in total, which points straight up.
            var needleDegree = (90.0f / GetMinMaxRange()) * (_currentValue - _minimum);

            // Values below the minimum, or a hidden display, rest the needle at the start of the
            // sweep.
            if (!_display || needleDegree < 0)
            {
                needleDegree = 0;
            }
            else if (needleDegree > 90)
            {
                needleDegree = 90;
            }

            // Current value to move needle
            double needleDegreeCombined = (225.0 + needleDegree) / 180.0 * Math.PI;
            var x = radius * Math.Cos(needleDegreeCombined);
            var y = radius * Math.Sin(needleDegreeCombined);

            // Draw the oval point in the center of the needle
            canvas.DrawOval(_centerPoint, _needlePointPaint);

            // Drawing the needle
            canvas.DrawLine(_center.X, _center.Y, _center.X + (float)x, _center.Y + (float)y, _needlePaint);
        }

        /// <summary>
        /// Draws the rpm needle from 60 degress to 300
        /// 60 degress - 300 degrees moves in the clockwise direction
        /// </summary>
        /// <param name="canvas"></param>
        private void DrawRpmNeedle(Canvas canvas)
        {
            var radius = _needleRadius;
            // Maps the value onto a 240 degree sweep. With range 0 to 8000 and value 4000 this
            // gives 120 degrees, or 180 degrees in total, which points left.
            var needleDegree = (240.0f / GetMinMaxRange()) * (_currentValue - _minimum);

            if (!_display || needleDegree < 0)
            {
                needleDegree = 0;
            }
            else if (needleDegree > 240)
            {
                needleDegree = 240;
            }

            // Current value to move needle
            double needleDegreeCombined = (60.0 + needleDegree) / 180.0 * Math.PI;
            var x = radius * Math.Cos(needleDegreeCombined);
            var y = radius * Math.Sin(needleDegreeCombined);

            // Draw the oval point in the center of the needle
            canvas.DrawOval(_centerPoint, _needlePointPaint);

            // Drawing the needle
            canvas.DrawLine(_center.X, _center.Y, _center.X + (float)x, _center.Y + (float)y, _needlePaint);
        }

        /// <summary>
        /// Draws the warning region for the gauge
        /// </summary>
        /// <param name="canvas"></param>
        private void DrawWarningRegion(Canvas canvas)
        {
            if (_style == GaugeStyle.RPM)
            {
                DrawRpmWarningRegion(canvas);
            }
            else if (_style == GaugeStyle.Temperature)
            {
                DrawTemperatureWarningRegion(canvas);
            }
            else
            {
                DrawGasWarningRegion(canvas);
            }
        }

        /// <summary>
        /// Draws the warning region for the battery gauge
        /// </summary>
        /// <param name="canvas"></param>
        private void DrawGasWarningRegion(Canvas canvas)
        {
            var start = 225;
            var max = 90.0f;
            // The battery warning zone runs from the start of the arc up to the threshold, marking
            // the low end.
            var sweep = (max / GetMinMaxRange()) * (_threshold - _minimum);

            // Nothing is drawn when the threshold lies below the minimum or at or above the
            // maximum.
            if (sweep >= 0.0f && sweep < max)
            {
                canvas.DrawArc(_warningRect, start, sweep, false, _warningRegionPaint);
            }
        }

        /// <summary>
        /// Draws the warning region for the temperature gauge
        /// </summary>
        /// <param name="canvas"></param>
        private void DrawTemperatureWarningRegion(Canvas canvas)
        {
            var start = 225;
            var max = 90.0f;
            // Temperature and RPM warning zones run from the threshold to the end of the arc,
            // marking the high end.
            var offset = (max / GetMinMaxRange()) * (_threshold - _minimum);
            var sweep = max - offset;

            // If the threshold is at or below the minimum the sweep fills the whole arc and is
            // skipped; above the maximum it turns negative and is skipped too.
            if (sweep >= 0.0f && sweep < max)
            {
                canvas.DrawArc(_warningRect, start + offset, sweep, false, _warningRegionPaint);
            }
        }

        /// <summary>
        /// Draws warning region for the RPM gauge
        /// </summary>
        /// <param name="canvas"></param>
        private void DrawRpmWarningRegion(Canvas canvas)
        {
            var start = 60;
            var max = 240.0f;
            var offset = (max / GetMinMaxRange()) * (_threshold - _minimum);
            var sweep = max - offset;

            if (sweep >= 0.0f && sweep < max)
            {
                canvas.DrawArc(_warningRect, start + offset, sweep, false, _warningRegionPaint);
            }
        }

        /// <summary>
        /// Draws the dial (for each guage style)
        /// </summary>
        /// <param name="canvas"></param>
        private void DrawDial(Canvas canvas)
        {
            if (
                _style == GaugeStyle.RPM
            )
            {
                DrawRpmDial(canvas);
            }
            else
            {
                DrawGasDial(canvas);
            }
        }

        /// <summary>
        /// Draws the dial for the battery gauge
        /// </summary>
        /// <param name="canvas"></param>
        private void DrawGasDial(Canvas canvas)
        {
            canvas.DrawArc(_dialRect, 225, 90, false, _dialPaint);

            // The end caps are short radial ticks, _startCapLength long, that end on the outer
            // radius at the start angle of the arc.
            var angle = 225.0 * (Math.PI / 180);

            var autoRadius = _diameter / 2.0f;
            float cosVal = (float)Math.Cos(angle);
            float sinVal = (float)Math.Sin(angle);
            float autoEndY = autoRadius * sinVal;
            float autoEndX = autoRadius * cosVal;
            float mStartCapRadius = autoRadius - _startCapLength;
            float startCapEndY = mStartCapRadius * sinVal;
            float startCapEndX = mStartCapRadius * cosVal;

            canvas.DrawLine(_center.X + startCapEndX, _center.Y + startCapEndY, _center.X + autoEndX, _center.Y + autoEndY, _dialPaint);
            // Negating x mirrors the cap from 225 degrees to 315 degrees, the far end of the arc.
            canvas.DrawLine(_center.X - startCapEndX, _center.Y + startCapEndY, _center.X - autoEndX, _center.Y + autoEndY, _dialPaint);
        }

        /// <summary>
        /// Draws the dial for the RPM gauge
        /// </summary>
        /// <param name="canvas"></param>
        private void DrawRpmDial(Canvas canvas)
        {
            canvas.DrawArc(_dialRect, 60, 240, false, _dialPaint);

            var angle = 60.0 * (Math.PI / 180);

            var autoRadius = _diameter / 2.0f;
            float cosVal = (float)Math.Cos(angle);
            float sinVal = (float)Math.Sin(angle);
            float autoEndY = autoRadius * sinVal;
            float autoEndX = autoRadius * cosVal;
            float mStartCapRadius = autoRadius - _startCapLength;
            float startCapEndY = mStartCapRadius * sinVal;
            float startCapEndX = mStartCapRadius * cosVal;

            // Only the start of the RPM arc at 60 degrees gets a cap.
            canvas.DrawLine(_center.X + startCapEndX, _center.Y + startCapEndY, _center.X + autoEndX, _center.Y + autoEndY, _dialPaint);
        }

        /// <summary>
        /// Gauge types
        /// </summary>
        private enum GaugeStyle
        {
            Battery = 0,
            RPM = 1,
            Temperature = 2,
        }
    }
}
