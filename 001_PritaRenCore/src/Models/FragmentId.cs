/*
 * Identifiers for app screens, numbered 0 through 33. Undefined is 0, which is also the value an
 * unset FragmentId field holds.
 */
namespace PritaRen.Core.Models
{
    public enum FragmentId
    {
        Undefined = 0,
        Dashboard = 1,
        ModelManagement = 2,
        ModelProperties = 3,
        Settings = 4,
        SetupAlerts = 5,
        SetupEditAux = 6,
        SetupAvc = 7,
        SetupBinding = 8,
        SetupDriveModes = 9,
        SetupMappings = 10,
        SetupMixes = 11,
        SetupEditMix = 12,
        SetupRoss = 13,
        SetupSteering = 14,
        SetupTelemetry = 15,
        SetupTextGen = 16,
        SetupThrottleBrake = 17,
        SetupTimers = 18,
        SetupUpdater = 19,
        SetupVirtualSwitches = 20,
        SetupEditVirtualSwitch = 21,
        SetupLaunchControl = 22,
        SetupAudioEvents = 23,
        SetupEditReport = 24,
        SetupEditWarning = 25,
        SetupTelemetryGauges = 26,
        SetupEditGaugePanel = 27,
        SetupLights = 28,
        SetupMotorcycle = 29,
        /// <summary>
        /// TestFragment sits among the setup screens at 30. Because every value is explicit, a new
        /// member needs its own unused number rather than relying on its position.
        /// </summary>
        TestFragment = 30,
        SetupAuxSetup = 31,
        SetupSteeringMixing = 32,
        SetupThrottleMixing = 33
    }
}
