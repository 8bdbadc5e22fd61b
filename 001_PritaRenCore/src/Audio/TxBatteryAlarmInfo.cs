/*
 * Holds the settings for a transmitter battery alarm: whether it is enabled, the threshold, how
 * the alert is delivered, and the alert text. The defaults are enabled, DEFAULT_THRESHOLD, Voice
 * and a fixed message. Each setter notifies only when the value actually changes.
 */
using Newtonsoft.Json;
using PritaRen.Core.Models;

namespace PritaRen.Core.Audio
{
    public class TxBatteryAlarmInfo : PropertyChangedRepeater
    {
        public const double DEFAULT_THRESHOLD = 3.3;
        private bool _Enabled = true;
        public bool Enabled
        {
            get
            {
                return _Enabled;
            }
            set
            {
                if (_Enabled == value)
                    return;

                _Enabled = value;

                NotifyPropertyChanged();
            }
        }

        private double _Threshold = DEFAULT_THRESHOLD;

        public double Threshold
        {
            get
            {
                return _Threshold;
            }
            set
            {
                // This is an exact double comparison. A stored 3.3 and a computed
                // 3.3000000000000003 count as different, so the assignment stores the new value
                // and raises a notification.
                if (_Threshold == value)
                    return;

                _Threshold = value;

                NotifyPropertyChanged();
            }
        }

        private AlertNotificationType _AlertType = AlertNotificationType.Voice;

        public AlertNotificationType AlertType
        {
            get
            {
                return _AlertType;
            }
            set
            {
                if (_AlertType == value)
                    return;

                _AlertType = value;

                NotifyPropertyChanged();
            }
        }

        private string _AlertText = "Transmitter voltage alert";

        public string AlertText
        {
            get
            {
                return _AlertText;
            }
            set
            {
                if (!string.Equals(_AlertText, value, System.StringComparison.Ordinal))
                {
                    _AlertText = value;

                    NotifyPropertyChanged();
                }

            }
        }
    }
}
