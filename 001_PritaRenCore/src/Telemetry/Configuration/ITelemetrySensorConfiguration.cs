namespace PritaRen.Core.Telemetry.Configuration
{
    /// <summary>
    /// Always use GetItemType(ETelemetryId type) to create these.
    /// </summary>
    public interface ITelemetrySensorConfiguration
    {
        /// <summary>
        /// Address and Type are plain ints, and SetIdentity sets them from telemetry IDs.
        /// </summary>
        bool Display { get; set; }
        int Address { get; set; }
        int Type { get; set; }

        byte[] MakeLogHeader();

        void SetIdentity(ETelemetryId type, ETelemetryId address);
    }
}
