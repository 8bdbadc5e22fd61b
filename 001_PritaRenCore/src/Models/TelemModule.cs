using PritaRen.Core.Telemetry;

namespace PritaRen.Core.Models
{
    /// <summary>
    /// Do not confuse with ETelemetryId in BuildStructs.cs.
    /// </summary>
    public enum TelemModule
    {
        /// <summary>
        /// Implicit values starting at 0.
        /// </summary>
        SmartESC,
        SmartBattery,
        GPS
    }
}
