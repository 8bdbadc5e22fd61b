namespace PritaRen.Core.Models
{
    /// <summary>
    /// ESC packet. Rpm stays in the sensor's unit of ten electrical RPM; the input voltage is in
    /// hundredths of a volt, the FET temperature in tenths of a degree and the motor current in
    /// hundredths of an amp. 0xFFFF in a field means no reading. The BEC, power and throttle
    /// fields are not used.
    /// </summary>
    public class TelemetryEscData : ITelemetryData
    {
        public TelemetryEscData(ushort rpm, ushort voltsInput, ushort tempFET, ushort currentMotor, ushort tempBEC,
                                byte voltsBEC, byte currentBEC, byte powerOut, byte throttle)
        {
            RpmValid = rpm != ushort.MaxValue;
            Rpm = rpm;
            VoltsInputValid = voltsInput != ushort.MaxValue;
            VoltsInput = voltsInput / 100f;
            TempFETValid = tempFET != ushort.MaxValue;
            TempFET = tempFET / 10f;
            CurrentMotorValid = currentMotor != ushort.MaxValue;
            CurrentMotor = currentMotor / 100f;
        }

        public float Rpm { get; }
        public bool RpmValid { get; }
        public float VoltsInput { get; }
        public bool VoltsInputValid { get; }
        public float TempFET { get; }
        public bool TempFETValid { get; }
        public float CurrentMotor { get; }
        public bool CurrentMotorValid { get; }
    }
}
