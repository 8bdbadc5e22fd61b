namespace PritaRen.Core.Models.Smart
{
    /// <summary>
    /// State of smart battery 0 or 1 as decoded from its latest frame. Each frame type fills only
    /// its own fields; the others stay invalid.
    /// </summary>
    public class SmartBattery
    {
        public int Index { get; set; }
        public SmartBatterySensorType LatestType { get; set; }
        public VerifiableField<float> Voltage { get; set; } = new VerifiableField<float>();
        public VerifiableField<int> Temperature { get; set; } = new VerifiableField<int>();
        public VerifiableField<int> CapacityUsage { get; set; } = new VerifiableField<int>();
        public VerifiableField<float> DischargeCurrent { get; set; } = new VerifiableField<float>();
        public VerifiableField<int> Cycles { get; set; } = new VerifiableField<int>();
        public VerifiableField<int> CapacityLevel { get; set; } = new VerifiableField<int>();
        /// <summary>
        /// Highest minus lowest cell voltage.
        /// </summary>
        public float Imbalance { get; set; }
        public int CellCount { get; set; }
        public VerifiableField<double>[] CellVoltages { get; set; } = new VerifiableField<double>[0];
    }
}
