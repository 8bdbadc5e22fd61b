using System;

namespace PritaRen.Core.Models
{
    /// <summary>
    /// Settings for one timer: its on-the-fly trimmer, its duration and its mode.
    /// </summary>
    public class TimerSettings : PropertyChangedRepeater
    {
        private Trimmer otfButton;
        /// <summary>
        /// Zero by default, which means a Timer counts up without limit.
        /// </summary>
        private TimeSpan duration = new TimeSpan(0, 0, 0);
        private TimerType type;

        public Trimmer OtfButton
        {
            get { return otfButton; }
            set
            {
                if (Equals(otfButton, value)) return;
                otfButton = value;
                OnPropertyChanged("OtfButton");
            }
        }

        /// <summary>
        /// Max time to count-up WHEN TimerType="Timer"; set to 0 to allow indefinite counting
        /// Timeout time for Stopwatch and Lap110 timers
        /// </summary>
        public TimeSpan Duration
        {
            get { return duration; }
            set
            {
                // TimeSpan compares by value, so assigning an equal duration raises no
                // PropertyChanged.
                if (Equals(duration, value)) return;
                duration = value;
                OnPropertyChanged("Duration");
            }
        }

        /// <summary>
        ///     One of (Timer, Stopwatch, Lap110)
        /// </summary>
        public TimerType Type
        {
            get { return type; }
            set
            {
                if (Equals(type, value)) return;
                type = value;
                OnPropertyChanged("Type");
            }
        }
    }
}
