// Stand-in for Android.Views (+ .InputMethods): views keep their state and raise their events; windows,
// touch events, gestures, and the layout inflater that builds view trees from the app's layouts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    [Flags]
    public enum StatusBarVisibility { Visible = 0, Hidden = 1 }

    [Flags]
    public enum SystemUiFlags
    {
        Visible = 0, LowProfile = 1, HideNavigation = 2, Fullscreen = 4, LayoutStable = 256, LayoutHideNavigation = 512,
        LayoutFullscreen = 1024, Immersive = 2048, ImmersiveSticky = 4096
    }

    [Flags]
    public enum GravityFlags { NoGravity = 0, CenterHorizontal = 1, Left = 3, Right = 5, CenterVertical = 16, Center = 17, Top = 48, Bottom = 80 }

    public enum FocusSearchDirection { Backward = 1, Forward = 2, Left = 17, Up = 33, Right = 66, Down = 130 }

    public enum Keycode { Back = 4, Enter = 66 }

    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3 }

    [Flags]
    public enum WindowManagerFlags { KeepScreenOn = 128, NotFocusable = 8, Fullscreen = 1024 }

    public enum WindowFeatures { NoTitle = 1 }

    [Flags]
    public enum SoftInput { StateUnspecified = 0, StateAlwaysHidden = 3 }

    public interface IViewParent
    {
        void RequestDisallowInterceptTouchEvent(bool disallowIntercept);
    }

    public class View : Java.Lang.Object
    {
        private ViewStates _visibility;
        private int _width, _height;
        internal IAttributeSet Attributes;
        internal bool Attached, Focused, WillNotDraw;
        private IOnSystemUiVisibilityChangeListener _systemUiListener;

        public View(Context context) { Context = context; }

        public View(Context context, IAttributeSet attrs) : this(context)
        {
            Attributes = attrs;
            if (attrs == null) return;
            var id = attrs.GetAttributeValue(XmlAttributes.Android, "id");
            if (id != null) Id = AndroidHost.Resources.Table.Id("id", id.Substring(id.IndexOf('/') + 1));
            var visibility = attrs.GetAttributeValue(XmlAttributes.Android, "visibility");
            if (visibility != null) _visibility = (ViewStates)Enum.Parse(typeof(ViewStates), visibility, true);
            Enabled = attrs.GetAttributeValue(XmlAttributes.Android, "enabled") != "false";
            var background = attrs.GetAttributeValue(XmlAttributes.Android, "background");
            // A background that is not a #color gives an empty Drawable here, unlike Android,
            // which loads the drawable resource.
            if (background != null) Background = background.StartsWith("#") ? new ColorDrawable(Color.ParseColor(background)) : new Drawable();
        }

        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
        public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs) { }

        public Context Context { get; }
        public Resources Resources => Context.Resources;
        public int Id { get; set; }
        public Java.Lang.Object Tag { get; set; }
        public virtual bool Enabled { get; set; } = true;
        public Drawable Background { get; set; }
        public float Rotation { get; set; }
        public StatusBarVisibility SystemUiVisibility { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public IViewParent Parent { get; internal set; }
        public int Width => _width;
        public int Height => _height;
        public Java.Lang.Object WindowToken => Attached ? RootView : null;

        public ViewStates Visibility
        {
            get => _visibility;
            set => _visibility = value;
        }

        public View RootView
        {
            get
            {
                var view = this;
                while (view.Parent is View parent) view = parent;
                return view;
            }
        }

        public event EventHandler Click;
        public event EventHandler<LongClickEventArgs> LongClick;
        public event EventHandler<FocusChangeEventArgs> FocusChange;

        /// <summary>Clickable: it has a click or long-click listener, or is a button (clickable by default, as on Android).</summary>
        internal bool HasClick => Click != null || LongClick != null || this is Android.Widget.Button || this is Android.Widget.ImageButton;

        public virtual View FindViewById(int id) => Id == id && id != 0 ? this : null;
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        /// <summary>What a completed tap does: a click (compound buttons toggle first).</summary>
        public virtual bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        public bool PerformLongClick()
        {
            var args = new LongClickEventArgs(true);
            LongClick?.Invoke(this, args);
            return LongClick != null && args.Handled;
        }

        public virtual bool DispatchTouchEvent(MotionEvent e) => OnTouchEvent(e);

        /// <summary>A clickable view clicks when the finger goes up on it.</summary>
        public virtual bool OnTouchEvent(MotionEvent e)
        {
            if (!Enabled) return HasClick;
            // Any Up clicks, even with no earlier Down on this view, where Android clicks only a
            // view that an earlier Down pressed; long presses are never detected from touches
            // here.
            if (e.Action == MotionEventActions.Up) return PerformClick();
            return HasClick;
        }

        public virtual bool OnKeyPreIme([GeneratedEnum] Keycode keyCode, KeyEvent e) => false;

        protected virtual void OnDraw(Canvas canvas) { }
        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh) { }
        protected virtual void OnFinishInflate() { }
        protected virtual void OnDetachedFromWindow() { }
        protected virtual void OnFocusChanged(bool gainFocus, [GeneratedEnum] FocusSearchDirection direction, Rect previouslyFocusedRect) { }

        /// <summary>A view that will not draw is not drawn: its OnDraw is not called.</summary>
        public void SetWillNotDraw(bool willNotDraw) => WillNotDraw = willNotDraw;

        internal void FinishInflate() => OnFinishInflate();
        internal void PerformDraw(Canvas canvas) => OnDraw(canvas);

        internal void SetSize(int width, int height)
        {
            if (width == _width && height == _height) return;
            int oldWidth = _width, oldHeight = _height;
            _width = width;
            _height = height;
            OnSizeChanged(width, height, oldWidth, oldHeight);
        }

        internal virtual void SetAttached(bool attached)
        {
            if (Attached && !attached) OnDetachedFromWindow();
            Attached = attached;
        }

        /// <summary>How far the content is scrolled (the screen shows a scroll view's).</summary>
        internal int ScrollX, ScrollY;

        /// <summary>
        /// Only adds to the offsets; Android's scrollBy also calls OnScrollChanged and redraws.
        /// </summary>
        public void ScrollBy(int x, int y)
        {
            ScrollX += x;
            ScrollY += y;
        }

        /// <summary>
        /// Both do nothing here, unlike Android, where they schedule a redraw that calls OnDraw.
        /// </summary>
        public void Invalidate() { }
        public void PostInvalidate() { }

        public bool Post(Action action)
        {
            Looper.MainLooper.Post(action);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            Looper.MainLooper.Post(action, delayMillis);
            return true;
        }

        public void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);
        public void SetBackgroundResource(int resid) => Background = Resources.GetDrawable(resid, null);
        /// <summary>
        /// Padding is ignored here; Android stores it and lays the content out inside it.
        /// </summary>
        public void SetPadding(int left, int top, int right, int bottom) { }

        /// <summary>
        /// The listener is stored, but this stub never calls it; Android calls it when the system
        /// bars' visibility changes.
        /// </summary>
        public void SetOnSystemUiVisibilityChangeListener(IOnSystemUiVisibilityChangeListener l) => _systemUiListener = l;

        /// <summary>
        /// Always succeeds here, while Android returns false and leaves focus unchanged for a view
        /// that is not focusable or not visible.
        /// </summary>
        public bool RequestFocus()
        {
            if (Focused) return true;
            (AndroidHost.WindowOf(this)?.Focus as View)?.ChangeFocus(false);
            var window = AndroidHost.WindowOf(this);
            if (window != null) window.Focus = this;
            ChangeFocus(true);
            return true;
        }

        public void ClearFocus()
        {
            if (!Focused) return;
            var window = AndroidHost.WindowOf(this);
            if (window != null) window.Focus = null;
            ChangeFocus(false);
        }

        private void ChangeFocus(bool focused)
        {
            Focused = focused;
            OnFocusChanged(focused, FocusSearchDirection.Forward, null);
            FocusChange?.Invoke(this, new FocusChangeEventArgs(focused));
        }

        public interface IOnSystemUiVisibilityChangeListener
        {
            void OnSystemUiVisibilityChange([GeneratedEnum] StatusBarVisibility visibility);
        }

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled) { Handled = handled; }

            public bool Handled { get; set; }
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; }

            public bool HasFocus { get; }
        }
    }

    public class ViewGroup : View, IViewParent
    {
        private readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public int ChildCount => _children.Count;
        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;
        public int IndexOfChild(View child) => _children.IndexOf(child);

        public void AddView(View child) => AddView(child, -1);
        public void AddView(View child, int index) => AddView(child, index, child.LayoutParameters ?? GenerateLayoutParams(new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent)));
        public void AddView(View child, LayoutParams @params) => AddView(child, -1, @params);

        public virtual void AddView(View child, int index, LayoutParams @params)
        {
            // Thrown as Java.Lang.Exception here, where Android throws IllegalStateException with
            // this message.
            if (child.Parent != null) throw new Java.Lang.Exception("The specified child already has a parent. You must call removeView() on the child's parent first.");
            var own = GenerateLayoutParams(@params);
            child.LayoutParameters = own.GetType().IsInstanceOfType(@params) ? @params : own;
            child.Parent = this;
            _children.Insert(index < 0 || index > _children.Count ? _children.Count : index, child);
            if (Attached) child.SetAttached(true);
            OnChildAdded(child);
        }

        internal virtual void OnChildAdded(View child) { }

        public void RemoveView(View view)
        {
            var index = _children.IndexOf(view);
            if (index >= 0) RemoveViewAt(index);
        }

        public void RemoveViewAt(int index)
        {
            var child = _children[index];
            _children.RemoveAt(index);
            child.Parent = null;
            child.SetAttached(false);
        }

        public void RemoveAllViews()
        {
            while (_children.Count > 0) RemoveViewAt(_children.Count - 1);
        }

        public override View FindViewById(int id)
        {
            var self = base.FindViewById(id);
            if (self != null) return self;
            foreach (var child in _children)
            {
                var found = child.FindViewById(id);
                if (found != null) return found;
            }
            return null;
        }

        internal override void SetAttached(bool attached)
        {
            foreach (var child in _children) child.SetAttached(attached);
            base.SetAttached(attached);
        }

        /// <summary>
        /// Does nothing here because there is no interception to turn off, unlike Android, which
        /// records the request and passes it up to the parents.
        /// </summary>
        public void RequestDisallowInterceptTouchEvent(bool disallowIntercept) { }
        /// <summary>
        /// Here it focuses the given view, while on Android it is a callback that tells the parent
        /// which child holds focus and moves no focus.
        /// </summary>
        public void RequestChildFocus(View child, View focused) => focused?.RequestFocus();

        /// <summary>The layout params this kind of group gives its children (from XML or from AddView).</summary>
        internal virtual LayoutParams GenerateLayoutParams(LayoutParams source) => new MarginLayoutParams(source);

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public LayoutParams(LayoutParams source) : this(source.Width, source.Height) { }

            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            public MarginLayoutParams(LayoutParams source) : base(source)
            {
                if (source is MarginLayoutParams m) SetMargins(m.LeftMargin, m.TopMargin, m.RightMargin, m.BottomMargin);
            }

            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left;
                TopMargin = top;
                RightMargin = right;
                BottomMargin = bottom;
            }
        }
    }

    public class SurfaceView : View
    {
        /// <summary>As on Android, a surface view will not draw until SetWillNotDraw(false).</summary>
        public SurfaceView(Context context, IAttributeSet attrs) : base(context, attrs) { SetWillNotDraw(true); }
    }

    /// <summary>Stands in the tree until inflated: then its layout takes its place (with the stub's id when it names an inflatedId).</summary>
    public sealed class ViewStub : View
    {
        public ViewStub(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Visibility = ViewStates.Gone;
        }

        public LayoutInflater LayoutInflater { get; set; }

        public View Inflate()
        {
            var parent = (ViewGroup)Parent;
            var layout = Attributes.GetAttributeValue(XmlAttributes.Android, "layout");
            var view = (LayoutInflater ?? LayoutInflater.From(Context)).Inflate(AndroidHost.Resources.Table.Id("layout", layout.Substring(layout.IndexOf('/') + 1)), parent, false);
            var inflatedId = Attributes.GetAttributeValue(XmlAttributes.Android, "inflatedId");
            if (inflatedId != null) view.Id = AndroidHost.Resources.Table.Id("id", inflatedId.Substring(inflatedId.IndexOf('/') + 1));
            var index = parent.IndexOfChild(this);
            parent.RemoveViewAt(index);
            parent.AddView(view, index, LayoutParameters);
            return view;
        }
    }

    public class MotionEvent : Java.Lang.Object
    {
        private readonly float _x, _y;

        internal MotionEvent(MotionEventActions action, float x, float y, View target)
        {
            Action = action;
            _x = x;
            _y = y;
            Target = target;
        }

        /// <summary>The view the host touches (the host does no hit testing by position); after a down, the one that took it.</summary>
        internal View Target { get; private set; }

        /// <summary>Gives the event to its view; a down that view does not take goes on to its parents, as on Android.</summary>
        internal bool Deliver()
        {
            for (; Target != null; Target = Action == MotionEventActions.Down ? Target.Parent as View : null)
                if (Target.DispatchTouchEvent(this)) return true;
            return false;
        }

        public MotionEventActions Action { get; }
        public float GetX() => _x;
        public float GetY() => _y;
    }

    public class KeyEvent : Java.Lang.Object
    {
        internal KeyEvent(Keycode keyCode) { KeyCode = keyCode; }

        public Keycode KeyCode { get; }
    }

    /// <summary>Taps from touch events: a single tap is confirmed once no second tap follows within 300 ms.</summary>
    public class GestureDetector : Java.Lang.Object
    {
        private const int DoubleTapTimeout = 300;
        private readonly SimpleOnGestureListener _listener;
        private MotionEvent _lastUp;
        private long _lastUpTime;
        private int _tapCount;

        public GestureDetector(Context context, SimpleOnGestureListener listener) { _listener = listener; }

        public event EventHandler<SingleTapConfirmedEventArgs> SingleTapConfirmed;
        public event EventHandler<DoubleTapEventArgs> DoubleTap;

        public bool OnTouchEvent(MotionEvent e)
        {
            var now = SystemClock.UptimeMillis();
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    var handled = _listener.OnDown(e);
                    // Only the time is checked here, while Android also needs the second down near
                    // the first one and calls the listener's double-tap methods; this stub calls
                    // only OnDown on the listener.
                    if (_lastUp != null && now - _lastUpTime <= DoubleTapTimeout)
                    {
                        _tapCount++;
                        _lastUp = null;
                        var args = new DoubleTapEventArgs(true, e);
                        DoubleTap?.Invoke(this, args);
                        return args.Handled || handled;
                    }
                    return handled;
                case MotionEventActions.Up:
                    _lastUp = e;
                    _lastUpTime = now;
                    var tap = ++_tapCount;
                    Looper.MainLooper.Post(() =>
                    {
                        if (tap != _tapCount || _lastUp != e) return;
                        _lastUp = null;
                        SingleTapConfirmed?.Invoke(this, new SingleTapConfirmedEventArgs(true, e));
                    }, DoubleTapTimeout);
                    return true;
                default:
                    return false;
            }
        }

        public class SimpleOnGestureListener : Java.Lang.Object
        {
            public virtual bool OnDown(MotionEvent e) => false;
        }

        public class SingleTapConfirmedEventArgs : EventArgs
        {
            public SingleTapConfirmedEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }

            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }

        public class DoubleTapEventArgs : EventArgs
        {
            public DoubleTapEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }

            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }
    }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent) { }

        public GravityFlags Gravity { get; set; }

        public int CopyFrom(WindowManagerLayoutParams o)
        {
            Width = o.Width;
            Height = o.Height;
            Gravity = o.Gravity;
            // Always returns 0 here, where Android returns flags for the fields that changed.
            return 0;
        }
    }

    /// <summary>A window: its decor view holds the content; the host shows activities' and dialogs' windows.</summary>
    public class Window : Java.Lang.Object
    {
        internal Window(Context context)
        {
            var decor = new Android.Widget.FrameLayout(context) { Parent = new Root() };
            DecorView = decor;
            Content = new Android.Widget.FrameLayout(context) { Id = ContentId };
            decor.AddView(Content, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
        }

        internal const int ContentId = 0x01020002;
        internal readonly ViewGroup Content;
        internal View Focus;

        public View DecorView { get; }
        public WindowManagerLayoutParams Attributes { get; set; } = new WindowManagerLayoutParams();
        internal WindowManagerFlags Flags { get; private set; }

        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;
        public void ClearFlags(WindowManagerFlags flags) => Flags &= ~flags;
        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Flags = (Flags & ~mask) | (flags & mask);
        /// <summary>
        /// Any feature is accepted at any time here, while Android throws once content has been
        /// added.
        /// </summary>
        public bool RequestFeature(WindowFeatures featureId) => true;
        public void SetBackgroundDrawable(Drawable drawable) => DecorView.Background = drawable;
        /// <summary>
        /// The mode is ignored here; Android applies it to how the keyboard shows and how the
        /// window resizes.
        /// </summary>
        public void SetSoftInputMode(SoftInput mode) { }

        internal void SetContentView(View view)
        {
            Content.RemoveAllViews();
            Content.AddView(view, view.LayoutParameters ?? new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
        }

        /// <summary>What a window's decor view hangs from (the view root).</summary>
        private sealed class Root : IViewParent
        {
            public void RequestDisallowInterceptTouchEvent(bool disallowIntercept) { }
        }
    }

    /// <summary>Builds views from the app's layout files: framework widgets by short name, others by class name,
    /// each through its (Context, IAttributeSet) constructor; then OnFinishInflate, children first.</summary>
    public class LayoutInflater : Java.Lang.Object
    {
        /// <summary>Each view made by one Inflate call, with its attributes, once the whole tree is built.</summary>
        internal static Action<IList<View>> Inflated;

        internal LayoutInflater(Context context) { Context = context; }

        public Context Context { get; }

        public static LayoutInflater From(Context context) => (LayoutInflater)context.GetSystemService(Android.Content.Context.LayoutInflaterService);
        public static LayoutInflater FromContext(Context context) => From(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var created = new List<View>();
            var element = AndroidHost.Resources.Table.Layout(resource).Root;
            View result;
            // A merge layout adds its children to root and returns root whatever attachToRoot
            // says, while Android throws an InflateException unless root is given and attachToRoot
            // is true.
            if (element.Name.LocalName == "merge")
            {
                foreach (var child in element.Elements()) AddChild(root, child, created);
                result = root;
            }
            else
            {
                var view = Create(element, root, created);
                if (root != null && attachToRoot)
                {
                    root.AddView(view, view.LayoutParameters);
                    result = root;
                }
                else result = view;
            }
            Inflated?.Invoke(created);
            return result;
        }

        private View Create(XElement element, ViewGroup parent, List<View> created)
        {
            var attrs = new XmlAttributes(element);
            var view = (View)Activator.CreateInstance(ViewType(element.Name.LocalName), Context, attrs);
            var width = Size(attrs.GetAttributeValue(XmlAttributes.Android, "layout_width"));
            var height = Size(attrs.GetAttributeValue(XmlAttributes.Android, "layout_height"));
            var layoutParams = new ViewGroup.LayoutParams(width, height);
            view.LayoutParameters = parent != null ? parent.GenerateLayoutParams(layoutParams) : new ViewGroup.MarginLayoutParams(layoutParams);
            created.Add(view);
            if (view is ViewGroup group)
                foreach (var child in element.Elements()) AddChild(group, child, created);
            view.FinishInflate();
            return view;
        }

        private void AddChild(ViewGroup parent, XElement element, List<View> created)
        {
            if (element.Name.LocalName == "include")
            {
                var layout = (string)element.Attribute("layout");
                var included = Inflate(AndroidHost.Resources.Table.Id("layout", layout.Substring(layout.IndexOf('/') + 1)), parent, false);
                var attrs = new XmlAttributes(element);
                var id = attrs.GetAttributeValue(XmlAttributes.Android, "id");
                if (id != null) included.Id = AndroidHost.Resources.Table.Id("id", id.Substring(id.IndexOf('/') + 1));
                var visibility = attrs.GetAttributeValue(XmlAttributes.Android, "visibility");
                if (visibility != null) included.Visibility = (ViewStates)Enum.Parse(typeof(ViewStates), visibility, true);
                // The include's own layout_width, layout_height and margins are not applied here,
                // while Android lets them replace those of the included layout's root when the
                // include gives them.
                parent.AddView(included, included.LayoutParameters);
                return;
            }
            var view = Create(element, parent, created);
            parent.AddView(view, view.LayoutParameters);
        }

        private static int Size(string value)
        {
            if (value == null || value == "wrap_content") return ViewGroup.LayoutParams.WrapContent;
            if (value == "match_parent" || value == "fill_parent") return ViewGroup.LayoutParams.MatchParent;
            // Units are dropped, not converted: "16dp" and "16sp" both give 16 pixels, where
            // Android scales dp by screen density; a reference such as "@dimen/x" has no leading
            // digits and gives WrapContent.
            var digits = new string(value.TakeWhile(c => char.IsDigit(c) || c == '.').ToArray());
            return digits.Length > 0 ? (int)float.Parse(digits, System.Globalization.CultureInfo.InvariantCulture) : ViewGroup.LayoutParams.WrapContent;
        }

        private static readonly Dictionary<string, Type> Types = new Dictionary<string, Type>();

        /// <summary>A short name is a framework widget (android.widget, android.view); a dotted one a class of
        /// the app or of the host, by its C# name or by Xamarin's lower-cased Java name.</summary>
        internal static Type ViewType(string name)
        {
            lock (Types)
            {
                if (Types.TryGetValue(name, out var known)) return known;
                var host = typeof(View).Assembly;
                Type type;
                if (!name.Contains('.'))
                    type = host.GetType("Android.Widget." + name) ?? host.GetType("Android.Views." + name);
                else
                    type = new[] { AndroidHost.AppAssembly, host }.SelectMany(a => a.GetTypes())
                        .FirstOrDefault(t => typeof(View).IsAssignableFrom(t) && (t.FullName == name
                            || string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase)
                            || (t.GetCustomAttributes(typeof(RegisterAttribute), false).FirstOrDefault() as RegisterAttribute)?.Name == name));
                return Types[name] = type ?? throw new InvalidOperationException("Binary XML file: Error inflating class " + name);
            }
        }

        internal static void Forget()
        {
            lock (Types) Types.Clear();
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum ImeAction { None = 1, Go = 2, Search = 3, Send = 4, Next = 5, Done = 6 }

    [Flags]
    public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1 }

    [Flags]
    public enum ShowFlags { Implicit = 1 }

    /// <summary>The soft keyboard: the host types text straight into views, so it only keeps whether the keyboard is
    /// up, which the screen shows.</summary>
    public class InputMethodManager : Java.Lang.Object
    {
        internal static bool Shown;
        /// <summary>
        /// Both flags are ignored, and the call only flips Shown.
        /// </summary>
        public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags) => Shown = !Shown;
        /// <summary>Takes an input method's own token: a window's token hides nothing.</summary>
        public void HideSoftInputFromInputMethod(Java.Lang.Object token, HideSoftInputFlags flags) { }
        /// <summary>
        /// Any token hides the keyboard here, while Android hides it only for the token of the
        /// window that has input focus.
        /// </summary>
        public bool HideSoftInputFromWindow(Java.Lang.Object windowToken, HideSoftInputFlags flags)
        {
            var hidden = Shown;
            Shown = false;
            return hidden;
        }
    }
}
