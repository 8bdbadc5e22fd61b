namespace PritaRen.Core.Models
{
    /// <summary>
    /// Link quality packet: the receiver voltage in hundredths of a volt and the running counts of
    /// lost frames and holds. A voltage of 0xFFFF means the receiver sent none.
    /// </summary>
    public class TelemetryQosData : ITelemetryData
    {
        public TelemetryQosData(ushort receiverVoltage, ushort frameLosses, ushort holds)
        {
            ReceiverVoltageValid = receiverVoltage != ushort.MaxValue;
            ReceiverVoltage = receiverVoltage / 100f;
            FrameLosses = frameLosses;
            Holds = holds;
        }

        public float ReceiverVoltage { get; }
        public bool ReceiverVoltageValid { get; }
        public ushort FrameLosses { get; }
        public ushort Holds { get; }
    }
}
