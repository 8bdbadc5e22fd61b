namespace PritaRen.Core.Services
{
    /// <summary>
    /// The purpose of this interface is to allow for implementaion around Android AlarmManager pending intents. This is needed due to the android
    /// needing an activiyt contect to set an alarm for a pending intent, the pending intent when called needs to call into a service due to android
    /// 26 not allowing services to play music when the activity is in background.
    /// </summary>
    public interface IBatteryAlarmManager
    {
        /// <summary>
        /// Sets an alarm, that will once the battery reaches the desired voltage, will reset any countdown timers
        /// </summary>
        void SetAlarm(long seconds);
        /// <summary>
        /// Cancels the alarm set by SetAlarm.
        /// </summary>
        void CancelAlarm();
    }
}
