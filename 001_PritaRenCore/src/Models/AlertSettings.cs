/*
 * Groups the settings for every configurable alert: one idle-up alert, six threshold alerts (Rpm,
 * Temperature, RxVoltage, FlightPackVoltage, EscCurrent and TxVoltage), three timer alerts and one
 * inactive-timer alert. Each sub-settings object is created along with the instance, so a new
 * AlertSettings returns no null until a caller assigns one. Every setter follows one pattern: it
 * stores the new object and passes the property's name to OnPropertyChanged.
 */
namespace PritaRen.Core.Models
{
    public class AlertSettings : PropertyChangedRepeater
    {
        private IdleUpAlertSettings idle = new IdleUpAlertSettings();
        /// <summary>
        /// Threshold defaults are plain numbers with no unit stated here; these initializers set
        /// only Threshold and leave the other ThresholdAlertSettings members at that class's
        /// defaults.
        /// </summary>
        private ThresholdAlertSettings rpm = new ThresholdAlertSettings {Threshold = 500f};
        private ThresholdAlertSettings temperature = new ThresholdAlertSettings {Threshold = 100f};
        private ThresholdAlertSettings rxV = new ThresholdAlertSettings {Threshold = 5f};
        private ThresholdAlertSettings battV = new ThresholdAlertSettings {Threshold = 5f};
        private ThresholdAlertSettings escCu = new ThresholdAlertSettings {Threshold = 4};
        /// <summary>
        /// txV is the only threshold initializer that also sets Notification to Voice and Enabled
        /// to true, so a new AlertSettings has the TxVoltage alert enabled with a 3.3 threshold.
        /// </summary>
        private ThresholdAlertSettings txV = new ThresholdAlertSettings {Threshold = 3.3f, Notification = AlertNotificationType.Voice, Enabled = true};
        /// <summary>
        /// The three timer alerts are separate instances, and TimerAlertSettings itself starts
        /// enabled with Voice notification.
        /// </summary>
        private TimerAlertSettings timer1 = new TimerAlertSettings();
        private TimerAlertSettings timer2 = new TimerAlertSettings();
        private TimerAlertSettings timer3 = new TimerAlertSettings();
        private InactiveTimerAlertSettings inactive = new InactiveTimerAlertSettings();

        /// <summary>
        ///     Idle RPM alert
        /// </summary>
        public IdleUpAlertSettings IdleUp
        {
            get { return idle; }
            set
            {
                // The guard compares references, not contents. Assigning the same instance does
                // nothing, while a different instance with identical values still notifies.
                // Changing a member of the held object, such as IdleUp.Enabled, does not pass
                // through this setter, so no "IdleUp" notification is raised here.
                if (ReferenceEquals(idle, value)) return;
                idle = value;
                // The literal must match the property name exactly, because listeners filtering on
                // "IdleUp" would miss a renamed property.
                OnPropertyChanged("IdleUp");
            }
        }

        public ThresholdAlertSettings Rpm
        {
            get { return rpm; }
            set
            {
                if (ReferenceEquals(rpm, value)) return;
                rpm = value;
                OnPropertyChanged("Rpm");
            }
        }

        public ThresholdAlertSettings Temperature
        {
            get { return temperature; }
            set
            {
                if (ReferenceEquals(temperature, value)) return;
                temperature = value;
                OnPropertyChanged("Temperature");
            }
        }

        public ThresholdAlertSettings RxVoltage
        {
            get { return rxV; }
            set
            {
                if (ReferenceEquals(rxV, value)) return;
                rxV = value;
                OnPropertyChanged("RxVoltage");
            }
        }

        public ThresholdAlertSettings FlightPackVoltage
        {
            get { return battV; }
            set
            {
                if (ReferenceEquals(battV, value)) return;
                battV = value;
                OnPropertyChanged("FlightPackVoltage");
            }
        }

        public ThresholdAlertSettings EscCurrent
        {
            get { return escCu; }
            set
            {
                if (ReferenceEquals(escCu, value)) return;
                escCu = value;
                OnPropertyChanged("EscCurrent");
            }
        }

        public ThresholdAlertSettings TxVoltage
        {
            get { return txV; }
            set
            {
                if (ReferenceEquals(txV, value)) return;
                txV = value;
                OnPropertyChanged("TxVoltage");
            }
        }

        public TimerAlertSettings Timer1
        {
            get { return timer1; }
            set
            {
                if (ReferenceEquals(timer1, value)) return;
                timer1 = value;
                OnPropertyChanged("Timer1");
            }
        }

        public TimerAlertSettings Timer2
        {
            get { return timer2; }
            set
            {
                if (ReferenceEquals(timer2, value)) return;
                timer2 = value;
                OnPropertyChanged("Timer2");
            }
        }

        public TimerAlertSettings Timer3
        {
            get { return timer3; }
            set
            {
                if (ReferenceEquals(timer3, value)) return;
                timer3 = value;
                OnPropertyChanged("Timer3");
            }
        }

        public InactiveTimerAlertSettings InactiveTimer
        {
            get { return inactive; }
            set
            {
                if (ReferenceEquals(inactive, value)) return;
                inactive = value;
                OnPropertyChanged("InactiveTimer");
            }
        }
    }
}
