namespace PritaRen.Core.Models
{
    /// <summary>
    /// Per-alert settings: whether it is on, how it notifies, and which sound and speech text it
    /// uses.
    /// </summary>
    internal interface IAlertSettings
    {
        bool Enabled { get; set; }

        AlertNotificationType Notification { get; set; }

        /// <summary>
        /// Sound is the name of a sound from our list of sounds.  Unfortunately
        /// the SGX sound only offers 10 distinct sounds but we need 15+ three of which
        /// are named differently and sound exactly the same.  As such we have
        /// AlertSound to represent the 10 sounds from SGX and AlertName which is a unique
        /// list of names that we'll use for the user.
        ///
        /// We'll build this list of names into an enumeration.
        /// </summary>
        AlertSound Sound { get; set; }

        string AnnounceSpeech { get; set; }

        string AlertSpeech { get; set; }
    }
}
