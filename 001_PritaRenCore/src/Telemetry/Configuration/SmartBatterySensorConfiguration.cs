/*
 * Fixed numeric ranges and defaults for a smart battery gauge (cell imbalance, temperature,
 * per-cell voltage and current), held as compile-time constants that callers read directly.
 */
using PritaRen.Core.Config;

namespace PritaRen.Core.Telemetry.Configuration
{
    public class SmartBatterySensorConfiguration
    {
        public const float ImbalanceMinVal = 0f;
        public const float ImbalanceMaxVal = 0.5f;
        public const float ImbalanceMaxDefault = 0.3f;


        public const float TempMinVal = 0f;
        public const float TempMaxVal = 113f;

        public const float VoltsPerCellMinVal = 3.5f;
        public const float VoltsPerCellMaxVal = 4.0f;
        public const float VoltsPerCellMinDefault = 3.4f;


        public const float CurrentMinVal = 0f;
        public const float CurrentMaxVal = 0f;
    }   
}
