/*
 * Declares gauge kinds, gauge input sources and gauge overlay styles. It also declares
 * TeleAttributes, which lists the displayable telemetry values: unit settings, timers, ESC, RPM
 * sensor, GPS, QOS and battery readings. Several readings come as a value together with _min and
 * _max variants.
 */
namespace PritaRen.Core.Telemetry.Configuration
{
    /// <summary>
    /// Only 0 and 7 to 12 are named. Casting any number from 1 to 6 gives a GaugeType value that
    /// matches no member.
    /// </summary>
    public enum GaugeType
    {
        None = 0,
        Sweep_Gauge = 7,
        Upsweep_Gauge = 8,
        Bar_Gauge = 9,
        Quarter_Radial_Gauge = 10,
        Full_Radial_Gauge = 11,
        Smart_Gauge = 12,
    }

    /// <summary>
    /// Members are numbered 0 to 19 by position, so inserting one shifts every later value. None is
    /// 0 and is the default.
    /// </summary>
    public enum GaugeInputType
    {
        None,
        Current,
        Temperature,
        SpeedRPM,
        SpeedMPH,
        ESC_FET_Temperature,
        ESC_Current,
        ESC_Volts,
        PackVoltage,
        RXV_Volts,
        Battery_1_Current,
        Battery_1_Imbalance,
        Battery_1_Temperature,
        Battery_1_Voltage,
        Battery_2_Current,
        Battery_2_Imbalance,
        Battery_2_Temperature,
        Battery_2_Voltage,
        Battery_1_Percent,
        Battery_2_Percent,
    }

    public enum GaugeOverlayStyle
    {
        SolidFill,
        MajorGrid,
        MinorGrid,
    }
}

namespace PritaRen.Core.Telemetry
{
    /// <summary>
    /// None is -1, so the members after it count from 0: UNITS_length is 0, UNITS_speed is 2 and
    /// Timer1 is 3. An unset TeleAttributes field therefore holds UNITS_length, not None. Inserting
    /// a member renumbers every member after it.
    /// </summary>
    public enum TeleAttributes
    {
        None = -1,
        UNITS_length,
        UNITS_temp,
        UNITS_speed,

        // Telemetry times on Transmitter
        Timer1,
        Timer2,
        Timer3,

        // Smart ESC (SpeedRPM)
        SpeedRPM,
        SpeedRPM_min,
        SpeedRPM_max,

        // Smart ESC (SpeedMPH)
        SpeedMPH,
        SpeedMPH_min,
        SpeedMPH_max,

        // Smart ESC (Drive Current)
        Current,
        Current_min,
        Current_max,

        // Smart ESC (Fet Temperature)
        Temperature,
        Temperature_min,
        Temperature_max,

        // QOS
        RxVoltage,
        RxVoltage_min,
        RxVoltage_max,

        PackVoltage,
        PackVoltage_min,
        PackVoltage_max,

        TxVoltage,
        TxVoltagePercent,

        // RPM Sensor
        RPM_volts,
        RPM_temperature,
        RPM_RPM,
        RPM_SPEED,
        RPM_temperature_min,
        RPM_temperature_max,
        RPM_RPM_min,
        RPM_RPM_max,
        RPM_volts_min,
        RPM_volts_max,

        // Smart ESC
        ESC_RPM,
        ESC_voltsInput,
        ESC_tempFET,
        ESC_currentMotor,
        ESC_tempBEC,
        ESC_currentBEC,
        ESC_voltsBEC,
        ESC_throttle,
        ESC_powerOut,

        // GPS
        GPSLOC_altitude,
        GPSLOC_latitude,
        GPSLOC_longitude,
        GPSLOC_course,
        GPSLOC_HDOP,
        GPSLOC_GPSflags,
        GPSSTAT_speed,
        GPSSTAT_UTC,
        GPSSTAT_numSats,
        GPS_distance,

        // QOS
        QOS_A,
        QOS_B,
        QOS_L,
        QOS_R,
        QOS_F,
        QOS_H,

        QOS_RxVoltage,
        QOS_RxVoltage_min,
        QOS_RxVoltage_max,

        // Smart Battery #1
        BATTERY_1_current,
        BATTERY_1_imbalance,
        BATTERY_1_temperature,
        BATTERY_1_volts,
        BATTERY_1_voltsPerCell,
        BATTERY_1_percent,

        // Smart Battery #2
        BATTERY_2_current,
        BATTERY_2_imbalance,
        BATTERY_2_temperature,
        BATTERY_2_voltsPerCell,
        BATTERY_2_volts,
        BATTERY_2_percent,

        // Combined Battery #1&2
        BATTERY_imbalance,
        BATTERY_voltsPerCell,
    };
}
