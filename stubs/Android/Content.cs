// Stand-in for Android.Content (+ .PM, .Res): contexts, intents, broadcasts, preferences, clipboard,
// the content resolver, resources, themes and assets of the app the host runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Android.App;
using Android.Content.Res;
using Android.OS;
using Android.Views;

namespace Android.Content
{
    public enum FileCreationMode { Private = 0, WorldReadable = 1, WorldWriteable = 2, Append = 32768 }

    [Flags]
    public enum ActivityFlags { GrantReadUriPermission = 1, GrantWriteUriPermission = 2, NewTask = 268435456, ClearTop = 67108864 }

    public class Context : Java.Lang.Object
    {
        public const string ClipboardService = "clipboard";
        public const string InputMethodService = "input_method";
        public const string LayoutInflaterService = "layout_inflater";
        public const string PowerService = "power";
        public const string WifiService = "wifi";

        public virtual Context ApplicationContext => AndroidHost.App;
        public Resources Resources => AndroidHost.Resources;
        public AssetManager Assets => AndroidHost.Resources.Assets;
        public virtual Resources.Theme Theme => AndroidHost.Resources.AppTheme;
        public ContentResolver ContentResolver => ContentResolver.Instance;
        public Java.IO.File FilesDir => new Java.IO.File(AndroidHost.DataPath("files"));

        public string GetString(int resId) => Resources.GetString(resId);

        public virtual void StartActivity(Intent intent) => AndroidHost.StartActivity(intent, null, -1);
        public void StartActivity(Type type) => StartActivity(new Intent(this, type));

        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) => AndroidHost.Broadcasts.Register(receiver, filter, this);
        public void UnregisterReceiver(BroadcastReceiver receiver) => AndroidHost.Broadcasts.Unregister(receiver);

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case PowerService: return new PowerManager();
                case InputMethodService: return new Android.Views.InputMethods.InputMethodManager();
                case ClipboardService: return ClipboardManager.Instance;
                case WifiService: return Android.Net.Wifi.WifiManager.Instance;
                case LayoutInflaterService: return new LayoutInflater(this);
                default: return null;
            }
        }

        /// <summary>
        /// The mode is ignored here, and values live in a JSON file rather than the XML file
        /// Android keeps under shared_prefs.
        /// </summary>
        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Get(name);

        /// <summary>
        /// Only files are listed, not subfolders; Android's fileList names every entry of the files
        /// directory, folders included.
        /// </summary>
        public string[] FileList() => Directory.GetFiles(FilesDir.Path).Select(Path.GetFileName).ToArray();

        public Stream OpenFileOutput(string name, FileCreationMode mode)
        {
            var path = Path.Combine(FilesDir.Path, name);
            return new FileStream(path, mode == FileCreationMode.Append ? FileMode.Append : FileMode.Create, FileAccess.Write);
        }

        /// <summary>The app's folder on each storage: the shared one, then the removable card when there is one.</summary>
        public Java.IO.File[] GetExternalFilesDirs(string type)
        {
            var roots = new[] { "sdcard", "sdcard1" }.Where(r => Directory.Exists(AndroidHost.DataPath(r)));
            return roots.Select(r =>
            {
                var path = Path.Combine(AndroidHost.DataPath(r), "Android", "data", AndroidHost.PackageName, "files", type ?? "");
                Directory.CreateDirectory(path);
                return new Java.IO.File(path);
            }).ToArray();
        }
    }

    public class ContextWrapper : Context
    {
        public ContextWrapper(Context baseContext) { BaseContext = baseContext; }

        public Context BaseContext { get; }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionBatteryChanged = "android.intent.action.BATTERY_CHANGED";
        public const string ActionScreenOn = "android.intent.action.SCREEN_ON";
        public const string ActionScreenOff = "android.intent.action.SCREEN_OFF";
        public const string ActionBootCompleted = "android.intent.action.BOOT_COMPLETED";
        public const string ActionOpenDocument = "android.intent.action.OPEN_DOCUMENT";
        public const string ActionOpenDocumentTree = "android.intent.action.OPEN_DOCUMENT_TREE";

        internal readonly Dictionary<string, object> Extras = new Dictionary<string, object>();

        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        /// <summary>
        /// The context is ignored and only the activity type is kept; Android builds a component
        /// name from the context's package and the class.
        /// </summary>
        public Intent(Context packageContext, Type type) { Component = type; }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string Type { get; private set; }
        public ActivityFlags Flags { get; private set; }

        /// <summary>The activity class an explicit intent names.</summary>
        internal Type Component { get; }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        /// <summary>
        /// Data is left as it was, whereas Android's setType clears any data set before; likewise
        /// setting Data here leaves Type unchanged, where Android's setData clears it.
        /// </summary>
        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent PutExtra(string name, string value) => Put(name, value);
        public Intent PutExtra(string name, int value) => Put(name, value);
        public Intent PutExtra(string name, bool value) => Put(name, value);
        public Intent PutExtra(string name, IParcelable value) => Put(name, value);

        private Intent Put(string name, object value)
        {
            Extras[name] = value;
            return this;
        }

        public string GetStringExtra(string name) => Extras.TryGetValue(name, out var v) ? v as string : null;
        public int GetIntExtra(string name, int defaultValue) => Extras.TryGetValue(name, out var v) && v is int i ? i : defaultValue;
        public bool GetBooleanExtra(string name, bool defaultValue) => Extras.TryGetValue(name, out var v) && v is bool b ? b : defaultValue;
        public Java.Lang.Object GetParcelableExtra(string name) => Extras.TryGetValue(name, out var v) ? v as Java.Lang.Object : null;
    }

    public class IntentFilter : Java.Lang.Object
    {
        internal readonly List<string> Actions = new List<string>();

        public IntentFilter(string action) { Actions.Add(action); }

        public void AddAction(string action) => Actions.Add(action);
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    /// <summary>A receiver the app declares in its manifest: the host creates it for each broadcast it filters.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }

        public string[] Actions { get; }
        public int Priority { get; set; }
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        bool Commit();
    }

    /// <summary>Preferences kept in a JSON file, shared_prefs/NAME.json under the data folder.</summary>
    internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        private static readonly Dictionary<string, SharedPreferences> Open = new Dictionary<string, SharedPreferences>();
        private readonly string _path;
        private readonly Dictionary<string, string> _values;

        private SharedPreferences(string path)
        {
            _path = path;
            _values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
        }

        public static SharedPreferences Get(string name)
        {
            var path = Path.Combine(AndroidHost.DataPath("shared_prefs"), name + ".json");
            lock (Open)
            {
                if (!Open.TryGetValue(path, out var prefs)) Open[path] = prefs = new SharedPreferences(path);
                return prefs;
            }
        }

        internal static void Forget()
        {
            lock (Open) Open.Clear();
        }

        public string GetString(string key, string defValue)
        {
            lock (_values) return _values.TryGetValue(key, out var value) ? value : defValue;
        }

        public ISharedPreferencesEditor Edit() => new Editor(this);

        private sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            private readonly SharedPreferences _prefs;
            private readonly Dictionary<string, string> _changes = new Dictionary<string, string>();

            public Editor(SharedPreferences prefs) { _prefs = prefs; }

            public ISharedPreferencesEditor PutString(string key, string value)
            {
                lock (_changes) _changes[key] = value;
                return this;
            }

            public bool Commit()
            {
                lock (_prefs._values)
                {
                    lock (_changes)
                    {
                        foreach (var change in _changes) _prefs._values[change.Key] = change.Value;
                        _changes.Clear();
                    }
                    File.WriteAllText(_prefs._path, JsonSerializer.Serialize(_prefs._values));
                }
                // Always true: a failed write throws from File.WriteAllText instead, where
                // Android's commit returns false.
                return true;
            }
        }
    }

    public class ClipData : Java.Lang.Object
    {
        private ClipData(string label, string text) { Label = label; Text = text; }

        public string Label { get; }
        public string Text { get; }

        public static ClipData NewPlainText(string label, string text) => new ClipData(label, text);
    }

    public class ClipboardManager : Java.Lang.Object
    {
        internal static ClipboardManager Instance = new ClipboardManager();

        public ClipData PrimaryClip { get; set; }
    }

    public class UriPermission : Java.Lang.Object
    {
        internal UriPermission(Android.Net.Uri uri) { Uri = uri; }

        public Android.Net.Uri Uri { get; }
    }

    /// <summary>Opens content: the host's documents provider (storage folders) and plain file paths;
    /// no other provider exists, so queries find nothing.</summary>
    public class ContentResolver : Java.Lang.Object
    {
        internal static readonly ContentResolver Instance = new ContentResolver();
        private static string PermissionsFile => Path.Combine(AndroidHost.DataPath(""), "uri_permissions.json");

        public IList<UriPermission> PersistedUriPermissions => ReadPermissions().Select(u => new UriPermission(Android.Net.Uri.Parse(u))).ToList();

        /// <summary>
        /// The flags are ignored and no grant is checked, so any URI is kept; Android throws a
        /// SecurityException when no persistable grant exists for it.
        /// </summary>
        public void TakePersistableUriPermission(Android.Net.Uri uri, ActivityFlags modeFlags)
        {
            var uris = ReadPermissions();
            if (!uris.Contains(uri.ToString())) uris.Add(uri.ToString());
            File.WriteAllText(PermissionsFile, JsonSerializer.Serialize(uris));
        }

        private static List<string> ReadPermissions() =>
            File.Exists(PermissionsFile) ? JsonSerializer.Deserialize<List<string>>(File.ReadAllText(PermissionsFile)) : new List<string>();

        public Stream OpenInputStream(Android.Net.Uri uri) => File.OpenRead(FileOf(uri));

        public Stream OpenOutputStream(Android.Net.Uri uri) => new FileStream(FileOf(uri), FileMode.Create, FileAccess.Write);

        /// <summary>
        /// Always null here, even for the document URIs this resolver can open, whereas Android's
        /// documents provider answers such queries with a cursor.
        /// </summary>
        public Android.Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder) => null;

        private static string FileOf(Android.Net.Uri uri) =>
            Android.Provider.DocumentsContract.FileOf(uri) ?? (uri.Scheme == null || uri.Scheme == "file" ? uri.Path : throw new FileNotFoundException("No content provider: " + uri));
    }

    public static class ContentUris
    {
        public static Android.Net.Uri WithAppendedId(Android.Net.Uri contentUri, long id) => Android.Net.Uri.Parse(contentUri.ToString().TrimEnd('/') + "/" + id);
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }
}

namespace Android.Content.Res
{
    public class AssetManager : Java.Lang.Object
    {
        /// <summary>A file of the app's Assets/ folder (embedded in its assembly as Assets/PATH).</summary>
        public Stream Open(string fileName) =>
            AndroidHost.AppAssembly.GetManifestResourceStream("Assets/" + fileName) ?? throw new Java.IO.IOException(fileName);
    }

    /// <summary>The app's resources: names and ids from its Resource class, values from Resources/values/*.xml.</summary>
    public class Resources : Java.Lang.Object
    {
        internal readonly ResourceTable Table;
        internal Resources(ResourceTable table) { Table = table; AppTheme = new Theme(this); }

        public AssetManager Assets { get; } = new AssetManager();
        internal Theme AppTheme { get; }

        public string GetString(int id) => Table.String(id);
        public string GetString(int id, params object[] formatArgs) => JavaFormat.Format(Table.String(id), formatArgs);
        public string[] GetStringArray(int id) => Table.Array(id);
        public int GetColor(int id, Theme theme) => Table.Color(id);
        public Android.Graphics.Drawables.Drawable GetDrawable(int id, Theme theme) => Table.Drawable(id);

        public string GetResourceEntryName(int id) => Table.Name(id);
        public string GetResourceTypeName(int id) => Table.TypeName(id);
        /// <summary>
        /// Always the app's package, even for ids of framework resources, for which Android answers
        /// "android".
        /// </summary>
        public string GetResourcePackageName(int id) => AndroidHost.PackageName;

        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message) { }
        }

        /// <summary>A theme: the style it applies (and that style's parents) answers attributes.</summary>
        public class Theme : Java.Lang.Object
        {
            private readonly Resources _resources;
            internal int StyleId;

            internal Theme(Resources resources) { _resources = resources; }

            /// <summary>
            /// Only the attributes written in the XML set are read; the default style attribute,
            /// the default style and the theme are ignored, though Android consults them for
            /// attributes the XML leaves out.
            /// </summary>
            public TypedArray ObtainStyledAttributes(Android.Util.IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes) =>
                new TypedArray(_resources.Table, set, attrs);

            public bool ResolveAttribute(int resid, Android.Util.TypedValue outValue, bool resolveRefs)
            {
                var value = _resources.Table.StyleItem(StyleId, _resources.Table.Name(resid));
                if (value == null) return false;
                outValue.Data = _resources.Table.Int(value);
                return true;
            }
        }
    }

    /// <summary>Values of a view's XML attributes, in the order of a styleable's attributes.</summary>
    public class TypedArray : Java.Lang.Object
    {
        private readonly ResourceTable _table;
        private readonly string[] _names, _values;

        internal TypedArray(ResourceTable table, Android.Util.IAttributeSet set, int[] attrs)
        {
            _table = table;
            _names = attrs.Select(table.Name).ToArray();
            _values = _names.Select(name => name == null ? null : set?.GetAttributeValue(null, name)).ToArray();
        }

        public bool HasValue(int index) => _values[index] != null;
        public string GetString(int index) => _values[index] == null ? null : _table.Resolve(_values[index]);

        /// <summary>The value as a whole number; the default where it is none (a dimension, a fraction).</summary>
        public int GetInt(int index, int defValue)
        {
            try { return _values[index] == null ? defValue : _table.Int(_values[index], _names[index]); }
            catch (FormatException) { return defValue; }
        }

        public float GetFloat(int index, float defValue) =>
            float.TryParse(GetString(index), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var value) ? value : defValue;

        /// <summary>
        /// Does nothing, so the array stays usable; Android returns it to a pool, and later calls
        /// on a recycled array throw.
        /// </summary>
        public void Recycle() { }
    }
}
