namespace PritaRen.Core.Models
{

    /// <summary>
    /// This is a list of Alerts from SGX.  We encapsualate the
    /// value and name for readability sake.
    /// </summary>
    public enum AlertSound : int
    {
        /// <summary>
        /// Gaps in the values match sound slots on the device that are not used here.
        /// </summary>
        Beep = 0,
        TimerStart = 1,
        TimerStop,
        TimerExpired,
        TimerMinute,
        Alarm = 7,
        ButtonHold = 8,
        TrimPress = 9,
        TrimCenter = 11,
        TicCenter = 14,
        KeyClick = 15,
        LowBattery = 16,
        SystemIdle = 17,
        None = 30
    }
}
