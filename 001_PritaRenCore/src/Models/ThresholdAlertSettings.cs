using System;

namespace PritaRen.Core.Models
{
    /// <summary>
    /// Settings for an alert raised when a telemetry value crosses its threshold. It starts
    /// disabled, with the threshold at zero, until the owner sets them.
    /// </summary>
    public class ThresholdAlertSettings : PropertyChangedRepeater, IAlertSettings
    {
        private bool enabled;
        private float threshold;
        private AlertNotificationType notification;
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

        /// <summary>
        ///     Value in the sensor's own units at which the alert fires
        /// </summary>
        public float Threshold
        {
            get { return threshold; }
            set
            {
                if (Equals(threshold, value)) return;
                threshold = value;
                OnPropertyChanged("Threshold");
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

        public string AnnounceSpeech
        {
            get { return announceSpeech; }
            set
            {
                if (string.Equals(announceSpeech, value, StringComparison.Ordinal)) return;
                announceSpeech = value;
                OnPropertyChanged("AnnounceSpeech");
            }
        }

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
