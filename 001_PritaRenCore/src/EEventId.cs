/*
 * Event codes 1 to 15 that the CPCallback delegate receives together with a payload pointer; the
 * upper-case short names alias four of them.
 */
namespace PritaRen.Core
{
    public enum EEventId : byte
    {
        SG3_EVENT_TRIM_INFO = 1,
        SG3_EVENT_DBG_MESSAGE = 2,
        SG3_EVENT_THROTTLE_CUT = 3,
        SG3_EVENT_DRIVE_MODE_CHANGED = 4,
        SG3_EVENT_BUTTON_CLICK = 5,
        SG3_EVENT_CENTER_REPORT = 6,
        SG3_EVENT_SURF_RUNTIME_DATA = 7,
        SG3_EVENT_AIR_RUNTIME_DATA = 8,
        SG3_EVENT_MODEL_SAVED_TO_FLASH = 9,
        SG3_EVENT_POWER_DOUBLE_CLICK = 10,
        SG3_EVENT_AIR_G3_RUNTIME_DATA = 11,
        SG3_EVENT_SWITCH_TOGGLE_EX = 12,
        SG3_EVENT_TOUCH = 13,
        SG3_EVENT_OTF_INFO = 14,
        SG3_EVENT_POWER_BTN = 15,
        /// <summary>
        /// Aliases share values, so a switch on this enum cannot list TRIMCHANGED and
        /// SG3_EVENT_TRIM_INFO as separate cases.
        /// </summary>
        TRIMCHANGED = SG3_EVENT_TRIM_INFO, BUTTONPRESSED = SG3_EVENT_BUTTON_CLICK, DRIVEMODECHANGED = SG3_EVENT_DRIVE_MODE_CHANGED, STICKCENTER = SG3_EVENT_CENTER_REPORT,
    }
}
