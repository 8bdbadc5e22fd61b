// Stand-in for the smaller Android namespaces the app uses: Net (Uri, Wi-Fi), Provider (the storage documents
// provider over the host's folders, MediaStore), Database, Text, Util (XML attributes), InputMethodServices.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;

namespace Android.Net
{
    /// <summary>A URI as Android parses it: scheme:[//authority]path[?query][#fragment]; parsing never fails.</summary>
    public class Uri : Java.Lang.Object
    {
        private readonly string _text;

        private Uri(string text) { _text = text; }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public string Scheme
        {
            get
            {
                var colon = _text.IndexOf(':');
                return colon > 0 && _text.IndexOf('/') is var slash && (slash < 0 || colon < slash) ? _text.Substring(0, colon) : null;
            }
        }

        private string Rest => Scheme == null ? _text : _text.Substring(Scheme.Length + 1);

        public string Authority => Rest.StartsWith("//") ? Rest.Substring(2).Split('/', '?', '#')[0] : null;

        public string Path
        {
            get
            {
                var rest = Rest.StartsWith("//") ? Rest.Substring(2 + Authority.Length) : Rest;
                return System.Uri.UnescapeDataString(rest.Split('?', '#')[0]);
            }
        }

        public string LastPathSegment => PathSegments.LastOrDefault();

        internal string[] PathSegments =>
            (Rest.StartsWith("//") ? Rest.Substring(2 + Authority.Length) : Rest).Split('?', '#')[0].Split('/', StringSplitOptions.RemoveEmptyEntries)
            .Select(System.Uri.UnescapeDataString).ToArray();

        public override string ToString() => _text;
    }
}

namespace Android.Net.Wifi
{
    public class WifiManager : Java.Lang.Object
    {
        internal static WifiManager Instance = new WifiManager();

        public bool IsWifiEnabled { get; private set; } = true;

        public bool SetWifiEnabled(bool enabled)
        {
            // Always succeeds and just flips the flag. On Android from API level 29, an ordinary
            // app cannot change the Wi-Fi state and this call returns false.
            IsWifiEnabled = enabled;
            return true;
        }
    }
}

namespace Android.Provider
{
    /// <summary>The storage documents provider: document ids VOLUME:PATH, where volume primary is the shared
    /// storage (sdcard under the data folder) and 0000-0001 the removable card (sdcard1).</summary>
    public static class DocumentsContract
    {
        internal const string Authority = "com.android.externalstorage.documents";
        private static readonly string[] Volumes = { "primary", "0000-0001" };
        private static readonly string[] Roots = { "sdcard", "sdcard1" };

        public static bool IsDocumentUri(Context context, Android.Net.Uri uri)
        {
            // The context is ignored and the authority is not checked, so any content URI with
            // these path shapes counts. Android also requires the authority to belong to an
            // installed documents provider.
            var segments = uri?.PathSegments;
            return uri?.Scheme == "content" && segments.Length >= 2 && (segments[0] == "document" || (segments.Length >= 4 && segments[0] == "tree" && segments[2] == "document"));
        }

        public static string GetDocumentId(Android.Net.Uri documentUri)
        {
            if (!IsDocumentUri(null, documentUri)) throw new ArgumentException("Invalid URI: " + documentUri);
            // Takes the last segment, where Android takes the one after document (index 1, or
            // index 3 for tree URIs). The two differ when more segments follow.
            return documentUri.PathSegments.Last();
        }

        /// <summary>The file or folder a document (or tree) URI of this provider names; null for other URIs.</summary>
        internal static string FileOf(Android.Net.Uri uri)
        {
            if (uri.Scheme != "content" || uri.Authority != Authority) return null;
            var id = uri.PathSegments.Last();
            var colon = id.IndexOf(':');
            var volume = Array.IndexOf(Volumes, colon < 0 ? id : id.Substring(0, colon));
            if (volume < 0) return null;
            return System.IO.Path.Combine(AndroidHost.DataPath(Roots[volume]), colon < 0 ? "" : id.Substring(colon + 1));
        }

        /// <summary>The document id of a path under the data folder (sdcard/... or sdcard1/...).</summary>
        internal static string DocumentId(string path)
        {
            var relative = System.IO.Path.GetRelativePath(AndroidHost.DataPath(""), System.IO.Path.GetFullPath(path)).Replace('\\', '/');
            var root = relative.Split('/')[0];
            var volume = Array.IndexOf(Roots, root);
            if (volume < 0) return null;
            return Volumes[volume] + ":" + (relative.Length > root.Length ? relative.Substring(root.Length + 1) : "");
        }

        internal static Android.Net.Uri TreeUri(string documentId) =>
            Android.Net.Uri.Parse("content://" + Authority + "/tree/" + System.Uri.EscapeDataString(documentId));

        internal static Android.Net.Uri DocumentUri(string treeId, string documentId) =>
            Android.Net.Uri.Parse("content://" + Authority + (treeId == null ? "" : "/tree/" + System.Uri.EscapeDataString(treeId))
                                  + "/document/" + System.Uri.EscapeDataString(documentId));
    }

    public static class MediaStore
    {
        public static class Images
        {
            public static class Media
            {
                public static Android.Net.Uri ExternalContentUri => Android.Net.Uri.Parse("content://media/external/images/media");

                public static Bitmap GetBitmap(ContentResolver cr, Android.Net.Uri url)
                {
                    using (var stream = cr.OpenInputStream(url)) return Bitmap.Decode(stream);
                }
            }
        }

        public static class Video
        {
            public static class Media
            {
                public static Android.Net.Uri ExternalContentUri => Android.Net.Uri.Parse("content://media/external/video/media");
            }
        }

        public static class Audio
        {
            public static class Media
            {
                public static Android.Net.Uri ExternalContentUri => Android.Net.Uri.Parse("content://media/external/audio/media");
            }
        }
    }
}

namespace Android.Database
{
    public interface ICursor
    {
        bool MoveToFirst();
        int GetColumnIndexOrThrow(string columnName);
        string GetString(int columnIndex);
        void Close();
    }
}

namespace Android.Text
{
    public interface ISpanned : Java.Lang.ICharSequence
    {
        string SubSequence(int start, int end);
    }

    public interface IInputFilter
    {
        Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend);
    }
}

namespace Android.Util
{
    public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2 }

    public class TypedValue : Java.Lang.Object
    {
        public int Data { get; set; }
    }

    public interface IAttributeSet
    {
        int AttributeCount { get; }
        string GetAttributeName(int index);
        string GetAttributeValue(int index);

        /// <summary>The value of an attribute; a null namespace takes the app's (res-auto) before Android's.</summary>
        string GetAttributeValue(string namespaceURI, string name);
    }

    /// <summary>The attributes of a layout element.</summary>
    internal sealed class XmlAttributes : IAttributeSet
    {
        public const string Android = "http://schemas.android.com/apk/res/android";
        private readonly List<XAttribute> _attributes;

        public XmlAttributes(XElement element) { _attributes = element.Attributes().Where(a => !a.IsNamespaceDeclaration).ToList(); }

        public int AttributeCount => _attributes.Count;
        public string GetAttributeName(int index) => _attributes[index].Name.LocalName;
        public string GetAttributeValue(int index) => _attributes[index].Value;

        public string GetAttributeValue(string namespaceURI, string name) =>
            (namespaceURI != null ? _attributes.FirstOrDefault(a => a.Name.NamespaceName == namespaceURI && a.Name.LocalName == name)
                : _attributes.Where(a => a.Name.LocalName == name).OrderBy(a => a.Name.NamespaceName == Android).FirstOrDefault())?.Value;
    }
}

namespace Android.InputMethodServices
{
    public class Keyboard : Java.Lang.Object
    {
    }

    public class KeyboardView : Android.Views.View
    {
        public KeyboardView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }

        public new virtual void OnDraw(Canvas canvas) { }
    }
}

namespace Android.Webkit
{
    /// <summary>(The namespace exists on Android; nothing of it is used.)</summary>
    internal static class Namespace
    {
    }
}

namespace Android.OS
{
    public interface IParcelable
    {
    }
}
