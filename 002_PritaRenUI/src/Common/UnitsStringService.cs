/*
 * Picks kph or mph string resource ids for speed labels. The unit setting is read from
 * SystemSettings on every call, so a change in settings takes effect on the next lookup.
 */
using MvvmCross.Platform;
using PritaRen.Core.Models;

namespace PritaRen.UI.Common
{
    /// <summary>
    /// String resource ids for speeds, in the units chosen in the settings (SystemSettings.UnitsMode).
    /// </summary>
    public static class UnitsStringService
    {
        /// <summary>
        /// Any unit other than Metric falls through to the mph strings.
        /// </summary>
        static bool IsMetric => Mvx.Resolve<SystemSettings>().UnitsMode == Units.Metric;

        public static int GetSpeedAbbreviation()
        {
            return IsMetric ? Resource.String.speed_abbreviation_kph : Resource.String.speed_abbreviation_mph;
        }

        public static int GetSpeedAbbreviationLowercase()
        {
            return IsMetric ? Resource.String.speed_abbreviation_kph_lowercase : Resource.String.speed_abbreviation_mph_lowercase;
        }

        public static int GetAlertsTelemetrySpeedHeading()
        {
            return IsMetric ? Resource.String.setup_alert_telemspeed_heading_kph : Resource.String.setup_alert_telemspeed_heading_mph;
        }
    }
}
