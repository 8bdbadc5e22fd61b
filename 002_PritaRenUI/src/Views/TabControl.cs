/*
 * Draws a row of tab images loaded from drawable resources, each overlapping the previous image by
 * 26 px with divider images between, tints the selected tab with the accent colour, writes a label
 * on each and shades the top and bottom edges with a gradient. TabsCount comes from the tabsCount
 * XML attribute, default 2, and picks which drawables are loaded; OnDraw reloads them whenever the
 * count has changed. A confirmed single tap picks a tab by splitting the width evenly and sets
 * SelectedIndex, which redraws and raises SelectedIndexChanged.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using ArgumentException = System.ArgumentException;

namespace PritaRen.UI.Views
{
    public class TabControl : View
    {
        /// <summary>
        /// Label baseline sits this far above the lower gradient strip.
        /// </summary>
        private const int _TEXT_BASELINE = 16;
        private const int _OVERLAP = 26;
        /// <summary>
        /// Height of each gradient strip; tabs and dividers are inset by it top and bottom.
        /// </summary>
        private const int _GRADIENT_HEIGHT = 6;

        private Color _accentColor, _defaultColor;

        private Paint _paint;
        private Drawable _divider, _gradient;
        private int _selected;
        private GestureDetector _touch;
        /// <summary>
        /// Its count is compared with TabsCount to decide when to reload.
        /// </summary>
        private readonly List<Drawable> _tabs = new List<Drawable>();

        #region Constructor and startup code

        public TabControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            GetAttributeValues(context, attrs);
            SetupPaintObjects();
            SetupTapGestureDetector(context);
        }

        void GetAttributeValues(Context context, IAttributeSet attrs)
        {
            var attributeValues = context.Theme.ObtainStyledAttributes(attrs,
                Resource.Styleable.TabControl, 0, 0);
            // Read once at construction; later TabsCount assignments are picked up at the next
            // draw.
            TabsCount = attributeValues.GetInt(Resource.Styleable.TabControl_tabsCount, 2);
            attributeValues.Recycle();
        }

        void SetupPaintObjects()
        {
            _paint = new Paint
            {
                AntiAlias = true,
                Dither = true,
                TextSize = 19,
                TextAlign = Paint.Align.Center,
                Color = Color.White,
            };

            _divider = Resources.GetDrawable(Resource.Drawable.tab_divider, null);
            _gradient = Resources.GetDrawable(Resource.Drawable.gradient_up, null);

            _accentColor = Context.GetPrimaryAccentColor();
            _defaultColor = Context.GetColorExt(Resource.Color.colorDarkerBackground);

            SetupTabDrawables();
        }

        void SetupTabDrawables()
        {
            // Counts other than 2 and 3 load a single tab drawable.
            if (_tabs.Count != TabsCount)
            {
                _tabs.Clear();
                if (TabsCount == 2)
                {
                    _tabs.Add(Resources.GetDrawable(Resource.Drawable.tab_left, null));
                    _tabs.Add(Resources.GetDrawable(Resource.Drawable.tab_right, null));
                }
                else if (TabsCount == 3)
                {
                    _tabs.Add(Resources.GetDrawable(Resource.Drawable.tab_left_solo, null));
                    _tabs.Add(Resources.GetDrawable(Resource.Drawable.tab_center, null));
                    _tabs.Add(Resources.GetDrawable(Resource.Drawable.tab_right_solo, null));
                }
                else
                {
                    _tabs.Add(Resources.GetDrawable(Resource.Drawable.tab_left, null));
                }
            }
        }

        private void SetupTapGestureDetector(Context context)
        {
            _touch = new GestureDetector(context, new TouchListener());
            _touch.SingleTapConfirmed += OnSingleTap;
        }
        #endregion

        #region Public properties

        /// <summary>
        /// Setting it does not redraw by itself.
        /// </summary>
        public int TabsCount { get; set; }

        /// <summary>
        /// Must have an entry for every drawn tab before the first draw, or GetLabelForTab throws.
        /// </summary>
        public string[] TabLabels { get; set; }

        public int SelectedIndex
        {
            get { return _selected; }
            set
            {
                // No range check, and the event fires even when the index is unchanged.
                _selected = value;
                PostInvalidate();
                SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler SelectedIndexChanged;
        #endregion

        #region Drawing

        protected override void OnDraw(Canvas canvas)
        {
            SetupTabDrawables();

            // Example: tab width 200 and divider width 40 put tab 0 at 0, the divider at 174 and
            // tab 1 at 188.
            var leftEdge = 0;
            for (var i = 0; i < _tabs.Count; i++)
            {
                var curTab = _tabs[i];
                // Draw the tab at this place
                DrawTab(canvas, leftEdge, i, curTab);
                DrawTabLabel(canvas, leftEdge, i, curTab);

                leftEdge += curTab.IntrinsicWidth - _OVERLAP;

                // If this is not the last tab, also draw a divider
                if (i + 1 < _tabs.Count)
                {
                    _divider.SetBounds(leftEdge, _GRADIENT_HEIGHT, leftEdge + _divider.IntrinsicWidth, Height - _GRADIENT_HEIGHT);
                    _divider.Draw(canvas);
                    leftEdge += _divider.IntrinsicWidth - _OVERLAP;
                }
            }

            DrawGradients(canvas);
        }

        void DrawTab(Canvas canvas, int leftEdge, int tabIndex, Drawable tab)
        {
            SetTabTint(tabIndex, tab);
            tab.SetBounds(leftEdge, _GRADIENT_HEIGHT, leftEdge + tab.IntrinsicWidth, Height - _GRADIENT_HEIGHT);
            tab.Draw(canvas);
        }

        void SetTabTint(int tabIndex, Drawable tab)
        {
            if (tabIndex == SelectedIndex)
                tab.SetTint(_accentColor);
            else
                tab.SetTint(_defaultColor);
        }

        void DrawTabLabel(Canvas canvas, int leftEdge, int tabIndex, Drawable tab)
        {
            // Centred on the tab's full image width, overlap included.
            var x = leftEdge + tab.IntrinsicWidth / 2;
            var y = Height - _TEXT_BASELINE - _GRADIENT_HEIGHT;

            var label = GetLabelForTab(tabIndex);

            canvas.DrawText(label, x, y, _paint);
        }

        string GetLabelForTab(int tabIndex)
        {
            if (TabLabels == null || TabLabels.Length <= tabIndex)
                throw new ArgumentException("No such label.");

            return TabLabels[tabIndex];
        }

        void DrawGradients(Canvas canvas)
        {
            _gradient.SetBounds(0, 0, Width, _GRADIENT_HEIGHT);
            _gradient.Draw(canvas);

            _gradient.SetBounds(0, Height - _GRADIENT_HEIGHT, Width, Height);
            canvas.Save();
            // Rotating 180 degrees about the centre of the bottom strip flips the same drawable so
            // its shading faces the other way; Save and Restore keep the rotation from affecting
            // later drawing.
            canvas.Rotate(180, Width / 2, Height - _GRADIENT_HEIGHT / 2);
            _gradient.Draw(canvas);
            canvas.Restore();
        }
        #endregion

        #region Touch handling
        public override bool OnTouchEvent(MotionEvent e)
        {
            return _touch.OnTouchEvent(e);
        }

        private void OnSingleTap(object sender, GestureDetector.SingleTapConfirmedEventArgs e)
        {
            // Hit testing splits the width evenly and ignores the drawn overlap; the pixels left
            // over by the division belong to the last tab. A TabsCount of 0 divides by zero here.
            var tapX = (int)e.Event.GetX();
            var tabWidth = Width / TabsCount;
            // Example: Width 301 with 3 tabs gives tabWidth 100; a tap at x 300 yields 3, clamped
            // to index 2.
            SelectedIndex = Math.Min(tapX / tabWidth, TabsCount - 1);
        }
        #endregion
    }
}
