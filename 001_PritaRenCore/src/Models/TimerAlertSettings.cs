/*
 * Holds one timer alert's settings: on/off, its TimerAlertType, the notification kind, an
 * OtfButton Trimmer, the sound and the two speech phrases. Unlike the idle-up and inactive-timer
 * settings, a new instance starts enabled with Voice notification. Each setter stores the value
 * and calls OnPropertyChanged only when the value differs from the current one.
 */
using System;

namespace PritaRen.Core.Models
{
    public class TimerAlertSettings : PropertyChangedRepeater, IAlertSettings
    {
        /// <summary>
        /// These defaults apply to every TimerAlertSettings, so Timer1 to Timer3 in AlertSettings
        /// all start enabled with Voice notification and empty phrases.
        /// </summary>
        private bool enabled = true;
        private TimerAlertType alertType;
        private AlertNotificationType notification = AlertNotificationType.Voice;
        private Trimmer otfButton;
        private AlertSound sound;
        private string announceSpeech = String.Empty;
        private string alertSpeech = String.Empty;

        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (Equals(enabled, value)) return;
                enabled = value;
                OnPropertyChanged("Enabled");
            }
        }

        public TimerAlertType AlertType
        {
            get { return alertType; }
            set
            {
                // AlertType starts at default(TimerAlertType), the enum's zero value.
                if (Equals(alertType, value)) return;
                alertType = value;
                OnPropertyChanged("AlertType");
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

        public Trimmer OtfButton
        {
            get { return otfButton; }
            set
            {
                // Static Equals handles null on either side: two nulls count as equal, and a null
                // on one side only counts as a change.
                if (Equals(otfButton, value)) return;
                otfButton = value;
                OnPropertyChanged("OtfButton");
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
        ///     Phrase announced to attract user's attention prior to TimerAlert, when Notification = Voice
        /// </summary>
        public string AnnounceSpeech
        {
            get { return announceSpeech; }
            set
            {
                // The comparison is ordinal, so a change of case alone notifies. Assigning null
                // replaces the empty default and also notifies.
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
