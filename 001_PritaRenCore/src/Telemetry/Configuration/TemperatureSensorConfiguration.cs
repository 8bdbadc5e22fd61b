using PritaRen.Core.Config;
using PritaRen.Core.Units;

namespace PritaRen.Core.Telemetry.Configuration
{
    /// <summary>
    /// Gauge bounds are static and writable, so a change applies to every reader at once.
    /// </summary>
    public class TemperatureSensorConfiguration
    {
        public TemperatureSensorConfiguration()
        {

        }

        /// <summary>
        /// Set the Lower Bound value for the temperature gauge.
        /// </summary>
        static public float MinVal = 0;

        /// <summary>
        /// Set the Upper Bound value for the temperature gauge.
        /// </summary>
        static public float MaxVal = 150;

    }
}
