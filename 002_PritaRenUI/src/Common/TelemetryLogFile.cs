/*
 * Appends binary telemetry records to a file in the Download folder on external storage, and
 * creates the file on construction if it is missing. StartSession must run before WritePacket. It
 * writes a 32-byte model-info record, fixes the session start time, and writes a clock packet.
 * After that, each packet is stored with a timestamp relative to the start. Every record is a
 * 4-byte BitConverter timestamp followed directly by the packet bytes, with no length field.
 */
using Android.OS;
using Java.IO;
using PritaRen.Core.Models;
using MvvmCross.Platform;
using System;
using System.Linq;
using System.Text;

namespace PritaRen.UI.Common
{
    class TelemetryLogFile
    {
        private SystemSettings _settings;

        private readonly File _logFile;
        private uint _startTimestamp;
        private string _fileName = "TelemetryLog.tlm";

        /// <summary>
        /// A null name keeps the default. The Download directory must already exist, because
        /// CreateNewFile does not create parent folders.
        /// </summary>
        public TelemetryLogFile(string configuredFileName = null)
        {
            _settings = Mvx.Resolve<SystemSettings>();
            
            if (configuredFileName != null)
            {
                _fileName = configuredFileName;
            }
            _logFile = GetLogFile();
            if (!_logFile.Exists())
            {
                CreateLogFile();
            }
        }

        public void StartSession()
        {
            WriteModelInfoRecord();
            // Uptime in 10 ms ticks, taken after the model record is written, so relative
            // timestamps count from this point.
            _startTimestamp = Convert.ToUInt32(SystemClock.UptimeMillis() / 10);
            
            WritePacketWithTimestamp(new RealTimeClockPacket().ToBytes(), 1);
        }

        public void WritePacket(byte [] packet) {
            
            // Example: a start taken at 50,000 ms uptime gives 5000, and a packet at 52,345 ms
            // gives 5234, stored as 234 ticks. Before StartSession the start is 0, so the stored
            // value is absolute uptime.
            uint timestamp = Convert.ToUInt32(SystemClock.UptimeMillis() / 10);

            WritePacketWithTimestamp(packet, timestamp - _startTimestamp);
        }

        private void WritePacketWithTimestamp(byte[] packet, uint timestamp)
        {
            // Opens the file in append mode for each record, so earlier records and earlier
            // sessions stay in the file.
            using (var stream = new FileOutputStream(_logFile, true))
            {
                stream.Write(BitConverter.GetBytes(timestamp));
                stream.Write(packet);
                stream.Close();
            }
        }

        private void CreateLogFile()
        {
            _logFile.CreateNewFile();
        }

        private void WriteModelInfoRecord()
        {
            Model model = _settings.CurrentModel;

            // A null CurrentModel throws NullReferenceException here.
            TelemetryModelInfo info = new TelemetryModelInfo()
            {
                Number = model.ModelMatch,
                Type = (byte)model.BindingType,
                BindType = 0,
                UpdateRate = 10000,
                Name = model.Name
            };

            byte[] packet = info.GetBytes();
            WritePacketWithTimestamp(packet, uint.MaxValue);
        }

        private File GetLogFile()
        {
            string path = Android.OS.Environment.ExternalStorageDirectory + "/Download";

            return new File(path, _fileName);
        }
        /// <summary>
        /// Fixed 32-byte layout: byte 0 is the number, 1 the type, 2 the bind type, 3 spare, 4–5
        /// the update rate, and 6–31 the name. Fields that are never set stay zero.
        /// </summary>
        private class TelemetryModelInfo
        {
            private static class Indexes
            {
                public const int Number = 0;
                public const int Type = 1;
                public const int BindType = 2;
                public const int Spare8 = 3;
                public const int UpdateRate = 4;
                public const int Name = 6;
            }

            public byte Number { set { _bytes[Indexes.Number] = value; } }
            public byte Type { set { _bytes[Indexes.Type] = value; } }
            public byte BindType { set { _bytes[Indexes.BindType] = value; } }
            public byte Spare8 { set { _bytes[Indexes.Spare8] = value; } }
            public ushort UpdateRate { set { 
                    byte[] value_bytes = BitConverter.GetBytes(value);
                    Buffer.BlockCopy(value_bytes, 0, _bytes, Indexes.UpdateRate, value_bytes.Length);
                } }

            private int NameLength { get => _bytes.Length - Indexes.Name; }
            /// <summary>
            /// Always fills exactly 26 bytes. "Heli" becomes Heli plus 22 NULs, while a name of 26
            /// or more characters keeps its first 25 characters plus one NUL. ASCII encoding turns
            /// non-ASCII characters into '?'.
            /// </summary>
            public string Name { set {
                    string bytesName;
                    if (value.Length < NameLength)
                    {
                        bytesName = value + new string('\0', NameLength - value.Length);
                    }
                    else
                    {
                        bytesName = new string(value.Take(NameLength - 1).ToArray()) + '\0';
                    }
                    byte[] name_bytes = Encoding.ASCII.GetBytes(bytesName);
                    Buffer.BlockCopy(name_bytes, 0, _bytes, Indexes.Name, name_bytes.Length);
                } }

            private readonly byte[] _bytes = Enumerable.Repeat((byte)0, 32).ToArray();

            /// <summary>
            /// Returns the internal array itself, not a copy.
            /// </summary>
            public byte[] GetBytes()
            {
                return _bytes;
            }
        }
    }
}
