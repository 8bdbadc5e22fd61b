// Stand-in for Xamarin.Android's Java bindings (Java.Lang, Java.IO, Java.Util): the members the app calls,
// done with .NET (strings, files, threads, processes).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Android.Runtime;

namespace Java.Lang
{
    /// <summary>Base of every Java-side object; here it may also carry a .NET value (arrays put into messages).</summary>
    public class Object : IDisposable
    {
        internal object Value;

        public Object() { }
        public Object(IntPtr handle, JniHandleOwnership transfer) { }

        /// <summary>
        /// Always IntPtr.Zero in this stub, and the constructor above ignores its handle and
        /// ownership. In Xamarin.Android this is the JNI reference of the Java peer, which is
        /// non-zero while the object is alive.
        /// </summary>
        public IntPtr Handle => IntPtr.Zero;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) { }

        public static implicit operator Object(byte[] value) => new Object { Value = value };
        public static explicit operator byte[](Object value) => (byte[])value?.Value;
        public static implicit operator Object(string value) => value == null ? null : new Object { Value = value };
        public static explicit operator string(Object value) => value?.Value as string ?? value?.ToString();

        public override string ToString() => Value?.ToString() ?? base.ToString();
    }

    public interface ICharSequence
    {
        int Length();
    }

    public class String : Object, ICharSequence
    {
        private readonly string _text;

        public String(string text) { _text = text ?? ""; }
        public String(byte[] bytes, int offset, int count) { _text = Encoding.UTF8.GetString(bytes, offset, count); }

        public int Length() => _text.Length;
        public byte[] GetBytes() => Encoding.UTF8.GetBytes(_text);
        /// <summary>Java's equals: the same text.</summary>
        public bool Equals(Object obj) => obj != null && _text == obj.ToString();
        public override string ToString() => _text;
    }

    public class StringBuilder : Object
    {
        private readonly System.Text.StringBuilder _builder = new System.Text.StringBuilder();

        public StringBuilder Append(string text)
        {
            _builder.Append(text);
            return this;
        }

        public override string ToString() => _builder.ToString();
    }

    public class Exception : System.Exception
    {
        public Exception(string message = null) : base(message) { }
    }

    /// <summary>A Java thread: Start runs Run on a new (background) thread.</summary>
    public class Thread : Object
    {
        private System.Threading.Thread _thread;

        public string Name { get; set; }

        public virtual void Run() { }

        public void Start()
        {
            // Each call makes and starts a new background thread, so a second Start runs Run
            // again, where Java throws IllegalThreadStateException. Java threads are also not
            // daemons by default, while a background thread here does not keep the process
            // running.
            _thread = new System.Threading.Thread(Run) { IsBackground = true, Name = Name };
            _thread.Start();
        }

        public static void Sleep(long millis) => System.Threading.Thread.Sleep((int)millis);
    }

    public static class JavaSystem
    {
        /// <summary>Ends the app's run on the host (not the host's own process).</summary>
        public static void Exit(int status) => Android.App.AndroidHost.Kill("System.exit(" + status + ")");
    }

    public class Runtime : Object
    {
        private static readonly Runtime Current = new Runtime();

        public static Runtime GetRuntime() => Current;

        /// <summary>Runs a program of this machine; IOException when it cannot be started, as on Java.</summary>
        public Process Exec(string command)
        {
            // Only spaces separate arguments here, where Java's exec splits on any whitespace. An
            // empty command fails on parts[0] with IndexOutOfRangeException, where Java throws
            // IllegalArgumentException.
            var parts = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var info = new System.Diagnostics.ProcessStartInfo(parts[0], string.Join(" ", parts.Skip(1)))
            {
                RedirectStandardOutput = true, UseShellExecute = false
            };
            try
            {
                return new Process(System.Diagnostics.Process.Start(info));
            }
            catch (System.ComponentModel.Win32Exception e)
            {
                throw new Java.IO.IOException(e.Message);
            }
        }
    }

    public class Process : Object
    {
        private readonly System.Diagnostics.Process _process;

        internal Process(System.Diagnostics.Process process) { _process = process; }

        public Stream InputStream => _process.StandardOutput.BaseStream;
    }
}

namespace Java.IO
{
    public class IOException : Java.Lang.Exception
    {
        public IOException(string message = null) : base(message) { }
    }

    public class File : Java.Lang.Object
    {
        public File(string path) { Path = path; }
        public File(string parent, string child) { Path = System.IO.Path.Combine(parent, child); }

        public string Path { get; }
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);

        public bool Exists() => System.IO.File.Exists(Path) || Directory.Exists(Path);

        public bool CreateNewFile()
        {
            if (Exists()) return false;
            System.IO.File.Create(Path).Dispose();
            return true;
        }

        public override string ToString() => Path;
    }

    public class FileOutputStream : Java.Lang.Object
    {
        private readonly FileStream _stream;

        public FileOutputStream(File file, bool append)
        {
            _stream = new FileStream(file.Path, append ? FileMode.Append : FileMode.Create, FileAccess.Write);
        }

        public void Write(byte[] buffer) => _stream.Write(buffer, 0, buffer.Length);
        public void Close() => _stream.Dispose();

        protected override void Dispose(bool disposing) => _stream.Dispose();
    }

    public abstract class Reader : Java.Lang.Object
    {
        internal TextReader Text;

        public void Close() => Text.Dispose();
    }

    public class InputStreamReader : Reader
    {
        public InputStreamReader(Stream stream) { Text = new StreamReader(stream); }
    }

    public class BufferedReader : Reader
    {
        public BufferedReader(Reader reader) { Text = reader.Text; }

        public string ReadLine() => Text.ReadLine();
    }
}

namespace Java.Util
{
    public class UUID : Java.Lang.Object
    {
        private readonly Guid _value;

        private UUID(Guid value) { _value = value; }

        public static UUID FromString(string text) => new UUID(Guid.Parse(text));
        public override string ToString() => _value.ToString();
    }

    public class Locale : Java.Lang.Object
    {
        public static Locale Default => new Locale();

        /// <summary>The user's language code (en where the machine names none).</summary>
        public string Language
        {
            get
            {
                var name = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
                return name == "iv" ? "en" : name;
            }
        }
    }

    /// <summary>Java properties: key=value or key: value lines, # and ! comments.</summary>
    public class Properties : Java.Lang.Object
    {
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public void Load(Stream stream)
        {
            // The reader decodes UTF-8, and disposing it closes the caller's stream. Java's
            // Properties.load(InputStream) reads ISO 8859-1 and leaves the stream open.
            using (var reader = new StreamReader(stream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Length == 0 || line[0] == '#' || line[0] == '!') continue;
                    var split = line.IndexOfAny(new[] { '=', ':' });
                    if (split < 0) _values[line] = "";
                    else _values[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim().Replace("\\:", ":").Replace("\\=", "=");
                }
            }
        }

        public string GetProperty(string key) => _values.TryGetValue(key, out var value) ? value : null;

        public override string ToString() => "{" + string.Join(", ", _values.Select(p => p.Key + "=" + p.Value)) + "}";
    }
}

namespace Java.Util.Concurrent
{
    /// <summary>(The namespace exists on Android; nothing of it is used.)</summary>
    internal static class Namespace
    {
    }
}

namespace Java.Security.Spec
{
    /// <summary>(The namespace exists on Android; nothing of it is used.)</summary>
    internal static class Namespace
    {
    }
}
