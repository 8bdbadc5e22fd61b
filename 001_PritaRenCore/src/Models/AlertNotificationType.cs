namespace PritaRen.Core.Models
{
    /// <summary>
    /// Encapsulating a name and value for readability sake.
    /// </summary>
    public enum AlertNotificationType : int
    {
        /// <summary>
        /// Implicit values: Vibrate = 1, ToneVibrate = 2, Voice = 3.
        /// </summary>
        Tone = 0,
        Vibrate,
        ToneVibrate,
        Voice
    }
}
