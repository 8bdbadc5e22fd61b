using System;
using System.IO;

namespace PritaRen
{
	/// <summary>
	/// Echoes every write to the console and, when file logging is on, appends whole lines to a
	/// timestamped file. The file is opened and closed for each line.
	/// </summary>
	public static class SollazaLogger
	{
		static bool _fileLogEnabled = false;
        static string _filename = "SollazaLog";
		static string _vers = string.Empty;
		static string _directory = string.Empty;
		static StreamWriter _streamWriter;
		static string _msgBuffer = string.Empty;
		static object syncLock = new object();
		/// <summary>
		/// Captured once at type initialisation, so every entry of a run goes to the same file even
		/// across reopenings.
		/// </summary>
		static DateTime _openTimestamp = DateTime.Now;
		/// <summary>
		/// Set on every write, so a line buffered across several Write calls is stamped with the
		/// time of its last fragment.
		/// </summary>
		static DateTime _timestamp;

        /// <summary>
        /// Sets the major.minor.build as part of the standard log filename.
        /// Note that if you ever want to set non-standard logfilenames, which you likely won't, 
        /// then this method will break everything.
        /// Generates a filename of MM_dd_HH_mm_SollazaLog_version.txt,
        /// </summary>
        public static void SetVersion(string vers)
        {
            // Spaces and dots become underscores, so "1.2 beta" yields "1_2_beta" in the file
            // name.
            _vers = vers.Replace(" ", "_").Replace(".", "_");
        }

		public static void SetFileLogDirectory(string path)
		{
			_directory = path;
		}

		// Use this to log all normal output messages
		public static void Write(object value)
		{
			Write(value.ToString());
		}

		// Use this to log all normal output messages
		public static void WriteLine(object value)
		{
			WriteLine(value.ToString());
		}

		// Use this to log all normal output messages
		public static void WriteLine(string value)    // Synchronized (ie. writes are atomic)
		{
			// Both writes happen under one lock so another thread cannot slip text between the
			// message and its line break.
			lock (syncLock)
			{
				InternalWrite(value);
				InternalWrite("\r\n");
			}
		}
		public static void Write(string value)  // Synchronized
		{
			lock (syncLock)
			{
				InternalWrite(value);
			}
		}

		static void InternalWrite(string value)
		{
			_timestamp = DateTime.Now;
			Console.Write($"{value}");
			if (_fileLogEnabled)
			{
				// Text is held until a newline arrives; a Write without a newline produces no file
				// entry yet.
				_msgBuffer += value;
				if (_msgBuffer.Contains("\n"))
				{
					int pos = _msgBuffer.IndexOf("\n");
					while (pos != -1)
					{
						// Each complete line loses its carriage returns and trailing spaces before
						// logging, so "\r\n" endings leave no stray characters.
						LogFileEntry(_msgBuffer.Substring(0, pos).Replace('\r', ' ').TrimEnd());
						// Reset buffer
						if (pos + 1 < _msgBuffer.Length)
						{
							_msgBuffer = _msgBuffer.Substring(pos + 1);
							pos = _msgBuffer.IndexOf("\n");
						}
						else
						{
							_msgBuffer = string.Empty;
							pos = -1;
						}
					}
				}
			}
		}

		/// <summary>
		/// Any I/O failure is swallowed, so a logging error never reaches the caller and that line
		/// is simply lost.
		/// </summary>
		static void LogFileEntry(string value)
		{
			try
			{
				Open();
				LogTimeStamp();
				_streamWriter.Write(value);
				_streamWriter.Write("\r\n");				
                Close();
			}
			catch (Exception)
			{
			}
		}

		static void LogTimeStamp()
		{
			_streamWriter.Write(_timestamp.ToString("MM-dd HH:mm:ss.fff") + ":  ");
		}

		static bool IsOpen()
		{
			return _streamWriter != null ;
		}

		static void Open()
		{			
			// Opening does nothing while file logging is off or a writer is already open.
			if (_fileLogEnabled && (!IsOpen()))
			{
                string logFile;
                string prefix = _openTimestamp.ToString("MM_dd_HH_mm_");
                if (string.IsNullOrEmpty(_vers))
                {
                    logFile = prefix + _filename + ".txt";
                }
                else
                {
                    logFile = $"{prefix}{_filename}_{_vers}.txt";
                }
				// Opened in append mode, so reopening for each line adds to the file rather than
				// replacing it.
				_streamWriter = new StreamWriter(System.IO.Path.Combine(_directory, logFile), true);
			}
		}

		static void Close()
		{
			if (_streamWriter != null)
			{
				// Setting the writer to null lets the next entry reopen the file.
				_streamWriter.Flush();
				_streamWriter.Close();
				_streamWriter = null;
			}
		}

	}
}
