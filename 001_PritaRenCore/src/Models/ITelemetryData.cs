namespace PritaRen.Core.Models
{
    /// <summary>
    /// Marks a decoded telemetry record.
    /// </summary>
    public interface ITelemetryData
    {
    }
}
