// Stand-in for Android.Widget: widgets keep their state (text, checked, progress, selection, adapter items)
// and raise their events when the code or the host's user changes them.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
    public enum Orientation { Horizontal = 0, Vertical = 1 }

    public enum StretchMode { NoStretch = 0, SpacingWidth = 1, ColumnWidth = 2, SpacingWidthUniform = 3 }

    public enum ToastLength { Short = 0, Long = 1 }

    public enum LayoutRules { LeftOf = 0, RightOf = 1, Above = 2, Below = 3, AlignParentLeft = 9, AlignParentRight = 11 }

    public class TextView : View
    {
        private string _text = "";
        private IInputFilter[] _filters = new IInputFilter[0];
        private IOnEditorActionListener _editorActionListener;

        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _text = AndroidHost.Resources.Table.Resolve(attrs?.GetAttributeValue(XmlAttributes.Android, "text")) ?? "";
            Hint = AndroidHost.Resources.Table.Resolve(attrs?.GetAttributeValue(XmlAttributes.Android, "hint"));
        }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs) { }

        public string Hint { get; set; }
        public Typeface Typeface { get; private set; }
        public GravityFlags Gravity { get; set; }

        /// <summary>The text; what is set passes the input filters first, as Android's setText does.</summary>
        public string Text
        {
            get => _text;
            set => Replace(value ?? "", 0, _text.Length, true);
        }

        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;

        public void SetText(string text) => Text = text;
        public void SetText(string text, BufferType type) => Text = text;
        public void SetText(int resid) => Text = Resources.GetString(resid);
        public void SetText(int resid, BufferType type) => Text = Resources.GetString(resid);

        /// <summary>Puts source in place of dest[start..end] after the filters; a user's edit keeps the
        /// rest of the text, a set replaces it (filters see an empty destination).</summary>
        internal void Replace(string source, int start, int end, bool set)
        {
            var dest = set ? "" : _text;
            foreach (var filter in _filters)
            {
                var filtered = filter.FilterFormatted(new Java.Lang.String(source), 0, source.Length, new Spanned(dest), set ? 0 : start, set ? 0 : end);
                if (filtered != null) source = filtered.ToString();
            }
            var text = set ? source : dest.Substring(0, start) + source + dest.Substring(end);
            if (text == _text) return;
            _text = text;
            AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs());
        }

        public void SetFilters(IInputFilter[] filters) => _filters = filters ?? new IInputFilter[0];
        /// <summary>
        /// Empty in this stub, so the colour is not kept; Android's setTextColor changes the colour
        /// the text is drawn in.
        /// </summary>
        public void SetTextColor(Color color) { }
        /// <summary>
        /// Empty in this stub, so the size is not kept; on Android setTextSize changes the text
        /// size.
        /// </summary>
        public void SetTextSize(ComplexUnitType unit, float size) { }
        public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = tf;
        /// <summary>
        /// Ignored in this stub, so Text keeps its case; Android's setAllCaps(true) shows the text
        /// in capitals while leaving the stored text as it is.
        /// </summary>
        public void SetAllCaps(bool allCaps) { }
        /// <summary>
        /// Both overloads keep nothing in this stub; Android draws the given drawables beside the
        /// text.
        /// </summary>
        public void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom) { }
        public void SetCompoundDrawablesWithIntrinsicBounds(Drawable left, Drawable top, Drawable right, Drawable bottom) { }

        public void SetOnEditorActionListener(IOnEditorActionListener l) => _editorActionListener = l;

        /// <summary>The keyboard's action key: the listener first, as Android does.</summary>
        public virtual void OnEditorAction([GeneratedEnum] ImeAction actionCode)
        {
            // The listener's return value is ignored and nothing else happens in this stub;
            // Android runs its default action for the key, such as moving focus to the next field,
            // when no listener handles it.
            _editorActionListener?.OnEditorAction(this, actionCode, null);
        }

        public enum BufferType { Normal = 0, Spannable = 1, Editable = 2 }

        public interface IOnEditorActionListener
        {
            bool OnEditorAction(TextView v, [GeneratedEnum] ImeAction actionId, KeyEvent e);
        }

        private sealed class Spanned : Java.Lang.Object, ISpanned
        {
            private readonly string _text;

            public Spanned(string text) { _text = text; }

            public int Length() => _text.Length;
            public string SubSequence(int start, int end) => _text.Substring(start, end - start);
            public override string ToString() => _text;
        }
    }

    public class AfterTextChangedEventArgs : EventArgs
    {
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        public EditText(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs) { }

        /// <summary>
        /// Empty in this stub, so nothing is stored or checked; Android's setSelection moves the
        /// cursor and throws for an index outside the text.
        /// </summary>
        public void SetSelection(int index) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { Background = new Drawable(); }
        // A button's theme gives it a background drawable when the layout names none.
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { Background ??= new Drawable(); }
        public Button(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs) { }
    }

    public abstract class CompoundButton : Button
    {
        private bool _checked;

        protected CompoundButton(Context context) : base(context) { }
        protected CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _checked = attrs?.GetAttributeValue(XmlAttributes.Android, "checked") == "true";
        }

        public bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value) return;
                _checked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public virtual void Toggle() => Checked = !Checked;

        /// <summary>
        /// Always returns true in this stub; Android's CompoundButton.performClick returns what the
        /// base performClick returns, which is whether a click listener handled the click.
        /// </summary>
        public override bool PerformClick()
        {
            Toggle();
            base.PerformClick();
            return true;
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }

            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ToggleButton : CompoundButton
    {
        public ToggleButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context) { }
        public Switch(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public string TextOn { get; set; }
        public string TextOff { get; set; }

        /// <summary>
        /// These three setters are empty in this stub; on Android they change the switch's text
        /// style, thumb and track.
        /// </summary>
        public void SetSwitchTextAppearance(Context context, int resid) { }
        public void SetThumbResource(int resId) { }
        public void SetTrackResource(int resId) { }
    }

    /// <summary>A radio button only checks itself when tapped; its group unchecks the others.</summary>
    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public override void Toggle()
        {
            if (!Checked) Checked = true;
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Orientation = attrs?.GetAttributeValue(XmlAttributes.Android, "orientation") == "vertical" ? Orientation.Vertical : Orientation.Horizontal;
        }

        public Orientation Orientation { get; set; }

        internal override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams source) => new LayoutParams(source);

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }

            public float Weight { get; set; }
            public GravityFlags Gravity { get; set; }
        }
    }

    /// <summary>Keeps one of its radio buttons checked; buttons without an id get one, as on Android.</summary>
    public class RadioGroup : LinearLayout
    {
        private static int _nextId = 0x00fffff0;
        private bool _changing;

        public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public int CheckedRadioButtonId { get; private set; } = -1;

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        internal override void OnChildAdded(View child)
        {
            if (!(child is RadioButton button)) return;
            if (button.Id == 0) button.Id = _nextId++;
            button.CheckedChange += (s, e) =>
            {
                if (e.IsChecked && !_changing) SetChecked(button.Id);
            };
            if (button.Checked) SetChecked(button.Id);
        }

        public void Check(int id)
        {
            if (id == CheckedRadioButtonId) return;
            _changing = true;
            if (id != -1) FindViewById<RadioButton>(id).Checked = true;
            _changing = false;
            SetChecked(id);
        }

        private void SetChecked(int id)
        {
            _changing = true;
            for (var i = 0; i < ChildCount; i++)
                if (GetChildAt(i) is RadioButton other && other.Id != id) other.Checked = false;
            _changing = false;
            CheckedRadioButtonId = id;
            CheckedChange?.Invoke(this, new CheckedChangeEventArgs(id));
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(int checkedId) { CheckedId = checkedId; }

            public int CheckedId { get; }
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        internal override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams source) => new LayoutParams(source);

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }

            public GravityFlags Gravity { get; set; }
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        internal override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams source) => new LayoutParams(source);

        /// <summary>Rules place a child; the host lays nothing out by position, so they are not kept.</summary>
        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }

            public void AddRule(LayoutRules verb) { }
            public void AddRule(LayoutRules verb, int subject) { }
        }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>Scrolls no higher than the top of the content (the host measures no content for the bottom).</summary>
        public void SmoothScrollBy(int dx, int dy) => ScrollBy(Math.Max(dx, -ScrollX), Math.Max(dy, -ScrollY));
    }

    public class Space : View
    {
        public Space(Context context) : base(context) { }
        public Space(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            var src = attrs?.GetAttributeValue(XmlAttributes.Android, "src");
            if (src != null && src.StartsWith("@")) Drawable = new Drawable { Name = src.Substring(src.IndexOf('/') + 1) };
        }

        public Drawable Drawable { get; private set; }

        public void SetImageDrawable(Drawable drawable) => Drawable = drawable;
        public void SetImageResource(int resId) => Drawable = Resources.GetDrawable(resId, null);
        /// <summary>
        /// Empty in this stub, so the image is not tinted; Android's setColorFilter applies the
        /// colour to the drawable.
        /// </summary>
        public void SetColorFilter(Color color) { }

        /// <summary>Loads the image of a resource, file or document URI; none when it cannot be read.</summary>
        public void SetImageURI(Android.Net.Uri uri)
        {
            Drawable = null;
            if (uri == null) return;
            try
            {
                if (uri.Scheme == "android.resource")
                {
                    var segments = uri.Path.Trim('/').Split('/');
                    var id = AndroidHost.Resources.Table.Id(segments[0], segments[1]);
                    if (id != 0) Drawable = Resources.GetDrawable(id, null);
                }
                else
                {
                    using (Context.ContentResolver.OpenInputStream(uri)) Drawable = new Drawable();
                }
            }
            catch (Exception e) when (e is System.IO.IOException || e is UnauthorizedAccessException || e is Android.Content.Res.Resources.NotFoundException)
            {
            }
        }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ProgressBar : View
    {
        private int _progress;

        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Max = int.TryParse(attrs?.GetAttributeValue(XmlAttributes.Android, "max"), out var max) ? max : 100;
            int.TryParse(attrs?.GetAttributeValue(XmlAttributes.Android, "progress"), out _progress);
        }

        public int Max { get; set; }

        public int Progress
        {
            get => _progress;
            set => SetProgress(value, false);
        }

        internal virtual void SetProgress(int value, bool fromUser) => _progress = Math.Max(0, Math.Min(Max, value));
    }

    public class SeekBar : ProgressBar
    {
        public SeekBar(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        internal override void SetProgress(int value, bool fromUser)
        {
            var old = Progress;
            base.SetProgress(value, fromUser);
            if (Progress != old) ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(this, Progress, fromUser));
        }

        public class ProgressChangedEventArgs : EventArgs
        {
            public ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser)
            {
                SeekBar = seekBar;
                Progress = progress;
                FromUser = fromUser;
            }

            public SeekBar SeekBar { get; }
            public int Progress { get; }
            public bool FromUser { get; }
        }
    }

    public interface IAdapter
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public interface IListAdapter : IAdapter
    {
    }

    public interface ISpinnerAdapter : IAdapter
    {
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        internal event Action Changed;

        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public virtual void NotifyDataSetChanged() => Changed?.Invoke();
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }

        public override Java.Lang.Object GetItem(int position) => new Java.Lang.Object { Value = this[position] };
    }

    /// <summary>Shows each item's text in the view its layout makes (the layout's TextView).</summary>
    public class ArrayAdapter : BaseAdapter
    {
        private readonly Context _context;
        private readonly int _resource;
        internal readonly System.Collections.IList Items;

        internal ArrayAdapter(Context context, int resource, System.Collections.IList items)
        {
            _context = context;
            _resource = resource;
            Items = items;
        }

        public static ArrayAdapter CreateFromResource(Context context, int textArrayResId, int textViewResId) =>
            new ArrayAdapter(context, textViewResId, context.Resources.GetStringArray(textArrayResId).ToList());

        public override int Count => Items.Count;
        public override Java.Lang.Object GetItem(int position) => new Java.Lang.Object { Value = Items[position] };
        public override long GetItemId(int position) => position;

        /// <summary>
        /// Ignored in this stub, so GetView always uses the resource given at construction; Android
        /// inflates this resource for the spinner's drop-down rows.
        /// </summary>
        public void SetDropDownViewResource(int resource) { }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? (_resource == 0 ? new TextView(_context) : LayoutInflater.From(_context).Inflate(_resource, parent, false));
            var text = view as TextView ?? Descendants(view).OfType<TextView>().First();
            text.Text = Items[position]?.ToString();
            return view;
        }

        private static IEnumerable<View> Descendants(View view)
        {
            if (!(view is ViewGroup group)) yield break;
            for (var i = 0; i < group.ChildCount; i++)
            {
                yield return group.GetChildAt(i);
                foreach (var below in Descendants(group.GetChildAt(i))) yield return below;
            }
        }
    }

    public class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int textViewResourceId, T[] objects) : base(context, textViewResourceId, objects.ToList()) { }
        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects) : base(context, textViewResourceId, (System.Collections.IList)objects) { }
    }

    /// <summary>A view over an adapter's items: lists and grids show every item's view; a spinner its selection.</summary>
    public abstract class AdapterView : ViewGroup
    {
        private IAdapter _adapter;

        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            var entries = attrs?.GetAttributeValue(XmlAttributes.Android, "entries");
            if (entries != null)
                SetAdapter(new ArrayAdapter(context, 0, context.Resources.GetStringArray(AndroidHost.Resources.Table.Id("array", entries.Substring(entries.IndexOf('/') + 1))).ToList()));
        }

        public int SelectedItemPosition { get; private set; } = -1;
        private int _reported = -1;

        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        internal IAdapter RawAdapter => _adapter;

        internal void SetAdapter(IAdapter adapter)
        {
            if (_adapter is BaseAdapter old) old.Changed -= Refresh;
            _adapter = adapter;
            if (adapter is BaseAdapter added) added.Changed += Refresh;
            SelectedItemPosition = adapter != null && adapter.Count > 0 ? 0 : -1;
            _reported = -1;
            Refresh();
        }

        /// <summary>Lists and grids hold a view of each item (a spinner none: its adapter has plain text items).</summary>
        internal virtual void Refresh()
        {
            RemoveAllViews();
            if (_adapter == null) return;
            if (SelectedItemPosition >= _adapter.Count) SelectedItemPosition = _adapter.Count - 1;
            for (var i = 0; i < _adapter.Count; i++) AddView(_adapter.GetView(i, null, this));
        }

        public void SetSelection(int position)
        {
            if (position == SelectedItemPosition || _adapter == null || position < 0 || position >= _adapter.Count) return;
            SelectedItemPosition = position;
            ReportSelectionLater();
        }

        /// <summary>As on Android, a selection is reported on the next layout pass (after the current
        /// message), once for each change, the first selection of a spinner included.</summary>
        internal void ReportSelectionLater() => Android.OS.Looper.MainLooper.Post(() =>
        {
            var position = SelectedItemPosition;
            if (position < 0 || position == _reported || _adapter == null) return;
            _reported = position;
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, GetChildAt(position), position, _adapter.GetItemId(position)));
        });

        /// <summary>A tap on an item.</summary>
        internal void PerformItemClick(int position)
        {
            ItemClick?.Invoke(this, new ItemClickEventArgs(this, GetChildAt(position), position, _adapter.GetItemId(position)));
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public class ItemSelectedEventArgs : ItemClickEventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) : base(parent, view, position, id) { }
        }
    }

    public class Spinner : AdapterView
    {
        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public ISpinnerAdapter Adapter
        {
            get => (ISpinnerAdapter)RawAdapter;
            set { SetAdapter(value); ReportSelectionLater(); }
        }

        internal override void Refresh() { }

        /// <summary>The text of the selected item.</summary>
        internal string SelectedText => SelectedItemPosition < 0 ? null : RawAdapter.GetItem(SelectedItemPosition)?.ToString();
    }

    public class ListView : AdapterView
    {
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public IListAdapter Adapter
        {
            get => (IListAdapter)RawAdapter;
            set => SetAdapter(value);
        }
    }

    public class GridView : AdapterView
    {
        public GridView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public IListAdapter Adapter
        {
            get => (IListAdapter)RawAdapter;
            set => SetAdapter(value);
        }

        public int NumColumns { get; set; }
        public StretchMode StretchMode { get; set; }

        /// <summary>
        /// Empty in this stub; Android sets the grid's column width. NumColumns and StretchMode
        /// above are only stored here, with no effect on the children.
        /// </summary>
        public void SetColumnWidth(int columnWidth) { }
    }

    /// <summary>A short message: the host shows it on its screen for its duration.</summary>
    public class Toast : Java.Lang.Object
    {
        private readonly string _text;
        private readonly ToastLength _duration;

        private Toast(string text, ToastLength duration)
        {
            _text = text;
            _duration = duration;
        }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text, duration);

        public void Show() => AndroidHost.ShowToast(_text, _duration == ToastLength.Long ? 3500 : 2000);
    }
}
