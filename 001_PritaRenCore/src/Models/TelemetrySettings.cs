/*
 * Holds how one telemetry value is shown: whether it appears on the dashboard and its MinValue and
 * MaxValue bounds. A new instance starts shown, with bounds of 0 to 100.
 */
namespace PritaRen.Core.Models
{
    public class TelemetrySettings : PropertyChangedRepeater
    {
        private bool showOnDash = true;
        private float maxValue = 100f;
        private float minValue;

        public bool ShowOnDashboard
        {
            get { return showOnDash; }
            set
            {
                if (Equals(showOnDash, value)) return;
                showOnDash = value;
                OnPropertyChanged("ShowOnDashboard");
            }
        }

        public float MinValue
        {
            get { return minValue; }
            set
            {
                // Each bound accepts any float regardless of the other. Boxed float Equals treats
                // NaN as equal to NaN, so assigning NaN twice notifies only once.
                if (Equals(minValue, value)) return;
                minValue = value;
                OnPropertyChanged("MinValue");
            }
        }

        public float MaxValue
        {
            get { return maxValue; }
            set
            {
                if (Equals(maxValue, value)) return;
                maxValue = value;
                OnPropertyChanged("MaxValue");
            }
        }
    }
}
