/*
 * Plots a two-part curve in a box inset by a 4-pixel margin. It draws a grey frame with a vertical
 * marker at the current percent, light grey centre axes, and two accent-coloured quadratic curves.
 * The curves run from the centre to the top-right and bottom-left corners. The positive and
 * negative expo values each bend one half by moving its control point. Setters store the value and
 * call PostInvalidate. OnDraw paints outline, axes and curve in that order with one shared Paint,
 * and each step resets the colour and stroke width it needs.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Util;
using Android.Views;
using PritaRen.UI.Common;
using System;

namespace PritaRen.UI.Views
{
    public class ServoCurveGraph : View
    {
        private const int _MARGIN = 4;

        private Paint _paint;
        private int _posXPercentExpo;
        private int _negXPercentExpo;
        private int _currentPercent;

        public ServoCurveGraph(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            SetupPaintObjects();
        }

        private void SetupPaintObjects()
        {
            _paint = new Paint(PaintFlags.AntiAlias | PaintFlags.Dither)
            {
                TextSize = 17
            };
        }

        public int PosXPercentExpo
        {
            get { return _posXPercentExpo; }
            set
            {
                _posXPercentExpo = value;
                PostInvalidate();
            }
        }
        public int NegXPercentExpo
        {
            get { return _negXPercentExpo; }
            set
            {
                _negXPercentExpo = value;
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

        protected override void OnDraw(Canvas canvas)
        {
            DrawOutline(canvas);
            DrawAxes(canvas);
            DrawCurve(canvas);
            
        }

        private void DrawOutline(Canvas canvas)
        {
            _paint.Color = Context.GetColorExt(Resource.Color.ninetypercentgrey);
            _paint.StrokeWidth = 1;

            // Maps CurrentPercent -100..100 across the inner width. With Width 208, 0 gives 0.5 *
            // 200 + 4 = 104 (the centre) and 100 gives 204, the right frame edge.
            int markerXPosition = (int)Math.Round(((CurrentPercent + 100) / 200.0) * (Width - (_MARGIN * 2))) + _MARGIN;

            canvas.DrawLine(markerXPosition, _MARGIN, markerXPosition, Height - _MARGIN, _paint);
            canvas.DrawLine(_MARGIN, _MARGIN, Width - _MARGIN, _MARGIN, _paint);
            canvas.DrawLine(Width - _MARGIN, _MARGIN, Width - _MARGIN, Height - _MARGIN, _paint);
            canvas.DrawLine(Width - _MARGIN, Height - _MARGIN, _MARGIN, Height - _MARGIN, _paint);
            canvas.DrawLine(_MARGIN, Height - _MARGIN, _MARGIN, _MARGIN, _paint);
        }

        private void DrawAxes(Canvas canvas)
        {
            _paint.Color = Context.GetColorExt(Resource.Color.ninetypercentlightgrey);
            _paint.StrokeWidth = 1;

            int middleX = Width / 2;
            int middleY = Height / 2;

            canvas.DrawLine(middleX, _MARGIN, middleX, Height - _MARGIN, _paint);
            canvas.DrawLine(_MARGIN, middleY, Width - _MARGIN, middleY, _paint);
        }

        private void DrawCurve(Canvas canvas)
        {
            float middleX = Width / 2f;
            // These are half the distance from centre to the margin and serve as the base offset
            // for the curve control points.
            float controlOffsetX = (middleX - _MARGIN) / 2;
            float middleY = Height / 2f;
            float controlOffsetY = (middleY - _MARGIN) / 2;

            //expo affects direction
            float multiplePosXPercentExpo = -PosXPercentExpo / 100f;

            // Both control-point coordinates shift by the same amount. With Width 208 and Height
            // 108, middle is (104, 54), controlOffsetX is 50 and controlOffsetY is 25. At 0 expo
            // the point is (154, 29), the midpoint of the straight line to the corner (204, 4), so
            // the curve is straight. An expo of 50 gives upperAngleX -25 and moves the point to
            // (179, 54), bending the curve.
            float upperAngleX = multiplePosXPercentExpo * controlOffsetX;
            float controlPoint1X = middleX + controlOffsetX - upperAngleX;
            float controlPoint1Y = middleY - controlOffsetY - upperAngleX;

            Path upperCurve = new Path();
            upperCurve.MoveTo(middleX, middleY);
            upperCurve.QuadTo(controlPoint1X, controlPoint1Y, Width - _MARGIN, _MARGIN);

            float multipleNegXPercentExpo = -NegXPercentExpo / 100f;

            // The lower half adds lowerAngleX where the upper half subtracts, so its control point
            // moves opposite to the upper one. Equal expo values therefore give a curve that is
            // point-symmetric through the centre.
            float lowerAngleX = multipleNegXPercentExpo * controlOffsetX;
            float controlPoint2X = middleX - controlOffsetX + lowerAngleX;
            float controlPoint2Y = middleY + controlOffsetY + lowerAngleX;

            Path lowerCurve = new Path();
            lowerCurve.MoveTo(middleX, middleY);
            lowerCurve.QuadTo(controlPoint2X, controlPoint2Y, _MARGIN, Height - _MARGIN);

            _paint.Color = Context.GetPrimaryAccentColor();
            _paint.StrokeWidth = 3;

            // Stroke style keeps the paths from being filled. The style is then switched to
            // FillAndStroke for the three 3-pixel dots at the centre and the two end corners.
            _paint.SetStyle(Paint.Style.Stroke);
            canvas.DrawPath(upperCurve, _paint);
            canvas.DrawPath(lowerCurve, _paint);

            _paint.SetStyle(Paint.Style.FillAndStroke);
            canvas.DrawCircle(middleX, middleY, 3, _paint);
            canvas.DrawCircle(Width - _MARGIN, _MARGIN, 3, _paint);
            canvas.DrawCircle(_MARGIN, Height - _MARGIN, 3, _paint);
        }
    }
}
