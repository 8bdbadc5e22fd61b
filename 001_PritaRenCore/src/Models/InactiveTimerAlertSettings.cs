/*
 * Holds the inactive-timer alert's settings: on/off, the notification kind, an
 * InactiveTimerAlertType value, the sound and the two speech phrases. It follows the same shape as
 * IdleUpAlertSettings and TimerAlertSettings under IAlertSettings. Every setter returns early when
 * the new value equals the stored one, so OnPropertyChanged runs only on a real change.
 */
using System;

namespace PritaRen.Core.Models
{
    public class InactiveTimerAlertSettings : PropertyChangedRepeater, IAlertSettings
    {
        private bool enabled;
        private AlertNotificationType notification;
        private InactiveTimerAlertType alertType;
        private AlertSound sound;
        private string announceSpeech = String.Empty;
        private string alertSpeech = String.Empty;

        public bool Enabled
        {
            get { return enabled; }
            set
            {
                // Static Equals boxes both bools and compares their values. Setting false on a new
                // instance, which is already false, therefore raises nothing.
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

        public InactiveTimerAlertType AlertType
        {
            get { return alertType; }
            set
            {
                // AlertType starts at default(InactiveTimerAlertType), the enum's zero value.
                if (Equals(alertType, value)) return;
                alertType = value;
                OnPropertyChanged("AlertType");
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
                // The comparison is ordinal, so "Start" and "start" differ and either assignment
                // notifies. A null value differs from the empty default and is stored as null.
                if (string.Equals(announceSpeech, value, StringComparison.Ordinal)) return;
                announceSpeech = value;
                OnPropertyChanged("AnnounceSpeech");
            }
        }

        /// <summary>
        ///     Phrase announced Notification = Voice; this may say it's time to start the timer, or something else.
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
