using System;
using System.Collections.Generic;
using System.Diagnostics;
using PritaRen.Core.Models;

namespace PritaRen.Core.Services
{
    /// <summary>
    /// Runs the timers by id. A timer is made the first time its id is asked for; the
    /// TimerManager gives it its settings.
    /// </summary>
    public class TimerService
    {
        private readonly Dictionary<string, RaceTimer> _timers = new Dictionary<string, RaceTimer>();

        /// <summary>
        /// The timers keep their own time, so nothing of the app is needed here.
        /// </summary>
        public TimerService(App app)
        {
        }

        public ITimer GetTimer(string id)
        {
            return Get(id);
        }

        /// <summary>
        /// fromTrimmer: the timer's button on the transmitter did it, which the timer tells the
        /// screens through TrimmerPressed.
        /// </summary>
        public void StartTimer(string id, bool fromTrimmer)
        {
            var timer = Get(id);
            timer.Start();
            if (fromTrimmer) timer.RaiseTrimmerPressed();
        }

        public void PauseTimer(string id, bool fromTrimmer)
        {
            var timer = Get(id);
            timer.Pause();
            if (fromTrimmer) timer.RaiseTrimmerPressed();
        }

        /// <summary>
        /// Stops the timer and takes it back to its start.
        /// </summary>
        public void ResetTimer(string id)
        {
            Get(id).Reset(TimeSpan.Zero);
        }

        internal RaceTimer Get(string id)
        {
            lock (_timers)
            {
                RaceTimer timer;
                if (!_timers.TryGetValue(id, out timer))
                {
                    timer = new RaceTimer(id);
                    _timers[id] = timer;
                }
                return timer;
            }
        }
    }

    /// <summary>
    /// Counts the time it runs, from a start value. A count-up with a duration and a countdown end
    /// when the duration has passed; a repeat counts its duration down again and again. Without a
    /// duration a timer counts up without end.
    /// </summary>
    internal class RaceTimer : ITimer
    {
        private readonly object _lock = new object();
        private readonly Stopwatch _watch = new Stopwatch();
        private TimeSpan _start;

        public RaceTimer(string id)
        {
            ID = id;
        }

        public string ID { get; }
        public TimerType Type { get; internal set; }
        public TimeSpan Duration { get; internal set; }
        public Trimmer Trimmer { get; internal set; }
        public event EventHandler<bool> TrimmerPressed;

        /// <summary>
        /// The time run, up to the duration for a timer that ends.
        /// </summary>
        internal TimeSpan Elapsed
        {
            get
            {
                lock (_lock)
                {
                    var elapsed = _start + _watch.Elapsed;
                    return Ends && elapsed > Duration ? Duration : elapsed;
                }
            }
        }

        /// <summary>
        /// How many times the duration has passed: at most once for a timer that ends.
        /// </summary>
        internal long Expiries => Duration > TimeSpan.Zero ? Elapsed.Ticks / Duration.Ticks : 0;

        private bool Ends => Type != TimerType.Repeat && Duration > TimeSpan.Zero;

        public bool IsRunning
        {
            get { lock (_lock) return _watch.IsRunning && !(Ends && Elapsed >= Duration); }
        }

        public TimeSpan Value
        {
            get
            {
                var elapsed = Elapsed;
                if (Duration <= TimeSpan.Zero || Type == TimerType.CountUp) return elapsed;
                if (Type == TimerType.CountDown) return Duration - elapsed;
                return Duration - TimeSpan.FromTicks(elapsed.Ticks % Duration.Ticks);
            }
        }

        /// <summary>
        /// Percent of the duration; 100 once a timer that ends is done.
        /// </summary>
        public int Progress
        {
            get
            {
                if (Duration <= TimeSpan.Zero) return 0;
                var ticks = Type == TimerType.Repeat ? Elapsed.Ticks % Duration.Ticks : Elapsed.Ticks;
                return (int)(ticks * 100 / Duration.Ticks);
            }
        }

        internal void Start()
        {
            lock (_lock) _watch.Start();
        }

        internal void Pause()
        {
            lock (_lock) _watch.Stop();
        }

        /// <summary>
        /// Stops the timer and sets the time it has run.
        /// </summary>
        internal void Reset(TimeSpan start)
        {
            lock (_lock)
            {
                _watch.Reset();
                _start = start;
            }
        }

        internal void RaiseTrimmerPressed()
        {
            TrimmerPressed?.Invoke(this, IsRunning);
        }
    }
}
