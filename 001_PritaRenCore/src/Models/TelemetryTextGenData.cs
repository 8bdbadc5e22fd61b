/*
 * Decodes one text-line packet. The packet setter swaps each byte pair of the first 14 raw bytes
 * and then blanks everything after the first zero. lineNumber and Text then read the line index
 * and up to 13 ASCII characters from that result. A separate instance can act as a holder, storing
 * decoded packets with SetLine and returning them with Line.
 */
using System.Text;
using PritaRen.Core.Services;

namespace PritaRen.Core.Models
{
    public class TelemetryTextGenData : ITelemetryData
    {

        public int DeviceType { get; set; }
        public int DeviceAddress { get; set; }

        private byte[] _packet_raw;
        private byte[] packet_processed;
        public byte lineNumber
        {
            // This throws until packet has been assigned, because packet_processed is null before
            // then.
            get { return packet_processed[0]; }
        }
        public string Text
        {
            get 
            { 
                return Encoding.ASCII.GetString(packet_processed, 1, 0x0D).TrimEnd('\0').TrimEnd(); 
            }
        }

        /// <summary>
        /// The lines collected so far by the holder in MonitorStatus, by line number (0 is the
        /// title); a line never received reads as empty.
        /// </summary>
        private readonly string[] _lines = new string[13];

        public string Line(int lineNumber)
        {
            return _lines[lineNumber] ?? string.Empty;
        }

        /// <summary>
        /// Line numbers past the last line are dropped.
        /// </summary>
        internal void SetLine(TelemetryTextGenData packet)
        {
            if (packet.lineNumber < _lines.Length)
                _lines[packet.lineNumber] = packet.Text;
        }

        public byte[] packet
        {
            get { return _packet_raw; }
            set
            {
                _packet_raw = value;
                packet_processed = new byte[_packet_raw.Length];
                for (var i = 0; i < 7; i++)
                {
  
                    swap_byte(i * 2);
                }
                // remove fill zeroes 

                bool pastStringEnd = false;
                for (int i = 1; i < packet_processed.Length; i++)
                {
                    // Byte 0 holds the line number and is never cleared. Without zeroing after the
                    // first null, characters after an embedded null would survive TrimEnd('\0') in
                    // Text.
                    if (pastStringEnd)
                        packet_processed[i] = 0;
                    else if (packet_processed[i] == 0)
                        pastStringEnd = true;
                }
            }
        }

        private void swap_byte(int idx)
        {
            packet_processed[idx] = _packet_raw[idx + 1];
            packet_processed[idx + 1] = _packet_raw[idx];
        }
    }
}
