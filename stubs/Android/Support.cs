// Stand-in for the Android support libraries (v4, v13): FragmentActivity, ContextCompat, LocalBroadcastManager,
// DocumentFile over the storage documents provider, ViewPager with its (fragment) pager adapters.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Provider;
using Android.Util;
using Android.Views;

namespace Android.Support.V4.App
{
    public class FragmentActivity : Activity
    {
    }
}

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        public static int GetColor(Context context, int id) => context.Resources.GetColor(id, context.Theme);
        public static Java.IO.File[] GetExternalFilesDirs(Context context, string type) => context.GetExternalFilesDirs(type);
    }

    /// <summary>Broadcasts within the app only.</summary>
    public class LocalBroadcastManager : Java.Lang.Object
    {
        private static readonly LocalBroadcastManager Instance = new LocalBroadcastManager();

        public static LocalBroadcastManager GetInstance(Context context) => Instance;

        public void RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) => AndroidHost.LocalBroadcasts.Register(receiver, filter);

        public void UnregisterReceiver(BroadcastReceiver receiver) => AndroidHost.LocalBroadcasts.Unregister(receiver);

        public bool SendBroadcast(Intent intent)
        {
            AndroidHost.LocalBroadcasts.Send(intent);
            // Returns true whether or not any receiver matched, unlike Android's
            // LocalBroadcastManager, which returns false when no receiver took the intent.
            return true;
        }
    }
}

namespace Android.Support.V4.Provider
{
    /// <summary>A document (file or folder) of the storage documents provider, within the tree it was reached from.</summary>
    public class DocumentFile : Java.Lang.Object
    {
        private readonly string _treeId, _path;

        private DocumentFile(string treeId, string path)
        {
            _treeId = treeId;
            _path = path;
        }

        public static DocumentFile FromTreeUri(Context context, Android.Net.Uri treeUri) =>
            new DocumentFile(treeUri.PathSegments.ElementAtOrDefault(1), DocumentsContract.FileOf(treeUri) ?? throw new ArgumentException("Invalid URI: " + treeUri));

        public static DocumentFile FromSingleUri(Context context, Android.Net.Uri singleUri) =>
            new DocumentFile(null, DocumentsContract.FileOf(singleUri) ?? throw new ArgumentException("Invalid URI: " + singleUri));

        public Android.Net.Uri Uri => DocumentsContract.DocumentUri(_treeId, DocumentsContract.DocumentId(_path));
        public string Name => Path.GetFileName(_path.TrimEnd('/', '\\'));
        public bool IsDirectory => Directory.Exists(_path);
        public bool IsFile => File.Exists(_path);

        public string Type
        {
            get
            {
                // A folder reports the directory MIME type here, while the support library's
                // DocumentFile gives null for a folder's type.
                if (IsDirectory) return "vnd.android.document/directory";
                // Other types come from the file extension, with only these cases, where Android
                // asks the provider for the document's type; a .webp file, for example, gives
                // application/octet-stream here.
                switch (Path.GetExtension(_path).ToLowerInvariant())
                {
                    case ".jpg": case ".jpeg": return "image/jpeg";
                    case ".png": return "image/png";
                    case ".gif": return "image/gif";
                    case ".bmp": return "image/bmp";
                    case ".txt": return "text/plain";
                    default: return "application/octet-stream";
                }
            }
        }

        public bool Exists() => IsDirectory || IsFile;

        public DocumentFile[] ListFiles() =>
            Directory.GetFileSystemEntries(_path).OrderBy(p => p, StringComparer.Ordinal).Select(p => new DocumentFile(_treeId, p)).ToArray();

        /// <summary>A new empty file; the provider gives it the extension of its type and a free name, as Android's does.</summary>
        public DocumentFile CreateFile(string mimeType, string displayName)
        {
            // Only these three types get an extension here, while Android's provider derives the
            // extension from any MIME type it knows.
            var extension = mimeType == "text/plain" ? ".txt" : mimeType == "image/jpeg" ? ".jpg" : mimeType == "image/png" ? ".png" : "";
            if (!displayName.EndsWith(extension, StringComparison.OrdinalIgnoreCase)) displayName += extension;
            var path = Free(displayName);
            File.Create(path).Dispose();
            return new DocumentFile(_treeId, path);
        }

        public DocumentFile CreateDirectory(string displayName)
        {
            var path = Free(displayName);
            Directory.CreateDirectory(path);
            return new DocumentFile(_treeId, path);
        }

        private string Free(string name)
        {
            var path = Path.Combine(_path, name);
            for (var n = 1; File.Exists(path) || Directory.Exists(path); n++)
                path = Path.Combine(_path, Path.GetFileNameWithoutExtension(name) + " (" + n + ")" + Path.GetExtension(name));
            return path;
        }
    }
}

namespace Android.Support.V4.View
{
    public abstract class PagerAdapter : Java.Lang.Object
    {
        public const int PositionNone = -2;
        public const int PositionUnchanged = -1;
        internal event Action Changed;

        public abstract int Count { get; }

        public virtual int GetItemPosition(Java.Lang.Object @object) => PositionUnchanged;

        /// <summary>
        /// Items are never checked again through GetItemPosition here, so PositionNone removes no
        /// page, unlike Android's ViewPager, which destroys such pages when the data set changes.
        /// </summary>
        public virtual void NotifyDataSetChanged() => Changed?.Invoke();

        /// <summary>Makes the page at a position in the pager.</summary>
        internal abstract Java.Lang.Object InstantiateItem(ViewGroup container, int position);

        internal abstract Android.Views.View ViewOf(Java.Lang.Object item);
    }

    /// <summary>Pages side by side: keeps the pages within OffscreenPageLimit of the current one made; shows the current one.</summary>
    public class ViewPager : ViewGroup
    {
        private PagerAdapter _adapter;
        private readonly Dictionary<int, Java.Lang.Object> _items = new Dictionary<int, Java.Lang.Object>();
        private int _limit = 1;

        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public int CurrentItem { get; private set; }

        public event EventHandler<PageSelectedEventArgs> PageSelected;

        public PagerAdapter Adapter
        {
            get => _adapter;
            set
            {
                if (_adapter != null) _adapter.Changed -= Populate;
                _items.Clear();
                _adapter = value;
                CurrentItem = 0;
                if (value == null) return;
                value.Changed += Populate;
                // Pages are made in the pager's first layout pass, once it is in its window.
                Post(Populate);
            }
        }

        public int OffscreenPageLimit
        {
            get => _limit;
            set
            {
                _limit = Math.Max(1, value);
                if (_adapter != null) Post(Populate);
            }
        }

        /// <summary>
        /// smoothScroll is ignored, so the page changes at once with no animation.
        /// </summary>
        public void SetCurrentItem(int item, bool smoothScroll)
        {
            if (_adapter == null || _adapter.Count == 0) return;
            item = Math.Max(0, Math.Min(_adapter.Count - 1, item));
            if (item == CurrentItem) return;
            CurrentItem = item;
            Populate();
            PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
        }

        /// <summary>The view of the page shown.</summary>
        internal Android.Views.View CurrentPage => _adapter != null && _items.TryGetValue(CurrentItem, out var item) ? _adapter.ViewOf(item) : null;

        private void Populate()
        {
            if (_adapter == null) return;
            // Pages that fall outside the limit after a move are kept here, where Android's
            // ViewPager destroys them.
            for (var position = Math.Max(0, CurrentItem - _limit); position <= Math.Min(_adapter.Count - 1, CurrentItem + _limit); position++)
                if (!_items.ContainsKey(position)) _items[position] = _adapter.InstantiateItem(this, position);
        }

        public class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position) { Position = position; }

            public int Position { get; }
        }
    }
}

namespace Android.Support.V13.App
{
    /// <summary>A fragment per page, added to the pager through the given manager and kept there.</summary>
    public abstract class FragmentPagerAdapter : Android.Support.V4.View.PagerAdapter
    {
        private readonly FragmentManager _manager;

        protected FragmentPagerAdapter(FragmentManager fm) { _manager = fm; }

        public abstract Fragment GetItem(int position);

        internal override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            var tag = "android:switcher:" + container.Id + ":" + position;
            var fragment = _manager.FindFragmentByTag(tag) ?? GetItem(position);
            if (!_manager.Added.Contains(fragment)) _manager.Execute(_manager.BeginTransaction().Add(container.Id, fragment, tag));
            return fragment;
        }

        internal override Android.Views.View ViewOf(Java.Lang.Object item) => ((Fragment)item).View;
    }
}

namespace Android.Support.V4.Widget
{
    /// <summary>(The namespace exists in the support library; nothing of it is used.)</summary>
    internal static class Namespace
    {
    }
}
