using System;

namespace PritaRen.Core.Models
{
    /// <summary>
    /// Telemetry log record of the wall-clock time when it was made. Like a sensor packet it is 16
    /// bytes: the real-time clock device id, a zero secondary id, then the UTC time in seconds
    /// since 1970 as a little-endian 64-bit number; the rest stays zero.
    /// </summary>
    public class RealTimeClockPacket
    {
        private readonly long _unixSeconds = DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        public byte[] ToBytes()
        {
            var bytes = new byte[16];
            bytes[0] = (byte)ETelemetryId.TELE_DEVICE_RTC;
            BitConverter.GetBytes(_unixSeconds).CopyTo(bytes, 2);
            return bytes;
        }
    }
}
