namespace PritaRen.Core.Services
{
    /// <summary>
    /// Versions reported by the CP: its SG3 library, the two protocol versions, the product code,
    /// the firmware and the RF module's id.
    /// </summary>
    public class VersionData
    {
        public byte SG3Major { get; set; }
        public byte SG3Minor { get; set; }
        public ushort SG3Build { get; set; }
        public byte SG3ProtocolVersion { get; set; }
        public byte FieldIDProtocolVersion { get; set; }
        public ushort ProductCode { get; set; }
        public byte FirmwareMajor { get; set; }
        public byte FirmwareMinor { get; set; }
        public byte FirmwareBuild { get; set; }
        public string RFPID { get; set; }
    }
}
