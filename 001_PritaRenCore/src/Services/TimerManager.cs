using System;
using System.ComponentModel;
using MvvmCross.Platform;
using PritaRen.Core.Models;

namespace PritaRen.Core.Services
{
    /// <summary>
    /// Sets up the current model's three timers from its settings and counts the drive times:
    /// the total one and the model's own, both persisted with the settings. Drive time counts while
    /// the app is in front (the transmitter is on), from Resume to Paused of its screens. A short
    /// click of a timer's button starts or pauses it.
    /// </summary>
    public class TimerManager
    {
        public const string TIMER1_ID = "Timer1";
        public const string TIMER2_ID = "Timer2";
        public const string TIMER3_ID = "Timer3";
        public const string TOTAL_ID = "TotalDriveTime";
        public const string MODEL_ID = "ModelDriveTime";

        private readonly TimerService _timers = Mvx.Resolve<TimerService>();
        private SystemSettings _settings;
        private Model _model;
        private bool _inFront = true;

        public TimerManager(App app)
        {
            app.AppStateChanged += HandleAppStateChanged;
            Mvx.Resolve<ModelManager>().ModelActivated += HandleModelActivated;
            Mvx.Resolve<MonitorStatus>().TrimmerClicked += HandleTrimmerClicked;
            Startup();
        }

        /// <summary>
        /// Takes the timers and drive times of the current model; does nothing while started.
        /// </summary>
        public void Startup()
        {
            if (_model != null) return;
            _settings = Mvx.Resolve<SystemSettings>();
            _model = _settings.CurrentModel;
            _model.PropertyChanged += HandleModelChanged;

            foreach (var id in new[] { TIMER1_ID, TIMER2_ID, TIMER3_ID })
            {
                _timers.ResetTimer(id);
            }
            ApplyTimerSettings();
            _timers.Get(TOTAL_ID).Reset(_settings.TotalDriveTime);
            _timers.Get(MODEL_ID).Reset(_model.DriveTime);
            if (_inFront) StartDriveTime();
        }

        /// <summary>
        /// Stores the drive times and stops every timer; does nothing while shut down.
        /// </summary>
        public void Shutdown()
        {
            if (_model == null) return;
            SaveDriveTimes();
            _model.PropertyChanged -= HandleModelChanged;
            _model = null;
            foreach (var id in new[] { TIMER1_ID, TIMER2_ID, TIMER3_ID, TOTAL_ID, MODEL_ID })
            {
                _timers.PauseTimer(id, false);
            }
        }

        public void ResetTotalDriveTime()
        {
            ResetDriveTime(TOTAL_ID);
            SaveDriveTimes();
        }

        public void ResetModelDriveTime()
        {
            ResetDriveTime(MODEL_ID);
            SaveDriveTimes();
        }

        internal void SaveDriveTimes()
        {
            if (_model == null) return;
            _settings.TotalDriveTime = _timers.Get(TOTAL_ID).Elapsed;
            _model.DriveTime = _timers.Get(MODEL_ID).Elapsed;
        }

        private void ResetDriveTime(string id)
        {
            _timers.ResetTimer(id);
            if (_model != null && _inFront) _timers.StartTimer(id, false);
        }

        private void StartDriveTime()
        {
            _timers.StartTimer(TOTAL_ID, false);
            _timers.StartTimer(MODEL_ID, false);
        }

        private void ApplyTimerSettings()
        {
            Apply(TIMER1_ID, _model.Timer1Settings);
            Apply(TIMER2_ID, _model.Timer2Settings);
            Apply(TIMER3_ID, _model.Timer3Settings);
        }

        private void Apply(string id, TimerSettings settings)
        {
            var timer = _timers.Get(id);
            timer.Type = settings.Type;
            timer.Duration = settings.Duration;
            timer.Trimmer = settings.OtfButton;
        }

        private void HandleModelChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.StartsWith("Timer")) ApplyTimerSettings();
        }

        private void HandleModelActivated(object sender, EventArgs e)
        {
            Shutdown();
            Startup();
        }

        /// <summary>
        /// Going from one screen to another pauses the first before the second resumes, so the
        /// drive time runs on.
        /// </summary>
        private void HandleAppStateChanged(object sender, AppStateChangedEventArgs e)
        {
            if (e.EventType == AppStateEventType.Resume)
            {
                _inFront = true;
                if (_model != null) StartDriveTime();
            }
            else if (e.EventType == AppStateEventType.Paused)
            {
                _inFront = false;
                SaveDriveTimes();
                _timers.PauseTimer(TOTAL_ID, false);
                _timers.PauseTimer(MODEL_ID, false);
            }
        }

        private void HandleTrimmerClicked(object sender, ClickEventArgs e)
        {
            if (e.ClickType != ClickType.ShortClick || _model == null) return;
            foreach (var id in new[] { TIMER1_ID, TIMER2_ID, TIMER3_ID })
            {
                var timer = _timers.Get(id);
                if (timer.Trimmer == Trimmer.None || (int)timer.Trimmer / 2 != (int)e.Trimmer / 2) continue;
                if (timer.IsRunning)
                {
                    _timers.PauseTimer(id, true);
                }
                else
                {
                    _timers.StartTimer(id, true);
                }
            }
        }
    }
}
