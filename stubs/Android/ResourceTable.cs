// Stand-in for Android's resource table (aapt's output): ids from the app's Resource class, files and
// values from the Resources/ files embedded in the app's assembly.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Android.Content.Res
{
    internal sealed class ResourceTable
    {
        private static readonly Dictionary<string, string> TypeNames = new Dictionary<string, string>
        {
            ["Attribute"] = "attr", ["Array"] = "array", ["Color"] = "color", ["Drawable"] = "drawable", ["Id"] = "id",
            ["Layout"] = "layout", ["Mipmap"] = "mipmap", ["String"] = "string", ["Style"] = "style"
        };

        private readonly Assembly _app;
        private readonly Dictionary<int, (string Type, string Name)> _names = new Dictionary<int, (string, string)>();
        private readonly Dictionary<(string, string), int> _ids = new Dictionary<(string, string), int>();
        private readonly Dictionary<(string, string), XElement> _values = new Dictionary<(string, string), XElement>();
        private readonly Dictionary<string, XElement> _attrs = new Dictionary<string, XElement>();

        public ResourceTable(Assembly app)
        {
            _app = app;
            var resource = app.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.Namespace == app.GetName().Name)
                           ?? app.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType("Layout") != null);
            foreach (var nested in resource?.GetNestedTypes() ?? Type.EmptyTypes)
            {
                if (!TypeNames.TryGetValue(nested.Name, out var type)) continue;
                foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                {
                    var id = (int)field.GetValue(null);
                    _names[id] = (type, field.Name);
                    _ids[(type, field.Name)] = id;
                }
            }
            // Only files directly under values/ are read, so qualified folders such as values-de
            // are never used. Android picks the values that match the device's configuration.
            foreach (var file in Files("Resources/values/"))
            {
                foreach (var element in Xml(file).Root.Elements())
                {
                    var name = (string)element.Attribute("name");
                    var kind = element.Name.LocalName;
                    if (kind == "declare-styleable")
                        foreach (var attr in element.Elements("attr")) _attrs[(string)attr.Attribute("name")] = attr;
                    else if (kind == "attr") _attrs[name] = element;
                    else if (name != null)
                        _values[(kind == "item" ? (string)element.Attribute("type") : kind.EndsWith("array") ? "array" : kind, name.Replace('.', '_'))] = element;
                }
            }
        }

        public IEnumerable<string> Files(string prefix) => _app.GetManifestResourceNames().Where(n => n.StartsWith(prefix, StringComparison.Ordinal));

        public XDocument Xml(string logicalName)
        {
            using (var stream = _app.GetManifestResourceStream(logicalName))
                return stream == null ? null : XDocument.Load(stream, LoadOptions.None);
        }

        public string Name(int id) => _names.TryGetValue(id, out var n) ? n.Name : null;
        public string TypeName(int id) => _names.TryGetValue(id, out var n) ? n.Type : null;
        public int Id(string type, string name) => _ids.TryGetValue((type, name), out var id) ? id : 0;

        private XElement Value(string type, int id)
        {
            var name = Name(id);
            if (name != null && _values.TryGetValue((type, name), out var element)) return element;
            throw new Resources.NotFoundException($"Resource ID #0x{id:x}");
        }

        public string String(int id) => Text(Value("string", id).Value);

        public string[] Array(int id) => Value("array", id).Elements("item").Select(i => Resolve(Text(i.Value))).ToArray();

        public int Color(int id) => Int(Value("color", id).Value.Trim());

        public XDocument Layout(int id) => Xml("Resources/layout/" + Name(id) + ".axml") ?? Xml("Resources/layout/" + Name(id) + ".xml")
                                           ?? throw new Resources.NotFoundException($"Layout ID #0x{id:x}");

        /// <summary>A drawable of the kind its file makes: vector, clip or colour XML; any other file a plain one.</summary>
        public Android.Graphics.Drawables.Drawable Drawable(int id)
        {
            var name = Name(id);
            // The first drawable or mipmap file with this name wins, whatever its density folder.
            // Android chooses the folder that best matches the screen density.
            var file = Files("Resources/").FirstOrDefault(f => (f.StartsWith("Resources/drawable") || f.StartsWith("Resources/mipmap"))
                                                            && Path.GetFileNameWithoutExtension(f) == name);
            if (file == null) throw new Resources.NotFoundException($"Drawable ID #0x{id:x}");
            var xml = file.EndsWith(".xml") ? Xml(file) : null;
            var image = new MemoryStream();
            if (xml == null) using (var stream = _app.GetManifestResourceStream(file)) stream.CopyTo(image);
            var drawable = xml?.Root.Name.LocalName == "vector" ? new Android.Graphics.Drawables.VectorDrawable()
                : xml?.Root.Name.LocalName == "clip" ? new Android.Graphics.Drawables.ClipDrawable()
                : xml?.Root.Name.LocalName == "color" ? new Android.Graphics.Drawables.ColorDrawable(new Android.Graphics.Color(Int((string)xml.Root.Attributes().First(a => a.Name.LocalName == "color"))))
                : new Android.Graphics.Drawables.Drawable();
            drawable.Name = name;
            return Android.Graphics.Drawables.Drawable.FromFile(drawable, xml, image.ToArray());
        }

        /// <summary>An item of a style or of its parents (by parent= or by the dotted name).</summary>
        public string StyleItem(int styleId, string attrName)
        {
            for (var name = Name(styleId); name != null;)
            {
                if (!_values.TryGetValue(("style", name.Replace('.', '_')), out var style)) return null;
                var item = style.Elements("item").FirstOrDefault(i => ((string)i.Attribute("name")).Split(':').Last() == attrName);
                if (item != null) return item.Value.Trim();
                var parent = (string)style.Attribute("parent");
                var dotted = (string)style.Attribute("name");
                name = parent != null ? parent.Replace("@style/", "") : dotted.Contains('.') ? dotted.Substring(0, dotted.LastIndexOf('.')) : null;
            }
            return null;
        }

        /// <summary>A reference (@type/name) resolved to its text; other text as it is.</summary>
        public string Resolve(string value)
        {
            var match = Regex.Match(value ?? "", @"^@\+?(\w+)/([\w.]+)$");
            if (!match.Success || !_values.TryGetValue((match.Groups[1].Value, match.Groups[2].Value.Replace('.', '_')), out var element)) return value;
            return Resolve(match.Groups[1].Value == "string" ? Text(element.Value) : element.Value.Trim());
        }

        /// <summary>A whole number from text: a number, hex, colour, bool, dimension, reference or an enum/flag name of the attribute.</summary>
        public int Int(string value, string attrName = null)
        {
            value = Resolve(value).Trim();
            if (value.StartsWith("#"))
            {
                var hex = value.Substring(1);
                if (hex.Length == 3 || hex.Length == 4) hex = string.Concat(hex.Select(c => new string(c, 2)));
                return (int)uint.Parse(hex.Length == 6 ? "FF" + hex : hex, NumberStyles.HexNumber);
            }
            if (value.StartsWith("0x")) return (int)uint.Parse(value.Substring(2), NumberStyles.HexNumber);
            if (value == "true" || value == "false") return value == "true" ? 1 : 0;
            var number = Regex.Match(value, @"^-?\d+$");
            if (number.Success) return int.Parse(value, CultureInfo.InvariantCulture);
            if (attrName != null && _attrs.TryGetValue(attrName, out var attr))
            {
                var values = attr.Elements().Where(e => value.Split('|').Contains((string)e.Attribute("name"))).ToList();
                if (values.Count > 0) return values.Aggregate(0, (all, e) => all | Int((string)e.Attribute("value")));
            }
            throw new FormatException(value);
        }

        /// <summary>The text of a string resource: quotes and escapes as aapt reads them.</summary>
        private static string Text(string raw)
        {
            raw = raw.Trim();
            if (raw.Length >= 2 && raw[0] == '"' && raw[raw.Length - 1] == '"') raw = raw.Substring(1, raw.Length - 2);
            else raw = Regex.Replace(raw, @"\s+", " ");
            return Regex.Replace(raw, @"\\(.)", m => m.Groups[1].Value == "n" ? "\n" : m.Groups[1].Value == "t" ? "\t" : m.Groups[1].Value);
        }
    }

    /// <summary>Java's formats as Android strings write them (%s, %1$s, %d, %.2f, %%).</summary>
    internal static class JavaFormat
    {
        public static string Format(string format, object[] args)
        {
            var next = 0;
            return Regex.Replace(format, @"%(?:(\d+)\$)?([-+ 0,]*)(\d+)?(?:\.(\d+))?([sSdfxXc%n])", m =>
            {
                var kind = m.Groups[5].Value;
                if (kind == "%") return "%";
                if (kind == "n") return "\n";
                var arg = args[m.Groups[1].Success ? int.Parse(m.Groups[1].Value) - 1 : next++];
                // The ',' and '+' flags are matched but never applied, unlike Java's Formatter,
                // and a null argument gives an empty string where Java writes null. Also, %x of a
                // negative int prints 64-bit two's complement (-1 gives sixteen f's), where Java
                // prints eight for an Integer.
                var text = kind == "f" ? Convert.ToDouble(arg, CultureInfo.InvariantCulture).ToString("F" + (m.Groups[4].Success ? m.Groups[4].Value : "6"), CultureInfo.InvariantCulture)
                    : kind == "x" || kind == "X" ? Convert.ToInt64(arg).ToString(kind)
                    : Convert.ToString(arg, CultureInfo.InvariantCulture);
                if (kind == "S") text = text.ToUpperInvariant();
                var width = m.Groups[3].Success ? int.Parse(m.Groups[3].Value) : 0;
                return m.Groups[2].Value.Contains('-') ? text.PadRight(width) : text.PadLeft(width, m.Groups[2].Value.Contains('0') ? '0' : ' ');
            });
        }
    }
}
