/*
 * Holds the idle-up alert's settings: whether it is on, the notification kind, the Sound used for
 * sound notification, and the two phrases used for voice notification. Each setter returns early
 * when the value is unchanged, so storing the value and calling OnPropertyChanged happen only on a
 * real change.
 */
using System;

namespace PritaRen.Core.Models
{
    public class IdleUpAlertSettings : PropertyChangedRepeater, IAlertSettings
    {
        private bool enabled;
        private AlertNotificationType notification;
        private AlertSound sound;
        private string announceSpeech = String.Empty;
        private string alertSpeech = String.Empty;

        public bool Enabled
        {
            get { return enabled; }
            set
            {
                // A new instance starts disabled, with Notification and Sound at their types'
                // default values and both phrases empty.
                if (Equals(enabled, value)) return;
                enabled = value;
                OnPropertyChanged("Enabled");
            }
        }

        public AlertNotificationType Notification
        {
            get { return notification; }
            set
            {
                if (Equals(notification, value)) return;
                notification = value;
                OnPropertyChanged("Notification");
            }
        }

        /// <summary>
        ///     Alert sound used when Notification = Sound
        /// </summary>
        public AlertSound Sound
        {
            get { return sound; }
            set
            {
                if (Equals(sound, value)) return;
                sound = value;
                OnPropertyChanged("Sound");
            }
        }

        /// <summary>
        ///     Phrase announced to attract user's attention prior to alert, when Notification = Voice
        /// </summary>
        public string AnnounceSpeech
        {
            get { return announceSpeech; }
            set
            {
                // The comparison is ordinal, so a change of case alone counts as a change.
                // Assigning null over the empty default also counts as a change and stores null.
                if (string.Equals(announceSpeech, value, StringComparison.Ordinal)) return;
                announceSpeech = value;
                OnPropertyChanged("AnnounceSpeech");
            }
        }

        /// <summary>
        ///     Phrase announced Notification = Voice; this may be TimerName ("Timer 1 up") or AlertName ("Send it")
        /// </summary>
        public string AlertSpeech
        {
            get { return alertSpeech; }
            set
            {
                if (string.Equals(alertSpeech, value, StringComparison.Ordinal)) return;
                alertSpeech = value;
                OnPropertyChanged("AlertSpeech");
            }
        }
    }
}
