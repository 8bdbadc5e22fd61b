namespace PritaRen.Core
{
    /// <summary>
    /// Feature flags for each product that decide which app features are offered.
    /// </summary>
    public interface IAppFeatures
    {
        /// <summary>
        /// Product identifier, kept in a single byte.
        /// </summary>
        byte ProductCode { get; set; }

        string AccountManagementURL { get; set; }

        /// <summary>
        /// Required for all 2.4 products
        /// </summary>
        bool CpUpdateWorkaroundSupported { get; set; }

        /// <summary>
        /// Little more than a proof of concept at this point.
        /// </summary>
        bool VirtualSwitchesSupported { get; set; }

        /// <summary>
        /// Also at a proof of concept state.
        /// </summary>
        bool SmartDashboardCurvedGraphs { get; set; }

        bool TelemetryGaugePagesSupported { get; set; }

        bool GaugeLayoutSecondRowSupported { get; set; }

        bool UseSAFForImportExport { get; set; }

        bool QuickSleepSupported { get; set; }

        bool ConfigurablePowerButtonSupported { get; set; }

        bool LEDLightsSupported { get; set; }

        bool LaunchModeUsesSoftSwitches { get; set; }

        bool ForwardProgrammingSupported { get; set; }

        bool ManualSupported { get; set; }

        bool SLTSupported { get; set; }

        bool LMTSupported { get; set; }

        bool DSMRPLUSSupported { get; set; }
    }
}
