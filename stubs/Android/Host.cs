// Stand-in for the Android system that runs the app: starts its application and launcher activity on one UI
// thread, keeps the task's activities, delivers broadcasts, shows the front window as text and performs the
// user's input. Used by the start project (Run) and by tests (Start, WaitIdle, Screen, Input, Stop).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public static class AndroidHost
    {
        /// <summary>Folder that holds the device's storage: files/, shared_prefs/, sdcard/ (shared storage), sdcard1/ (removable card).</summary>
        public const string DataDirSetting = "PRITAREN_DATA_DIR";
        /// <summary>Build.Model (default DX6R).</summary>
        public const string BuildModelSetting = "PRITAREN_BUILD_MODEL";
        /// <summary>Loopback TCP port of this device's Bluetooth RFCOMM server socket (default 0: any free port).</summary>
        public const string BluetoothPortSetting = "PRITAREN_BT_PORT";
        /// <summary>Devices Bluetooth discovery finds: NAME=PORT;NAME=PORT (peers listening on loopback).</summary>
        public const string BluetoothPeersSetting = "PRITAREN_BT_PEERS";
        /// <summary>Battery state for ACTION_BATTERY_CHANGED: LEVEL,SCALE,MILLIVOLTS (default 100,100,4200).</summary>
        public const string BatterySetting = "PRITAREN_BATTERY";
        /// <summary>0 when no removable card is in (default: one is).</summary>
        public const string SdCardSetting = "PRITAREN_SDCARD";
        /// <summary>1: the phone has just booted, so the app starts by the boot-completed broadcast, not by its launcher.</summary>
        public const string BootSetting = "PRITAREN_BOOT";

        /// <summary>Settings given by code (tests); each falls back to the environment variable of its name.</summary>
        public static readonly Dictionary<string, string> Settings = new Dictionary<string, string>();

        /// <summary>Where the host writes what it reports (toasts, crashes, the app's end, intents for other apps).</summary>
        public static TextWriter Log { get; set; } = Console.Error;

        internal static Assembly AppAssembly;
        internal static Application App;
        internal static Resources Resources;
        internal static Looper MainLooper;
        internal static SynchronizationContext UiContext;
        internal static string PackageName;
        internal static readonly Broadcasts Broadcasts = new Broadcasts(true);
        internal static readonly Broadcasts LocalBroadcasts = new Broadcasts(false);
        internal static bool ScreenOn = true;
        private static readonly List<Activity> Task = new List<Activity>();
        private static readonly List<(string Text, DateTime Until)> Toasts = new List<(string, DateTime)>();
        private static (Intent Intent, Activity Caller, int RequestCode, Fragment Fragment)? _picker;
        private static string _ended;
        private static int _launching;

        internal static string Setting(string name, string defaultValue)
        {
            lock (Settings)
                return Settings.TryGetValue(name, out var value) ? value : System.Environment.GetEnvironmentVariable(name) ?? defaultValue;
        }

        internal static string DataPath(string relative)
        {
            var path = Path.Combine(Path.GetFullPath(Setting(DataDirSetting, "pritaren-data")), relative);
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>The task's activities, bottom first.</summary>
        internal static List<Activity> Activities
        {
            get { lock (Task) return Task.ToList(); }
        }

        internal static Activity TopActivity
        {
            get { lock (Task) return Task.LastOrDefault(); }
        }

        /// <summary>Why the app's run ended (it was killed, crashed or has no activity left); null while it runs.</summary>
        public static string Ended => _ended;

        /// <summary>Starts the app: its [Application] class, then its launcher activity (or, after a boot, the
        /// boot-completed broadcast to its receivers), on the host's UI thread.</summary>
        public static void Start(Assembly app)
        {
            if (MainLooper != null) Stop();
            AppAssembly = app;
            _ended = null;
            var manifest = app.GetManifestResourceStream("Properties/AndroidManifest.xml");
            PackageName = manifest == null ? app.GetName().Name.ToLowerInvariant()
                : (string)System.Xml.Linq.XDocument.Load(manifest).Root.Attribute("package") ?? app.GetName().Name.ToLowerInvariant();
            Resources = new Resources(new ResourceTable(app));
            foreach (var folder in new[] { "files", "sdcard/Download" }) DataPath(folder);
            if (Setting(SdCardSetting, "1") != "0") DataPath("sdcard1");
            ScreenOn = true;
            Android.Views.InputMethods.InputMethodManager.Shown = false;
            MainLooper = new Looper { Uncaught = Crash };
            UiContext = new LooperSynchronizationContext(MainLooper);
            MainLooper.Start("main");
            MainLooper.Post(() =>
            {
                var type = app.GetTypes().FirstOrDefault(t => t.IsDefined(typeof(ApplicationAttribute)) && typeof(Application).IsAssignableFrom(t));
                App = type == null ? new Application(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
                    : (Application)Activator.CreateInstance(type, IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
                App.OnCreate();
                if (Setting(BootSetting, "0") == "1")
                {
                    Broadcasts.Send(new Intent(Intent.ActionBootCompleted));
                    return;
                }
                var launcher = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
                Launch(new Intent(App, launcher) { Action = Intent.ActionMain }, null, -1, null);
            });
        }

        /// <summary>Ends the run and forgets all of it, so that the app can be started again.</summary>
        public static void Stop()
        {
            if (_ended == null) _ended = "stopped";
            MainLooper?.Quit();
            if (MainLooper?.Thread != null && MainLooper.Thread != Thread.CurrentThread) MainLooper.Thread.Join(5000);
            MainLooper = null;
            lock (Task) Task.Clear();
            lock (Toasts) Toasts.Clear();
            _picker = null;
            _launching = 0;
            App = null;
            Broadcasts.Clear();
            LocalBroadcasts.Clear();
            AndroidEnvironment.Reset();
            SharedPreferences.Forget();
            LayoutInflater.Forget();
            Android.Bluetooth.BluetoothAdapter.Reset();
            ClipboardManager.Instance = new ClipboardManager();
            Android.Net.Wifi.WifiManager.Instance = new Android.Net.Wifi.WifiManager();
        }

        /// <summary>Ends the app's run (a killed process): the UI thread stops; the host goes on.</summary>
        internal static void Kill(string reason)
        {
            if (_ended != null) return;
            _ended = reason;
            Log.WriteLine("ended: " + reason);
            MainLooper?.Quit();
        }

        private static void Crash(Exception e)
        {
            if (AndroidEnvironment.Raise(e)) return;
            Log.WriteLine("crash: " + e);
            Kill("crash: " + e.GetType().Name + ": " + e.Message);
        }

        /// <summary>Waits until the UI thread has nothing to do now or soon (350 ms); false on timeout.</summary>
        public static bool WaitIdle(int timeoutMillis = 10000)
        {
            var deadline = DateTime.UtcNow.AddMilliseconds(timeoutMillis);
            var quietSince = DateTime.MaxValue;
            while (DateTime.UtcNow < deadline)
            {
                var looper = MainLooper;
                if (looper == null || _ended != null) return true;
                if (!looper.IsIdle) quietSince = DateTime.MaxValue;
                else if (quietSince == DateTime.MaxValue) quietSince = DateTime.UtcNow;
                else if ((DateTime.UtcNow - quietSince).TotalMilliseconds >= 350) return true;
                Thread.Sleep(10);
            }
            return false;
        }

        /// <summary>Runs on the UI thread and waits; the app's exceptions go to the UI thread's handler.</summary>
        private static string OnUiThread(Func<string> action)
        {
            var looper = MainLooper;
            if (looper == null || _ended != null) return "error: the app is not running";
            if (looper.IsCurrentThread) return action();
            string result = "error: the app ended";
            using (var done = new ManualResetEventSlim())
            {
                looper.Post(() =>
                {
                    try { result = action(); }
                    finally { done.Set(); }
                });
                while (!done.Wait(50))
                    if (_ended != null) break;
            }
            return result;
        }

        /// <summary>The front window as text: the top activity, then its showing dialogs; a line per view,
        /// indented by depth: type, #id or "text" (or Type#n for neither), @image, [x] for checked, values, what the
        /// app's own views draw, (gone)/(invisible)/(disabled).</summary>
        public static string Screen() => OnUiThread(() =>
        {
            var text = new StringBuilder();
            if (_ended != null) return "ended: " + _ended + "\n";
            var top = TopActivity;
            if (top != null)
            {
                text.Append("== ").Append(top.GetType().Name).Append('\n');
                Layout(top.Window, top);
                Dump(top.Window.Content, 1, text, Names(top.Window));
                foreach (var dialog in top.Dialogs.Where(d => d.IsShowing))
                {
                    text.Append("== dialog ").Append(dialog.GetType().Name).Append('\n');
                    Layout(dialog.Window, top);
                    Dump(dialog.Window.Content, 1, text, Names(dialog.Window));
                }
            }
            if (Android.Views.InputMethods.InputMethodManager.Shown) text.Append("== soft keyboard\n");
            if (_picker != null) text.Append("== picker ").Append(_picker.Value.Intent.Action).Append(' ').Append(_picker.Value.Intent.Type).Append('\n');
            lock (Toasts)
            {
                Toasts.RemoveAll(t => t.Until < DateTime.UtcNow);
                foreach (var toast in Toasts) text.Append("== toast \"").Append(toast.Text).Append("\"\n");
            }
            return text.ToString();
        });

        private static void Dump(ViewGroup group, int depth, StringBuilder text, Dictionary<View, string> names)
        {
            for (var i = 0; i < group.ChildCount; i++) Dump(group.GetChildAt(i), depth, text, names);
        }

        private static void Dump(View view, int depth, StringBuilder text, Dictionary<View, string> names)
        {
            text.Append(' ', depth * 2).Append(view.GetType().Name);
            var name = view.Id == 0 ? null : Resources.Table.Name(view.Id);
            if (name != null) text.Append(" #").Append(name);
            else if (!(view is TextView { Text.Length: > 0 }) && names.TryGetValue(view, out var shownName)) text.Append(' ').Append(shownName);
            if (view is TextView tv && tv.Text.Length > 0) text.Append(" \"").Append(tv.Text.Replace("\n", "\\n")).Append('"');
            else if (view is TextView hinted && hinted.Hint != null) text.Append(" hint=\"").Append(hinted.Hint).Append('"');
            if (view is ImageView image && image.Drawable?.Name != null) text.Append(" @").Append(image.Drawable.Name);
            if (view is CompoundButton cb) text.Append(cb.Checked ? " [x]" : " [ ]");
            if (view is ProgressBar pb) text.Append(' ').Append(pb.Progress).Append('/').Append(pb.Max);
            if (view is Spinner sp) text.Append(" selected=").Append(sp.SelectedItemPosition).Append(" \"").Append(sp.SelectedText).Append('"');
            if (view is ViewPager pager) text.Append(" page=").Append(pager.CurrentItem);
            if (view is ScrollView scroll) text.Append(" scroll=").Append(scroll.ScrollY);
            foreach (var property in new[] { "CurrentValue", "CurrentPercent", "SelectedIndex" })
            {
                var info = view.GetType().GetProperties().FirstOrDefault(p => p.Name == property);
                if (info != null && info.DeclaringType.Assembly != typeof(View).Assembly) text.Append(' ').Append(property).Append('=').Append(info.GetValue(view));
            }
            // A view of the app that draws itself shows what it draws: texts, and the level of a clip drawable.
            var draws = view.GetType().GetMethod("OnDraw", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(Android.Graphics.Canvas) }, null);
            if (view.Visibility == ViewStates.Visible && !view.WillNotDraw && draws.DeclaringType.Assembly != typeof(View).Assembly)
            {
                var canvas = new Android.Graphics.Canvas { Drawn = new List<string>() };
                view.PerformDraw(canvas);
                if (canvas.Drawn.Count > 0) text.Append(" drawn ").Append(string.Join(" ", canvas.Drawn));
            }
            if (view.Visibility != ViewStates.Visible) text.Append(" (").Append(view.Visibility.ToString().ToLowerInvariant()).Append(')');
            if (!view.Enabled) text.Append(" (disabled)");
            text.Append('\n');
            if (view.Visibility != ViewStates.Visible) return;
            if (view is ViewPager shown)
            {
                if (shown.CurrentPage != null) Dump(shown.CurrentPage, depth + 1, text, names);
            }
            else if (view is ViewGroup group) Dump(group, depth + 1, text, names);
        }

        /// <summary>Each shown view's name by its type and place among the shown views of that type (Slider#2),
        /// which the screen shows for a view with neither id nor text.</summary>
        private static Dictionary<View, string> Names(Window window) => Shown(window.Content).Skip(1).GroupBy(v => v.GetType().Name)
            .SelectMany(type => type.Select((v, i) => (View: v, Name: type.Key + "#" + (i + 1)))).ToDictionary(v => v.View, v => v.Name);

        /// <summary>Gives the views sizes: fixed sizes as written, others their parent's (wrap_content height 48).</summary>
        private static void Layout(Window window, Activity activity)
        {
            var portrait = activity.GetType().GetCustomAttribute<ActivityAttribute>()?.ScreenOrientation == ScreenOrientation.Portrait;
            Size(window.DecorView, portrait ? 800 : 1280, portrait ? 1280 : 800);
        }

        private static void Size(View view, int width, int height)
        {
            view.SetSize(width, height);
            if (!(view is ViewGroup group)) return;
            for (var i = 0; i < group.ChildCount; i++)
            {
                var child = group.GetChildAt(i);
                var lp = child.LayoutParameters;
                Size(child, lp == null || lp.Width < 0 ? width : lp.Width,
                    lp == null || lp.Height == ViewGroup.LayoutParams.MatchParent ? height : lp.Height < 0 ? 48 : lp.Height);
            }
        }

        /// <summary>Performs one user input on the UI thread; returns null, or what went wrong.</summary>
        public static string Input(string line)
        {
            var words = (line ?? "").Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return null;
            // A view without an id is named by its text in quotes, as the screen shows it: tap "Start" (or "Start"#2).
            var quoted = System.Text.RegularExpressions.Regex.Match(line.Trim(), "^(\\S+) (\"[^\"]*\"(?:#\\d+)?) ?(.*)$");
            if (quoted.Success) words = new[] { quoted.Groups[1].Value, quoted.Groups[2].Value, quoted.Groups[3].Value }.Where(x => x != "").ToArray();
            if (words[0] == "quit")
            {
                Kill("quit");
                return null;
            }
            var result = OnUiThread(() => Perform(words));
            if (result != null) Log.WriteLine(result);
            return result;
        }

        private static string Perform(string[] w)
        {
            var top = TopActivity;
            if (top != null)
                foreach (var window in new[] { top.Window }.Concat(top.Dialogs.Select(d => d.Window))) Layout(window, top);
            switch (w[0])
            {
                case "back":
                    if (_picker != null) return AnswerPicker(null);
                    var dialog = top?.Dialogs.LastOrDefault(d => d.IsShowing);
                    if (dialog != null) { dialog.Dismiss(); return null; }
                    var focused = top?.Window.Focus;
                    if (focused == null || !focused.OnKeyPreIme(Keycode.Back, new KeyEvent(Keycode.Back))) top?.OnBackPressed();
                    return null;
                case "boot":
                    Broadcasts.Send(new Intent(Intent.ActionBootCompleted));
                    return null;
                case "screen":
                    return SetScreen(w.Length > 1 && w[1] == "on");
                case "pick":
                    return _picker == null ? "error: no picker is open" : AnswerPicker(string.Join(" ", w.Skip(1)));
            }
            if (w.Length < 2) return "error: " + w[0] + " needs a view id";
            var view = Find(top, w[1], true);
            if (view == null) return "error: " + (Find(top, w[1], false) == null ? "no view " + w[1] + " on the screen" : w[1] + " is not shown");
            var arg = w.Length > 2 ? w[2] : null;
            switch (w[0])
            {
                case "tap":
                case "check":
                    if (!view.Enabled) return "error: " + w[1] + " is disabled";
                    Touch(top, view, view.Width / 2f, view.Height / 2f);
                    return null;
                case "longtap":
                    return view.PerformLongClick() ? null : "error: " + w[1] + " takes no long tap";
                case "touch":
                    var xy = (arg ?? "").Split(' ');
                    var part = MotionEventActions.Down;
                    if (xy.Length < 2 || xy.Length > 3 || !float.TryParse(xy[0], out var x) || !float.TryParse(xy[1], out var y)
                        || xy.Length == 3 && !(new[] { "down", "move", "up" }.Contains(xy[2]) && Enum.TryParse(xy[2], true, out part))) return "error: touch <id> <x> <y> [down|move|up]";
                    Touch(top, view, x, y, xy.Length == 3 ? new[] { part } : null);
                    return null;
                case "type":
                    if (!(view is TextView text)) return "error: " + w[1] + " takes no text";
                    text.RequestFocus();
                    text.Replace(arg ?? "", 0, text.Text.Length, false);
                    text.OnEditorAction(Android.Views.InputMethods.ImeAction.Done);
                    return null;
                case "choose":
                    if (!int.TryParse(arg, out var index)) return "error: choose <id> <index>";
                    return Choose(top, view, index);
                case "slide":
                    return Slide(view, arg);
                default:
                    return "error: unknown input " + w[0];
            }
        }

        /// <summary>A tap (down and up), or one part of a touch: a drag is a down, moves and an up on the view.</summary>
        private static void Touch(Activity top, View view, float x, float y, MotionEventActions[] actions = null)
        {
            var inDialog = top.Dialogs.Any(d => d.IsShowing && d.Window.DecorView == view.RootView);
            // The rest of a touch goes to the view that took its down; none took it: it ends.
            foreach (var action in actions ?? new[] { MotionEventActions.Down, MotionEventActions.Up })
            {
                if (view == null) return;
                var e = new MotionEvent(action, x, y, view);
                if (inDialog) e.Deliver();
                else top.DispatchTouchEvent(e);
                view = e.Target;
            }
        }

        private static string Choose(Activity top, View view, int index)
        {
            switch (view)
            {
                case Spinner spinner:
                    spinner.SetSelection(index);
                    return null;
                case ViewPager pager:
                    pager.SetCurrentItem(index, true);
                    return null;
                case AdapterView list when index >= 0 && index < (list.RawAdapter?.Count ?? 0):
                    list.PerformItemClick(index);
                    return null;
                case RadioGroup group:
                    var buttons = Enumerable.Range(0, group.ChildCount).Select(group.GetChildAt).OfType<RadioButton>().ToList();
                    if (index < 0 || index >= buttons.Count) return "error: no item " + index;
                    if (buttons[index].Visibility != ViewStates.Visible) return "error: item " + index + " is not shown";
                    Touch(top, buttons[index], 0, 0);
                    return null;
            }
            var property = view.GetType().GetProperties().FirstOrDefault(p => p.Name == "SelectedIndex");
            if (property == null || !property.CanWrite || index < 0) return "error: no item " + index;
            property.SetValue(view, index);
            return null;
        }

        private static string Slide(View view, string value)
        {
            if (!double.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var number)) return "error: slide <id> <value>";
            if (view is ProgressBar bar) { bar.SetProgress((int)number, true); return null; }
            var property = view.GetType().GetProperties().FirstOrDefault(p => p.Name == "CurrentValue");
            if (property == null || !property.CanWrite) return "error: " + view.GetType().Name + " does not slide";
            property.SetValue(view, Convert.ChangeType(number, property.PropertyType, System.Globalization.CultureInfo.InvariantCulture));
            return null;
        }

        /// <summary>The view of that name in the front window: an id, a type or a "text", with #n the n-th of them
        /// (else the first), among the views shown (or, not shown, among all).</summary>
        private static View Find(Activity top, string name, bool shown)
        {
            if (top == null) return null;
            var parts = System.Text.RegularExpressions.Regex.Match(name, "^(\"[^\"]*\"|[^#]*)(?:#(\\d+))?$");
            var key = parts.Groups[1].Value;
            var id = Resources.Table.Id("id", key);
            var content = (top.Dialogs.LastOrDefault(d => d.IsShowing)?.Window ?? top.Window).Content;
            return (shown ? Shown(content) : All(content)).Skip(1).Where(v => key.StartsWith("\"") ? (v as TextView)?.Text == key.Trim('"')
                : v.Id == id && id != 0 || v.GetType().Name == key).Skip(parts.Groups[2].Success ? int.Parse(parts.Groups[2].Value) - 1 : 0).FirstOrDefault();
        }

        /// <summary>The views a finger can reach, in the order of the tree: visible under visible parents, of a pager its page shown.</summary>
        private static IEnumerable<View> Shown(View view)
        {
            if (view.Visibility != ViewStates.Visible) yield break;
            yield return view;
            var group = view as ViewGroup;
            var children = view is ViewPager pager ? new[] { pager.CurrentPage } : Enumerable.Range(0, group?.ChildCount ?? 0).Select(i => group.GetChildAt(i));
            foreach (var child in children.Where(c => c != null))
                foreach (var below in Shown(child)) yield return below;
        }

        private static IEnumerable<View> All(View view)
        {
            yield return view;
            if (view is ViewGroup group)
                for (var i = 0; i < group.ChildCount; i++)
                    foreach (var below in All(group.GetChildAt(i))) yield return below;
        }

        internal static Window WindowOf(View view)
        {
            var root = view.RootView;
            lock (Task)
                return Task.Select(a => a.Window).Concat(Task.SelectMany(a => a.Dialogs).Select(d => d.Window)).FirstOrDefault(w => w.DecorView == root);
        }

        internal static void ShowToast(string text, int millis)
        {
            lock (Toasts) Toasts.Add((text, DateTime.UtcNow.AddMilliseconds(millis)));
            Log.WriteLine("toast: " + text);
        }

        /// <summary>Screen off: the top activity pauses and stops; on: it starts and resumes again.</summary>
        private static string SetScreen(bool on)
        {
            if (on == ScreenOn) return null;
            ScreenOn = on;
            var top = TopActivity;
            if (!on && top != null)
            {
                top.PerformPause(false);
                top.PerformStop();
            }
            Broadcasts.Send(new Intent(on ? Intent.ActionScreenOn : Intent.ActionScreenOff));
            if (on && top != null)
            {
                top.PerformStart(true);
                top.PerformResume();
            }
            return null;
        }

        /// <summary>Starts an activity of the app (when the UI thread next runs), or plays the system's part for an intent meant for another app.</summary>
        internal static void StartActivity(Intent intent, Activity caller, int requestCode, Fragment fragment = null)
        {
            if (intent.Component != null)
            {
                Interlocked.Increment(ref _launching);
                MainLooper.Post(() =>
                {
                    Interlocked.Decrement(ref _launching);
                    Launch(intent, caller, requestCode, fragment);
                });
                return;
            }
            switch (intent.Action)
            {
                case Intent.ActionOpenDocument:
                case Intent.ActionOpenDocumentTree:
                    _picker = (intent, caller, requestCode, fragment);
                    Log.WriteLine("picker: " + intent.Action + " " + intent.Type + " (answer with: pick <path under the data folder>, or back)");
                    break;
                case Android.Bluetooth.BluetoothAdapter.ActionRequestDiscoverable:
                    Android.Bluetooth.BluetoothAdapter.DefaultAdapter.ScanMode = Android.Bluetooth.ScanMode.ConnectableDiscoverable;
                    break;
                default:
                    Log.WriteLine("intent for another app: " + intent.Action + " " + intent.Data);
                    break;
            }
        }

        /// <summary>The user's answer to the document picker: a file or folder under the data folder (as the
        /// storage provider's URI), or none (canceled).</summary>
        private static string AnswerPicker(string path)
        {
            var picker = _picker.Value;
            Intent data = null;
            if (path != null)
            {
                var full = Path.Combine(DataPath(""), path);
                var id = Android.Provider.DocumentsContract.DocumentId(full);
                if (id == null || !(File.Exists(full) || Directory.Exists(full))) return "error: pick a file or folder under sdcard/ or sdcard1/";
                data = new Intent(picker.Intent.Action)
                {
                    Data = picker.Intent.Action == Intent.ActionOpenDocumentTree ? Android.Provider.DocumentsContract.TreeUri(id) : Android.Provider.DocumentsContract.DocumentUri(null, id)
                };
            }
            _picker = null;
            if (picker.RequestCode >= 0) Deliver(picker.Caller, picker.Fragment, picker.RequestCode, data == null ? Result.Canceled : Result.Ok, data);
            return null;
        }

        private static void Deliver(Activity caller, Fragment fragment, int requestCode, Result result, Intent data)
        {
            if (fragment != null) fragment.OnActivityResult(requestCode, result, data);
            else caller.PerformActivityResult(requestCode, result, data);
        }

        private static void Launch(Intent intent, Activity caller, int requestCode, Fragment fragment)
        {
            var previous = TopActivity;
            if (previous?.State == LifecycleState.Resumed) previous.PerformPause(true);
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            if (requestCode >= 0) (activity.ResultTo, activity.RequestCode, activity.ResultFragment) = (caller, requestCode, fragment);
            lock (Task) Task.Add(activity);
            activity.PerformCreate();
            if (!activity.IsFinishing)
            {
                activity.PerformStart(false);
                if (!activity.IsFinishing) activity.PerformResume();
            }
            if (previous != null && previous.State != LifecycleState.Destroyed && previous != TopActivity)
            {
                previous.PerformStop();
                if (previous.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true) Finish(previous, false);
            }
        }

        internal static void Finish(Activity activity) => Finish(activity, true);

        private static void Finish(Activity activity, bool post)
        {
            activity.IsFinishing = true;
            if (post) { MainLooper?.Post(() => Finish(activity, false)); return; }
            bool wasTop;
            lock (Task)
            {
                if (!Task.Contains(activity)) return;
                wasTop = Task.Last() == activity;
                if (activity.State == LifecycleState.Resumed) activity.PerformPause(false);
                Task.Remove(activity);
            }
            var next = TopActivity;
            if (wasTop && next != null && next.State != LifecycleState.Resumed)
            {
                if (next.State == LifecycleState.Created) next.PerformStart(true);
                if (activity.ResultTo == next && activity.RequestCode >= 0)
                    Deliver(next, activity.ResultFragment, activity.RequestCode, Result.Canceled, null);
                next.PerformResume();
            }
            if (activity.State >= LifecycleState.Started) activity.PerformStop();
            activity.PerformDestroy();
            if (TopActivity == null && _launching == 0 && _ended == null) Kill("no activity left");
        }

        internal static void FinishAffinity(Activity activity)
        {
            List<Activity> below;
            lock (Task) below = Task.Take(Task.IndexOf(activity) + 1).Reverse().ToList();
            foreach (var a in below) Finish(a);
        }

        /// <summary>The start project's part: starts the app, shows its screen whenever it changes and performs
        /// each input line until quit, the end of the input, or the end of the app.</summary>
        public static int Run(Assembly app, TextReader input, TextWriter output)
        {
            var log = Log;
            Log = output;
            try
            {
                Start(app);
                // Input is read on its own thread, so the screen is printed whenever it changes, not only after a line.
                var lines = new System.Collections.Concurrent.BlockingCollection<string>();
                new Thread(() => { string l; while ((l = input.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true }.Start();
                string shown = null;
                while (true)
                {
                    WaitIdle();
                    if (_ended != null) break;
                    var screen = Screen();
                    if (screen != shown) output.Write(shown = screen);
                    output.Flush();
                    if (!lines.TryTake(out var line, 200))
                    {
                        if (lines.IsCompleted) break;
                        continue;
                    }
                    if (line.Trim() == "quit") break;
                    Input(line);
                }
                return _ended == null || _ended == "no activity left" ? 0 : 1;
            }
            finally
            {
                Stop();
                Log = log;
            }
        }
    }

    /// <summary>Receivers registered by contexts (and for system broadcasts, those the app's manifest declares).</summary>
    internal sealed class Broadcasts
    {
        private readonly bool _system;
        private readonly List<(BroadcastReceiver Receiver, IntentFilter Filter, Context Context)> _receivers = new List<(BroadcastReceiver, IntentFilter, Context)>();

        public Broadcasts(bool system) { _system = system; }

        public Intent Register(BroadcastReceiver receiver, IntentFilter filter, Context context = null)
        {
            lock (_receivers) _receivers.Add((receiver, filter, context ?? AndroidHost.App));
            if (!_system || !filter.Actions.Contains(Intent.ActionBatteryChanged)) return null;
            var battery = AndroidHost.Setting(AndroidHost.BatterySetting, "100,100,4200").Split(',').Select(int.Parse).ToArray();
            var sticky = new Intent(Intent.ActionBatteryChanged).PutExtra("level", battery[0]).PutExtra("scale", battery[1]).PutExtra("voltage", battery[2]);
            AndroidHost.MainLooper.Post(() => receiver.OnReceive(context ?? AndroidHost.App, sticky));
            return sticky;
        }

        public void Unregister(BroadcastReceiver receiver)
        {
            lock (_receivers)
                if (_receivers.RemoveAll(r => r.Receiver == receiver) == 0) throw new ArgumentException("Receiver not registered: " + receiver);
        }

        /// <summary>Delivers on the UI thread (when it next runs) to each receiver whose filter has the action.</summary>
        public void Send(Intent intent)
        {
            List<(BroadcastReceiver Receiver, IntentFilter Filter, Context Context)> targets;
            lock (_receivers) targets = _receivers.Where(r => r.Filter.Actions.Contains(intent.Action)).ToList();
            if (_system)
                foreach (var type in AndroidHost.AppAssembly.GetTypes().Where(t => t.IsDefined(typeof(BroadcastReceiverAttribute))
                             && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(intent.Action))))
                    targets.Add(((BroadcastReceiver)Activator.CreateInstance(type, true), null, AndroidHost.App));
            AndroidHost.MainLooper?.Post(() =>
            {
                foreach (var target in targets) target.Receiver.OnReceive(target.Context, intent);
            });
        }

        public void Clear()
        {
            lock (_receivers) _receivers.Clear();
        }
    }
}
