namespace PritaRen.Core.Models
{
    /// <summary>
    /// RPM sensor packet: the flight pack voltage in hundredths of a volt, the time of one
    /// revolution in microseconds and the temperature in whole degrees. A field with all bits set
    /// (0xFFFF, or 0x7FFF for the temperature) carries no reading; so does a revolution time of 0.
    /// </summary>
    public class TelemetryRpmData : ITelemetryData
    {
        public TelemetryRpmData(ushort flightPackVolts, ushort microseconds, short temperature)
        {
            FlightPackVoltageValid = flightPackVolts != ushort.MaxValue;
            FlightPackVoltage = flightPackVolts / 100f;
            RpmValid = microseconds != 0 && microseconds != ushort.MaxValue;
            // For example, 6000 µs per revolution is 10000 RPM.
            Rpm = RpmValid ? 60000000f / microseconds : 0;
            TemperatureValid = temperature != short.MaxValue;
            Temperature = temperature;
        }

        public float Rpm { get; }
        public bool RpmValid { get; }
        public float FlightPackVoltage { get; }
        public bool FlightPackVoltageValid { get; }
        public float Temperature { get; }
        public bool TemperatureValid { get; }
    }
}
