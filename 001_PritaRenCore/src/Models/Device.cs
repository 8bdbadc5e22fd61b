using System.Collections.Generic;
using PritaRen.Core.Services;

namespace PritaRen.Core.Models
{
    public static class SpeedUtils
    {
        /// <summary>
        /// Get the map of launch speed values to launch time labels
        /// </summary>
        public static Dictionary<int, string> LaunchSpeedDictionary() { 
            // Each key is about 182 divided by the launch time, rounded: 182 / 0.2 = 910, 182 /
            // 0.3 ≈ 607, 182 / 5.0 ≈ 36. Only these exact keys resolve, so a raw value between two
            // entries has no label. A new dictionary is built on every call, so a caller that
            // changes it does not affect other callers.
            return new Dictionary<int, string> {
            [910] = "0.2 s",
            [607] = "0.3 s",
            [455] = "0.4 s",
            [364] = "0.5 s",
            [304] = "0.6 s",
            [260] = "0.7 s",
            [228] = "0.8 s",
            [202] = "0.9 s",
            [182] = "1.0 s",
            [166] = "1.1 s",
            [151] = "1.2 s",
            [140] = "1.3 s",
            [130] = "1.4 s",
            [121] = "1.5 s",
            [114] = "1.6 s",
            [107] = "1.7 s",
            [101] = "1.8 s",
            [96] = "1.9 s",
            [91] = "2.0 s",
            [87] = "2.1 s",
            [83] = "2.2 s",
            [79] = "2.3 s",
            [76] = "2.4 s",
            [73] = "2.5 s",
            [70] = "2.6 s",
            [67] = "2.7 s",
            [65] = "2.8 s",
            [63] = "2.9 s",
            [61] = "3.0 s",
            [59] = "3.1 s",
            [57] = "3.2 s",
            [55] = "3.3 s",
            [54] = "3.4 s",
            [52] = "3.5 s",
            [51] = "3.6 s",
            [49] = "3.7 s",
            [48] = "3.8 s",
            [47] = "3.9 s",
            [46] = "4.0 s",
            [45] = "4.1 s",
            [44] = "4.2 s",
            [43] = "4.3 s",
            [42] = "4.4 s",
            [41] = "4.5 s",
            [40] = "4.6 s",
            [39] = "4.7 s",
            [38] = "4.8 s",
            [37] = "4.9 s",
            [36] = "5.0 s",
            };
        }
    }

    public class TelemetryAmpsData : ITelemetryData 
    {
#region Definitions
        public const float IHIGH_RESOLUTION_FACTOR = 0.196791f;
#endregion Definitions
#region Members

        /// <summary>
        /// Amps
        /// </summary>
        public int Current { get; set; }
        /// <summary>
        /// Set to true if the raw_current value was valid, ie not equal to 65535
        /// </summary>
        public bool CurrentValid;
#endregion Members
#region Methods
        public TelemetryAmpsData(short raw_current)
        {
            // The cast truncates toward zero. For example, raw 1000 gives 196.791, which becomes
            // 196 A. Negative raw values give negative amps.
            Current = (int)(raw_current * IHIGH_RESOLUTION_FACTOR);
            // The ushort cast reads the short -1 as 65535, which marks an invalid reading. Current
            // is still set in that case, to 0, since -0.197 truncates to 0.
            CurrentValid = ((ushort)raw_current != 65535);
        }
#endregion Methods
    }    
}
