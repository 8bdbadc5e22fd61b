// Stand-in for Android.Graphics (+ .Drawables): colours compute, canvases and paints draw nothing (the host's
// canvas keeps the texts and clip levels drawn on it), bitmaps and drawables keep the sizes their image files give.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content.Res;

namespace Android.Graphics
{
    public struct Color
    {
        private readonly int _argb;

        public Color(int argb) { _argb = argb; }

        public static Color Black => new Color(unchecked((int)0xFF000000));
        public static Color White => new Color(unchecked((int)0xFFFFFFFF));
        public static Color Transparent => new Color(0);

        public byte A => (byte)(_argb >> 24);
        public byte R => (byte)(_argb >> 16);
        public byte G => (byte)(_argb >> 8);
        public byte B => (byte)_argb;

        public int ToArgb() => _argb;

        public static implicit operator int(Color color) => color._argb;

        public static Color Rgb(int red, int green, int blue) => new Color(unchecked((int)0xFF000000) | (red << 16) | (green << 8) | blue);
        public static int GetRedComponent(int color) => (color >> 16) & 0xFF;
        public static int GetGreenComponent(int color) => (color >> 8) & 0xFF;
        public static int GetBlueComponent(int color) => color & 0xFF;

        /// <summary>#RRGGBB or #AARRGGBB; anything else throws, as on Android.</summary>
        public static Color ParseColor(string colorString)
        {
            // Colour names such as red or blue throw here, whereas Android's parseColor also
            // accepts a set of such names.
            var hex = colorString?.StartsWith("#") == true ? colorString.Substring(1) : null;
            if ((hex?.Length == 6 || hex?.Length == 8) && uint.TryParse(hex, System.Globalization.NumberStyles.HexNumber, null, out var value))
                return new Color((int)(hex.Length == 6 ? value | 0xFF000000 : value));
            throw new ArgumentException("Unknown color: " + colorString);
        }
    }

    [Flags]
    public enum PaintFlags { AntiAlias = 1, Dither = 4 }

    public enum TypefaceStyle { Normal = 0, Bold = 1, Italic = 2, BoldItalic = 3 }

    public class Paint : Java.Lang.Object
    {
        public Paint() { }
        /// <summary>
        /// The flags are ignored here, so AntiAlias and Dither stay false; Android's constructor
        /// sets them from the flags.
        /// </summary>
        public Paint(PaintFlags flags) { }

        public bool AntiAlias { get; set; }
        public bool Dither { get; set; }
        public Color Color { get; set; }
        public float StrokeWidth { get; set; }
        public float TextSize { get; set; } = 12;
        public Align TextAlign { get; set; }
        public Cap StrokeCap { get; set; }

        /// <summary>
        /// The style is dropped and cannot be read back, unlike Android's Paint, which keeps it for
        /// getStyle.
        /// </summary>
        public void SetStyle(Style style) { }

        /// <summary>An estimate: no font is rendered.</summary>
        public float MeasureText(string text) => (text?.Length ?? 0) * TextSize * 0.6f;

        public enum Align { Left = 0, Center = 1, Right = 2 }

        public enum Cap { Butt = 0, Round = 1, Square = 2 }

        public enum Style { Fill = 0, Stroke = 1, FillAndStroke = 2 }
    }

    public class Path : Java.Lang.Object
    {
        public void MoveTo(float x, float y) { }
        public void LineTo(float x, float y) { }
        public void QuadTo(float x1, float y1, float x2, float y2) { }
        public void CubicTo(float x1, float y1, float x2, float y2, float x3, float y3) { }
    }

    public class Rect : Java.Lang.Object
    {
    }

    public class RectF : Java.Lang.Object
    {
        public RectF(float left, float top, float right, float bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public float Left { get; set; }
        public float Top { get; set; }
        public float Right { get; set; }
        public float Bottom { get; set; }
    }

    public class PointF : Java.Lang.Object
    {
        public PointF(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X { get; set; }
        public float Y { get; set; }
    }

    /// <summary>Draws nothing: the host shows its screen as text, with the texts (and clip levels) a view draws.</summary>
    public class Canvas : Java.Lang.Object
    {
        internal System.Collections.Generic.List<string> Drawn;

        public void DrawArc(RectF oval, float startAngle, float sweepAngle, bool useCenter, Paint paint) { }
        public void DrawCircle(float cx, float cy, float radius, Paint paint) { }
        public void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint) { }
        public void DrawOval(RectF oval, Paint paint) { }
        public void DrawPath(Path path, Paint paint) { }
        public void DrawRect(float left, float top, float right, float bottom, Paint paint) { }
        public void DrawText(string text, float x, float y, Paint paint) => Drawn?.Add("\"" + text + "\"");
        /// <summary>
        /// Always 1 here, and Restore does nothing; Android returns the save count before the call,
        /// which grows with each Save.
        /// </summary>
        public int Save() => 1;
        public void Restore() { }
        public void Rotate(float degrees, float px, float py) { }
        public void Scale(float sx, float sy) { }
    }

    public class Typeface : Java.Lang.Object
    {
        public static Typeface CreateFromAsset(AssetManager mgr, string path)
        {
            // Opens the asset only to check that it exists, so a missing file throws an
            // IOException; Android throws a RuntimeException saying the font asset was not found.
            using (mgr.Open(path)) return new Typeface();
        }
    }

    /// <summary>An image kept as its file's bytes; its size is read from the file's header.</summary>
    public class Bitmap : Java.Lang.Object
    {
        private readonly byte[] _data;

        internal Bitmap(byte[] data, int width, int height)
        {
            _data = data;
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }

        /// <summary>
        /// Only the sizes change: the new bitmap shares the source's bytes, so Compress still
        /// writes the unscaled image; Android resamples the pixels.
        /// </summary>
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) => new Bitmap(src._data, dstWidth, dstHeight);

        /// <summary>Writes the image (as its original file: there is no encoder here).</summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            stream.Write(_data, 0, _data.Length);
            return true;
        }

        internal static Bitmap Decode(Stream stream)
        {
            var data = new MemoryStream();
            stream.CopyTo(data);
            var size = ImageSize(data.ToArray());
            return size == null ? null : new Bitmap(data.ToArray(), size.Value.Width, size.Value.Height);
        }

        /// <summary>Width and height from a PNG, GIF, BMP or JPEG header; none for other data.</summary>
        internal static (int Width, int Height)? ImageSize(byte[] d)
        {
            int Big(int i, int n) => Enumerable.Range(i, n).Aggregate(0, (v, k) => (v << 8) | d[k]);
            int Little(int i, int n) => Enumerable.Range(i, n).Reverse().Aggregate(0, (v, k) => (v << 8) | d[k]);
            if (d.Length > 24 && d[0] == 0x89 && d[1] == 'P') return (Big(16, 4), Big(20, 4));
            if (d.Length > 10 && d[0] == 'G' && d[1] == 'I') return (Little(6, 2), Little(8, 2));
            if (d.Length > 26 && d[0] == 'B' && d[1] == 'M') return (Little(18, 4), Math.Abs(Little(22, 4)));
            for (var i = 2; d.Length > 2 && d[0] == 0xFF && d[1] == 0xD8 && i + 9 < d.Length; i += 2 + Big(i + 2, 2))
                if (d[i] == 0xFF && d[i + 1] >= 0xC0 && d[i + 1] <= 0xC2) return (Big(i + 7, 2), Big(i + 5, 2));
            return null;
        }

        public enum CompressFormat { Jpeg = 0, Png = 1, Webp = 2 }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        /// <summary>The resource it was made from (the screen shows it); none for an image read from a file.</summary>
        internal string Name;
        public int IntrinsicWidth { get; internal set; } = -1;
        public int IntrinsicHeight { get; internal set; } = -1;

        public virtual void Draw(Canvas canvas) { }
        public void SetBounds(int left, int top, int right, int bottom) { }
        public void SetAlpha(int alpha) { }
        public void SetTint(int tintColor) { }

        /// <summary>The intrinsic size of a drawable file: a vector's width and height, an image's pixels.</summary>
        internal static T FromFile<T>(T drawable, XDocument xml, byte[] image) where T : Drawable
        {
            if (xml != null)
            {
                int Dp(string name) => (int)float.Parse(new string(((string)xml.Root.Attributes().FirstOrDefault(a => a.Name.LocalName == name) ?? "-1")
                    .TakeWhile(c => char.IsDigit(c) || c == '.' || c == '-').ToArray()), System.Globalization.CultureInfo.InvariantCulture);
                drawable.IntrinsicWidth = Dp("width");
                drawable.IntrinsicHeight = Dp("height");
            }
            else if (image != null && Bitmap.ImageSize(image) is var size && size != null)
            {
                drawable.IntrinsicWidth = size.Value.Width;
                drawable.IntrinsicHeight = size.Value.Height;
            }
            return drawable;
        }
    }

    public class VectorDrawable : Drawable
    {
    }

    /// <summary>Shows its drawable up to its level (0-10000); drawn, it tells the canvas its level.</summary>
    public class ClipDrawable : Drawable
    {
        private int _level;

        /// <summary>
        /// Always true here; Android's setLevel returns false when the level is unchanged.
        /// </summary>
        public bool SetLevel(int level)
        {
            _level = level;
            return true;
        }

        public override void Draw(Canvas canvas) => canvas.Drawn?.Add("level=" + _level);
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) { Color = color; }

        public Color Color { get; }
    }
}

namespace Android.Graphics.Drawables.Shapes
{
    /// <summary>(The namespace exists on Android; nothing of it is used.)</summary>
    internal static class Namespace
    {
    }
}
