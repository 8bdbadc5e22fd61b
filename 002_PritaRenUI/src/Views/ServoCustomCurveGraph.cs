/*
 * Draws and edits one half of a servo curve: the points in Points with X at or above zero, or at
 * or below zero, depending on VisibleArea, mapped onto a plot where X runs from 0 to ±100 across
 * the width. OnDraw and the tap handler both go through CalculateCanvasPoints, which orders the
 * visible points by distance from X zero and turns them into pixels, so a point's number is its
 * index in that order, negated on the negative side. A tap either selects the nearest dot or
 * inserts a midpoint between the dots around it. SetSelectedPoint then works out the editable X
 * and Y limits and raises every Selected change event. SelectedX and SelectedY writes go straight
 * into the Point instances held in Points.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;
using PritaRen.Core.Models;
using PritaRen.UI.Dialogs;
using Console = System.Console;
using Exception = System.Exception;
using Object = Java.Lang.Object;
using Point = PritaRen.Core.Models.Point;
using String = System.String;

namespace PritaRen.UI.Views
{
    public class ServoCustomCurveGraph : View
    {
        #region Fields

        /// <summary>
        /// Pixel insets around the plot; LeftEdge, RightEdge, TopEdge and BottomEdge are derived
        /// from these two.
        /// </summary>
        private const int _X_MARGIN = 40;
        private const int _Y_MARGIN = 25;
        private const int _DOT_RADIUS = 13;
        /// <summary>
        /// Used three ways: as the baseline drop that centres dot numbers, as the size reduction
        /// for the Neutral label, and as that label's horizontal offset.
        /// </summary>
        private const int _TEXT_OFC = 7;
        private const int _MAX_VAL = 100;
        /// <summary>
        /// Minimum X gap kept between a point and its neighbours; two points need twice this gap
        /// before a new point can go between them.
        /// </summary>
        private const int _POINT_X_MARGIN = 10;
        /// <summary>
        /// Counts every point in Points, on both sides of zero, not only the visible ones.
        /// </summary>
        private const int _MAX_POINTS = 7;

        /// <summary>
        /// _axesPaint is shared: it strokes the zero edges and X axis, draws the Neutral label and
        /// dot numbers, and fills the selected dot, so any temporary change to it has to be undone.
        /// </summary>
        private Paint _axesPaint;
        private Paint _outlinePaint;
        private Paint _curvePaint;

        private GestureDetector _touch;
        /// <summary>
        /// Holds the same Point instance as Points, so editing it edits the curve data; null until
        /// SetSelectedPoint first runs.
        /// </summary>
        private Point _selectedPoint;
        private bool _showNegQuad;
        private CurveShape _shape;

        /// <summary>
        /// Signed percentage; the marker line is drawn only when the value is nonzero and on the
        /// visible side.
        /// </summary>
        private int _currentPercent = 50;

        #endregion



        #region Constructors and startup code

        public ServoCustomCurveGraph(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            SetupPaintObjects();
            SetupTapGestureDetector(context);
        }

        private void SetupPaintObjects()
        {
            _outlinePaint = CreatePaint(Context.GetColorExt(Resource.Color.color_outline), 2);
            _axesPaint = CreatePaint(Context.GetColorExt(Resource.Color.color_axis_line), 4);
            _curvePaint = CreatePaint(Context.GetPrimaryAccentColor(), 7);
        }

        private Paint CreatePaint(Color color, float strokeWidth)
        {
            return new Paint
            {
                Color = color,
                StrokeWidth = strokeWidth,
                TextSize = 21,
                TextAlign = Paint.Align.Center,
                AntiAlias = true,
                Dither = true,
            };
        }

        private void SetupTapGestureDetector(Context context)
        {
            _touch = new GestureDetector(context, new TouchListener());
            _touch.SingleTapConfirmed += OnSingleTap;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Needs at least one point on the visible side before the view is drawn or tapped, because
        /// CalculateCanvasPoints takes First() of the visible points.
        /// </summary>
        public ObservableCollection<Point> Points { get; set; }

        public int CurrentPercent
        {
            get { return _currentPercent; }
            set
            {
                _currentPercent = value;
                PostInvalidate();
            }
        }

        public Quadrant VisibleArea
        {
            get { return _showNegQuad ? Quadrant.NegativeAndZero : Quadrant.ZeroAndPositive; }
            set
            {
                _showNegQuad = value == Quadrant.NegativeAndZero;

                // The old selection may lie on the now hidden side, so point 0 of the new side is
                // selected; with no prior selection nothing is selected.
                if (_selectedPoint != null)
                    SetSelectedPoint(0);

                PostInvalidate();
            }
        }


        /// <summary>
        /// X 0, 100 and -100 count as required: SetSelectedPoint pins their X range to their own X
        /// and DeleteSelectedPoint keeps them. Needs a selected point to read.
        /// </summary>
        public bool SelectedPointIsRequired => _selectedPoint.X == 0 || _selectedPoint.X == _MAX_VAL || _selectedPoint.X == -_MAX_VAL;

        public CurveShape CurveShape
        {
            get { return _shape; }
            set
            {
                _shape = value;
                PostInvalidate();
            }
        }

        /// <summary>
        /// Signed: 0 is the point at or nearest X zero, then 1, 2 outward on the positive side or
        /// -1, -2 on the negative side. Stays 0 until set, so dot 0 is highlighted before any
        /// selection.
        /// </summary>
        public int SelectedPointNum { get; private set; }

        public int SelectedX
        {
            get { return _selectedPoint?.X ?? 0; }
            // No range check and no change event here; SelectedMinX and SelectedMaxX give the
            // allowed span.
            set
            {
                if (_selectedPoint != null)
                {
                    _selectedPoint.X = value;
                    PostInvalidate();
                }
            }
        }

        public int SelectedMinX { get; private set; }

        public int SelectedMaxX { get; private set; }

        public int SelectedY
        {
            get { return _selectedPoint?.Y ?? 0; }
            set
            {
                if (_selectedPoint != null)
                {
                    _selectedPoint.Y = value;
                    PostInvalidate();
                }
            }
        }

        public int SelectedMinY { get; private set; }

        public int SelectedMaxY { get; private set; }

        #endregion

        #region Events
        public event EventHandler SelectedPointNumChanged;
        public event EventHandler SelectedXChanged;
        public event EventHandler SelectedMinXChanged;
        public event EventHandler SelectedMaxXChanged;
        public event EventHandler SelectedYChanged;
        public event EventHandler SelectedMinYChanged;
        public event EventHandler SelectedMaxYChanged;
        #endregion

        #region Onscreen Drawing

        // remember: X from where the CURVE starts, Y from where the POINTS are
        protected int LeftEdge => _X_MARGIN;
        protected int RightEdge => Width - _X_MARGIN;
        protected int TopEdge => _Y_MARGIN;
        protected int BottomEdge => Height - _Y_MARGIN;

        /// <summary>
        /// Outlines, label and marker go first so the curve and dots paint over them.
        /// </summary>
        protected override void OnDraw(Canvas canvas)
        {
            DrawAxesOutlines(canvas);
            DrawNeutralXAxisText(canvas);
            DrawCurrentPercentLine(canvas);

            var points = CalculateCanvasPoints(out int minYVal, out int yAxisLength);
            DrawXAxisLine(canvas, minYVal, yAxisLength);
            DrawCurveLine(canvas, points);
            DrawCurveDots(canvas, points);
        }

        private void DrawAxesOutlines(Canvas canvas)
        {
            canvas.DrawLine(LeftEdge, TopEdge, RightEdge, TopEdge, _outlinePaint);
            canvas.DrawLine(RightEdge, BottomEdge, LeftEdge, BottomEdge, _outlinePaint);

            // The vertical edge at X zero gets the thicker axes paint: the left edge on the
            // positive side, the right edge on the negative side, matching how
            // CalculatePointsToDraw maps X.
            var rightColor = _showNegQuad ? _axesPaint : _outlinePaint;
            canvas.DrawLine(RightEdge, BottomEdge, RightEdge, TopEdge, rightColor);

            var leftColor = !_showNegQuad ? _axesPaint : _outlinePaint;
            canvas.DrawLine(LeftEdge, BottomEdge, LeftEdge, TopEdge, leftColor);
        }

        private void DrawNeutralXAxisText(Canvas canvas)
        {
            // Placed in the margin beside the zero edge (27 px from the left, or Width - 13),
            // centred vertically and rotated to read bottom to top.
            var x = (_showNegQuad ? Width - 20 : 20) + _TEXT_OFC;
            var y = Height / 2;

            canvas.Save();
            canvas.Rotate(-90, x, y);

            // Shrunk by 7 only for this label and restored right after, since dot numbers use the
            // same paint.
            _axesPaint.TextSize -= _TEXT_OFC;
            canvas.DrawText("Neutral", x, y, _axesPaint);
            _axesPaint.TextSize += _TEXT_OFC;

            canvas.Restore();
        }

        private void DrawXAxisLine(Canvas canvas, int minYVal, int yAxisLength)
        {
            // Vertical fraction of Y zero, the same mapping CalculatePointsToDraw applies to Y =
            // 0: minYVal -20 and length 120 on the positive side give 1 - 20/120, about 0.83 of
            // the height below TopEdge; minYVal 20 on the negative side gives 20/120, about 0.17.
            var xPercentage = -(double)(-minYVal) / yAxisLength;

            if (!_showNegQuad)
                xPercentage = 1 + xPercentage;

            var xZeroPos = (int)System.Math.Round(xPercentage * (BottomEdge - TopEdge)) + TopEdge;

            canvas.DrawLine(LeftEdge, xZeroPos, RightEdge, xZeroPos, _axesPaint);
        }

        private void DrawCurrentPercentLine(Canvas canvas)
        {
            if (!_showNegQuad && CurrentPercent > 0 ||
                _showNegQuad && CurrentPercent < 0)
            {
                // Example: 50 on the positive side gives 0.5, the middle; -25 on the negative side
                // gives 1 - 0.25 = 0.75 of the width from LeftEdge.
                var xPercentage = CurrentPercent / (double)_MAX_VAL;

                if (_showNegQuad)
                    xPercentage = 1 + xPercentage;

                var xValPos = (int)System.Math.Round(xPercentage * (RightEdge - LeftEdge)) + LeftEdge;
                canvas.DrawLine(xValPos, TopEdge, xValPos, BottomEdge, _outlinePaint);
            }
        }

        private List<Point> CalculateCanvasPoints(out int minYVal, out int yAxisLength)
        {
            // Sorted by distance from X zero, so First is the point at or nearest zero; this
            // throws if no point is on the visible side.
            var pointsOnAxis = GetPointsOnAxis();

            var minYValAxis = pointsOnAxis.First().Y;
            // The span covers 100 units plus any overshoot of the zero-end point's Y past zero.
            // Example: that Y at -20 on the positive side gives minYVal -20 and yAxisLength 120,
            // so Y -20 lands on BottomEdge and 100 on TopEdge.
            minYVal = _showNegQuad ? System.Math.Max(0, minYValAxis) : System.Math.Min(0, minYValAxis);
            yAxisLength = _MAX_VAL + System.Math.Abs(minYVal);

            return CalculatePointsToDraw(minYVal, yAxisLength, pointsOnAxis);
        }

        private List<Point> GetPointsOnAxis()
        {
            // Points with X zero belong to both sides; ordering by |X| makes index 0 the point at
            // or nearest zero on either side.
            return Points
                .Where(p => _showNegQuad ? p.X <= 0 : p.X >= 0)
                .OrderBy(p => _showNegQuad ? -p.X : p.X)
                .ToList();
        }

        private List<Point> CalculatePointsToDraw(int minYVal, int yAxisLength, List<Point> pointsOnAxis)
        {
            // Pre-sized so each index lines up with pointsOnAxis; every slot is overwritten below.
            var pointsToDraw = Enumerable.Range(0, pointsOnAxis.Count).Select(x => new Point()).ToList();

            for (int i = 0; i < pointsOnAxis.Count; ++i)
            {
                var point = pointsOnAxis[i];
                var xPercentage = point.X / (double)_MAX_VAL;
                var yPercentage = -(double)(point.Y - minYVal) / yAxisLength;

                // Positive side: X 0 maps to LeftEdge and larger Y is higher. Negative side: X
                // -100 maps to LeftEdge and 0 to RightEdge. Example, positive side, minYVal -20:
                // point (50, 40) gives x 0.5 of the width and y 1 - 60/120 = 0.5 of the height.
                if (_showNegQuad)
                    xPercentage = 1 + xPercentage;
                else
                    yPercentage = 1 + yPercentage;

                var x = (int)System.Math.Round(xPercentage * (RightEdge - LeftEdge)) + LeftEdge;
                var y = (int)System.Math.Round(yPercentage * (BottomEdge - TopEdge)) + TopEdge;

                pointsToDraw[i] = new Point(x, y);
            }

            return pointsToDraw;
        }

        private void DrawCurveLine(Canvas canvas, List<Point> pointsToDraw)
        {
            // Stroke only so the path is not filled; FillAndStroke is put back afterwards because
            // DrawCurveDots fills dots with this paint.
            _curvePaint.SetStyle(Paint.Style.Stroke);

            // Smoothing needs a neighbour on each side of an interior point, so one or two points
            // are joined with straight lines.
            if (CurveShape == CurveShape.Straight || pointsToDraw.Count < 3)
                DrawLinearCurveLine(canvas, pointsToDraw);
            else
                DrawRoundedCurveLine(canvas, pointsToDraw);

            _curvePaint.SetStyle(Paint.Style.FillAndStroke);
        }

        private void DrawLinearCurveLine(Canvas canvas, List<Point> pointsToDraw)
        {
            var path = new Path();

            for (var i = 0; i < pointsToDraw.Count; i++)
            {
                var point = pointsToDraw[i];

                if (i == 0)
                    path.MoveTo(point.X, point.Y);
                else
                    path.LineTo(point.X, point.Y);
            }

            canvas.DrawPath(path, _curvePaint);
        }

        private void DrawRoundedCurveLine(Canvas canvas, List<Point> pointsToDraw)
        {
            var path = new Path();
            path.MoveTo(pointsToDraw[0].X, pointsToDraw[0].Y);

            // Each pass draws the span from point i+1 to i+2 from a window of up to four points,
            // and the first pass also draws 0 to 1. Example, 4 points: pass 0 draws 0→1 and 1→2
            // (cubic), pass 1 draws 2→3 (quadratic).
            for (int i = 0; i + 2 < pointsToDraw.Count; ++i)
            {
                var curPoints = pointsToDraw.Skip(i).Take(4).ToList();

                if (i == 0) DrawCurveSegment(canvas, path, curPoints, true);
                DrawCurveSegment(canvas, path, curPoints, false);
            }

            canvas.DrawPath(path, _curvePaint);
        }

        /// <summary>
        /// Control points give an interior point a tangent taken from its neighbours: the Y offset
        /// is an eighth of (next Y - previous Y) and the X offset a quarter of one neighbouring X
        /// gap, set before the point on the incoming span and after it on the outgoing one.
        /// </summary>
        private void DrawCurveSegment(Canvas canvas, Path path, List<Point> points, bool drawLeft)
        {
            if (drawLeft)
            {
                // Example: points (0,100), (100,50), (200,0) give this anchor at (100 - 25, 50 +
                // 12.5) = (75, 62.5).
                var anchor = new PointF(points[1].X - (points[2].X - points[1].X) / 4f,
                    points[1].Y - (points[2].Y - points[1].Y) / 8f - (points[1].Y - points[0].Y) / 8f);
                path.QuadTo(anchor.X, anchor.Y, points[1].X, points[1].Y);
            }
            else
            {
                var anchor = new PointF(points[1].X + (points[1].X - points[0].X) / 4f,
                    points[1].Y + (points[1].Y - points[0].Y) / 8f + (points[2].Y - points[1].Y) / 8f);

                // Only the last window holds three points, so the final span has one control point
                // and uses a quadratic curve.
                if (points.Count < 4)
                {
                    path.QuadTo(anchor.X, anchor.Y, points[2].X, points[2].Y);
                }
                else
                {
                    // Mirrors in Y the outgoing anchor the next pass builds at points[2].
                    var anchor2 = new PointF(points[2].X - (points[3].X - points[2].X) / 4f,
                        points[2].Y - (points[3].Y - points[2].Y) / 8f - (points[2].Y - points[1].Y) / 8f);

                    path.CubicTo(anchor.X, anchor.Y, anchor2.X, anchor2.Y, points[2].X, points[2].Y);
                }
            }
        }

        private void DrawCurveDots(Canvas canvas, List<Point> pointsToDraw)
        {
            // The selected dot is drawn again after the loop with swapped paints so it sits on top
            // of its neighbours.
            Point drawLast = null;

            for (var ctr = 0; ctr < pointsToDraw.Count; ++ctr)
            {
                var point = pointsToDraw[ctr];
                var pointNum = _showNegQuad ? -ctr : ctr;

                if (pointNum == SelectedPointNum)
                    drawLast = point;

                DrawPoint(canvas, point, pointNum, _curvePaint, _axesPaint);
            }

            if (drawLast != null)
                DrawPoint(canvas, drawLast, SelectedPointNum, _axesPaint, _outlinePaint);
        }

        private static void DrawPoint(Canvas canvas, Point point, int pointNum, Paint circlePaint, Paint textPaint)
        {
            canvas.DrawCircle(point.X, point.Y, _DOT_RADIUS, circlePaint);
            // Centre-aligned text dropped by 7 px places the number roughly in the middle of the
            // dot.
            canvas.DrawText(pointNum.ToString(), point.X, point.Y + _TEXT_OFC, textPaint);
        }

        #endregion

        #region Touch Functions

        public override bool OnTouchEvent(MotionEvent e)
        {
            return _touch.OnTouchEvent(e);
        }

        private void OnSingleTap(object sender, GestureDetector.SingleTapConfirmedEventArgs e)
        {
            var x = e.Event.GetX();
            var y = e.Event.GetY();

            // Recomputed at the current size so hit testing matches what OnDraw drew.
            var points = CalculateCanvasPoints(out _, out _);

            // PointNum follows the same signed numbering as DrawCurveDots; DistanceToX is positive
            // for dots left of the tap and negative for dots right of it.
            var pointList = points
                .Select(p => new
                {
                    Point = p,
                    PointNum = points.IndexOf(p) * (_showNegQuad ? -1 : 1),
                    DistanceToClick = System.Math.Sqrt(System.Math.Pow(x - p.X, 2) + System.Math.Pow(y - p.Y, 2)),
                    DistanceToX = x - p.X
                });

            // Nearest dot on each side of the tap horizontally; either is null when the tap lies
            // beyond the outermost dot.
            var lowerPoint = pointList
                .Where(a => a.DistanceToX > 0)
                .OrderBy(a => a.DistanceToX)
                .FirstOrDefault();

            var upperPoint = pointList
                .Where(a => a.DistanceToX < 0)
                .OrderByDescending(a => a.DistanceToX)
                .FirstOrDefault();

            var nearestClickPoint = pointList
                .OrderBy(a => a.DistanceToClick)
                .First();

            // A tap within 30 px of a dot selects it; otherwise a tap between two dots adds a
            // point there, and a tap outside them does nothing.
            if (nearestClickPoint.DistanceToClick <= 30)
                SetSelectedPoint(nearestClickPoint.PointNum);
            else if (lowerPoint != null && upperPoint != null)
                CreateNewPointBetween(lowerPoint.PointNum, upperPoint.PointNum);
        }

        private void CreateNewPointBetween(int lowerPointNum, int higherPointNum)
        {
            var pointsOnAxis = GetPointsOnAxis();
            var lowerPoint = pointsOnAxis.Skip(System.Math.Abs(lowerPointNum)).First();
            var upperPoint = pointsOnAxis.Skip(System.Math.Abs(higherPointNum)).First();

            // Example: neighbours (30, 10) and (60, 25) give (45, 17), integer division truncating
            // toward zero. Gaps under 20 are ignored without a message, and the point limit is
            // checked only after this test.
            if (System.Math.Abs(upperPoint.X - lowerPoint.X) >= _POINT_X_MARGIN * 2)
            {
                if (Points.Count >= _MAX_POINTS)
                {
                    ShowMaxPointsError();
                    return;
                }

                var newPoint = new Point((upperPoint.X + lowerPoint.X) / 2, (upperPoint.Y + lowerPoint.Y) / 2);
                // Adding raises CollectionChanged on the ObservableCollection; the redraw comes
                // from SetSelectedPoint.
                Points.Add(newPoint);

                // Positive side: the new point takes the right neighbour's old index; negative
                // side, where canvas-left is farther from zero, it takes the left neighbour's.
                // Either is its index after insertion.
                var newPointNum = _showNegQuad ? lowerPointNum : higherPointNum;
                SetSelectedPoint(newPointNum);
            }
        }

        private void ShowMaxPointsError()
        {
            var dialog = new DialogYesNoFragment
            {
                YesButtonText = Resource.String.action_ok,
                Message = Resource.String.error_curve_max_points,
            };

            // Needs the view's Context to be an Activity, whose FragmentManager hosts the dialog.
            dialog.Show((Context as Activity).FragmentManager, "MaxPointsError");
        }

        /// <summary>
        /// Called after taps, side changes and deletion. pointNum's absolute value indexes the
        /// visible points; First() throws past the end.
        /// </summary>
        public void SetSelectedPoint(int pointNum)
        {
            var pointsOnAxis = GetPointsOnAxis();
            _selectedPoint = pointsOnAxis.Skip(System.Math.Abs(pointNum)).First();

            SelectedPointNum = pointNum;
            // Y may span ±100 at X zero, 0..100 above zero and -100..0 below it.
            SelectedMinY = -_MAX_VAL;
            SelectedMaxY = _MAX_VAL;

            if (_selectedPoint.X > 0)
                SelectedMinY = 0;
            else if (_selectedPoint.X < 0)
                SelectedMaxY = 0;

            if (!SelectedPointIsRequired)
            {
                // Neighbours by data X bound SelectedMaxX and SelectedMinX 10 units inside each.
                // Example: neighbours at 20 and 60 allow X from 30 to 50.
                var lowerPoint =
                    pointsOnAxis
                        .Where(p => p.X > _selectedPoint.X)
                        .OrderBy(p => p.X)
                        .FirstOrDefault();

                SelectedMaxX = (lowerPoint?.X ?? _MAX_VAL) - _POINT_X_MARGIN;

                var higherPoint =
                    pointsOnAxis.Where(p => p.X < _selectedPoint.X)
                        .OrderByDescending(p => p.X)
                        .FirstOrDefault();

                SelectedMinX = (higherPoint?.X ?? _MAX_VAL) + _POINT_X_MARGIN;
            }
            else
            {
                SelectedMinX = _selectedPoint.X;
                SelectedMaxX = _selectedPoint.X;
            }

            // Every Selected event fires whether or not its value changed; Invalidate is the
            // UI-thread redraw call.
            FirePropertyChangedEvents();
            Invalidate();
        }

        void FirePropertyChangedEvents()
        {
            SelectedPointNumChanged?.Invoke(this, EventArgs.Empty);
            SelectedMinXChanged?.Invoke(this, EventArgs.Empty);
            SelectedMaxXChanged?.Invoke(this, EventArgs.Empty);
            SelectedMinYChanged?.Invoke(this, EventArgs.Empty);
            SelectedMaxYChanged?.Invoke(this, EventArgs.Empty);
            SelectedXChanged?.Invoke(this, EventArgs.Empty);
            SelectedYChanged?.Invoke(this, EventArgs.Empty);
        }

        internal void DeleteSelectedPoint()
        {
            // Required points are kept; either way selection moves to point 0 of the visible side.
            if (!SelectedPointIsRequired)
                Points.Remove(_selectedPoint);

            SetSelectedPoint(0);
        }
        #endregion
    }
}
