/*
 * Declares control of a flashlight and a lightbar, covering on/off state and timers that are
 * chosen from a fixed set of timeout steps.
 */
namespace PritaRen.Core.Services
{
    /// <summary>
    /// The values are step codes, not seconds: ThirtySeconds is 1. Never is 0, which makes it the
    /// default.
    /// </summary>
    public enum LightingTimeout
    {
        Never = 0, // Never
        ThirtySeconds = 1, // 30 seconds
        OneMinute = 2, // 1 minute
        TwoMinutes = 3, // 2 minutes
        ThreeMinutes = 4, // 3 minutes
        FourMinutes = 5, // 4 minutes
        FiveMinutes = 6 // 5 minutes
    }

    public interface ILightingManager
    {
        void CancelAll();
        void SetFlashlightState(bool isOn);
        bool GetFlashlightState();
        void StartFlashlightTimer(LightingTimeout timeoutSeconds);
        LightingTimeout GetCurrentFlashlightTimer();
        void CancelFlashlightTimer();
        void StartLightbarTimer(LightingTimeout timeoutSeconds);        
        LightingTimeout GetCurrentLightbarTimer();
        void CancelLightbarTimer();
    }
}
