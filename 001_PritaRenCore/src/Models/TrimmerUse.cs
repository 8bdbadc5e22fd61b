/*
 * Functions a trimmer can be assigned, numbered implicitly in listed order from 0 to 37.
 */
namespace PritaRen.Core.Models
{
    public enum TrimmerUse : int
    {
        SteeringExpo = 0,
        SteeringRate,
        SteeringSpeed, 
        SteeringTrim, 
        ThrottleAwd, 
        ThrottleBrakeRate, 
        ThrottleExpo, 
        ThrottleIdleUp, 
        ThrottleSpeed, 
        ThrottleTC,
        ThrottleRate,
        ThrottleTrim,
        AvcPriority, 
        AvcSteering, 
        AvcThrottle,
        Aux1Input,
        Aux1Speed, 
        Aux2Input,
        Aux2Speed,
        Aux3Input,
        Aux3Speed,
        Aux4Input,
        Aux4Speed,
        DriveMode, 
        Timer1, 
        Timer2,
        Timer3, 
        TelemetryRPM,
        TelemetryTemperature,
        TelemetryRxVoltage,
        TelemetryFlightPackVoltage,
        /// <summary>
        /// The announce entries follow the telemetry ones, so Timer1Announce is 31, not next to
        /// Timer1 at 24.
        /// </summary>
        Timer1Announce, 
        Timer2Announce, 
        Timer3Announce,
        MixInput,
        MixActivation,
        /// <summary>
        /// TelemetryEscCurrent (36) sits apart from the other telemetry entries; adding a member
        /// anywhere but the end renumbers every later one.
        /// </summary>
        TelemetryEscCurrent,
        TelemetryFileLogging
    }
}
