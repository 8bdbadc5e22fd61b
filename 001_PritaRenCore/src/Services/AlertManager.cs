/*
 * Turns live monitor values, trimmer clicks and timer expiries into notifications. Each Apply
 * method builds an Alert from a settings getter, a due test and a speech callback, and Replace
 * swaps it into the dictionary under its key, cancelling whatever the old alert was playing. Audit
 * runs every alert's Process under the dictionary lock, both from the one-second timer thread and
 * from the monitor handlers, so the two never enumerate or change the dictionary at the same time.
 * The click and monitor handlers write the idle-up flag and the last-activity time, and the due
 * tests read them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using MvvmCross.Platform;
using PritaRen.Core.Models;

namespace PritaRen.Core.Services
{
    /// <summary>
    /// Holds one alert per alert setting of the current model and plays it through the
    /// notification service when its condition comes about: a telemetry value past its threshold,
    /// idle-up switched on, a timer's duration run out, or no input for the inactivity time. The
    /// alerts are checked on every change of the live values and once a second, and only after
    /// SetNotificationService. Each Apply method reads its setting again.
    /// </summary>
    public class AlertManager
    {
        /// <summary>
        /// Period of the background check, and also the delay before its first tick.
        /// </summary>
        private const int _AUDIT_INTERVAL_MS = 1000;
        /// <summary>
        /// Repeat count passed to every tone, vibration and spoken alert.
        /// </summary>
        private const int _REPEATS = 1;

        private readonly MonitorStatus _monitor = Mvx.Resolve<MonitorStatus>();
        /// <summary>
        /// One alert per key ("Rpm", a timer id and so on). A second Apply for the same key
        /// replaces the entry rather than adding a new one.
        /// </summary>
        private readonly Dictionary<string, Alert> _alerts = new Dictionary<string, Alert>();
        private INotificationService _notifier;
        /// <summary>
        /// Created only once, so calling SetNotificationService again does not start a second
        /// timer.
        /// </summary>
        private Timer _auditTimer;
        private DateTime _lastActivity = DateTime.Now;
        /// <summary>
        /// Read by the idle-up due test and flipped by a short click on the assigned button.
        /// </summary>
        private bool _idleUpOn;

        public AlertManager()
        {
            _monitor.PropertyChanged += HandleMonitorChanged;
            _monitor.TrimmerClicked += HandleTrimmerClicked;
            // ApplyAll does nothing until a notifier is set, so a model activated before then gets
            // its alerts from SetNotificationService.
            Mvx.Resolve<ModelManager>().ModelActivated += (s, e) => ApplyAll();
        }

        public void SetNotificationService(INotificationService notificationService)
        {
            _notifier = notificationService;
            ApplyAll();
            // The callback runs on a thread-pool thread, which is why Audit takes the lock.
            _auditTimer = _auditTimer ?? new Timer(_ => Audit(), null, _AUDIT_INTERVAL_MS, _AUDIT_INTERVAL_MS);
        }

        public void ApplyIdleUpAlertSettings()
        {
            // A fresh idle-up alert always starts with idle-up off, whatever was toggled before.
            _idleUpOn = false;
            Replace("IdleUp", () => AlertSettings.IdleUp, s => _idleUpOn,
                s => _notifier.SpeakAlert(VoiceAlertType.IdleUp, TimerAlertType.Expired, _REPEATS));
        }

        public void ApplyRpmSettings()
        {
            ApplyThreshold("Rpm", () => AlertSettings.Rpm, true, () => _monitor.SpeedIsValid, () => _monitor.Speed, VoiceAlertType.RPM);
        }

        public void ApplyTemperatureSettings()
        {
            ApplyThreshold("Temperature", () => AlertSettings.Temperature, true, () => _monitor.TemperatureIsValid, () => _monitor.Temperature, VoiceAlertType.Temperature);
        }

        public void ApplyRxVoltageSettings()
        {
            ApplyThreshold("RxVoltage", () => AlertSettings.RxVoltage, false, () => _monitor.RxVoltageIsValid, () => _monitor.RxVoltage, VoiceAlertType.RxVoltage);
        }

        public void ApplyFlightPackVoltageSettings()
        {
            ApplyThreshold("FlightPackVoltage", () => AlertSettings.FlightPackVoltage, false, () => _monitor.FlightPackVoltageIsValid, () => _monitor.FlightPackVoltage, VoiceAlertType.FlightPackVoltage);
        }

        /// <summary>
        /// The transmitter's voltage is valid once it has been read.
        /// </summary>
        public void ApplyTxVoltageSettings()
        {
            ApplyThreshold("TxVoltage", () => AlertSettings.TxVoltage, false, () => _monitor.TxVoltage > 0, () => _monitor.TxVoltage, VoiceAlertType.TxVoltage);
        }

        public void ApplyEscCurrentSettings()
        {
            ApplyThreshold("EscCurrent", () => AlertSettings.EscCurrent, true, () => _monitor.EscMotorCurrent.IsValid, () => _monitor.EscMotorCurrent.Value, VoiceAlertType.EscCurrent);
        }

        public void ApplyTimer1Settings()
        {
            ApplyTimer(TimerManager.TIMER1_ID, () => AlertSettings.Timer1);
        }

        public void ApplyTimer2Settings()
        {
            ApplyTimer(TimerManager.TIMER2_ID, () => AlertSettings.Timer2);
        }

        public void ApplyTimer3Settings()
        {
            ApplyTimer(TimerManager.TIMER3_ID, () => AlertSettings.Timer3);
        }

        /// <summary>
        /// Any input counts as activity; the inactivity tone is the system-idle sound.
        /// </summary>
        public void ApplyInactiveTimerSettings()
        {
            _lastActivity = DateTime.Now;
            // Apply also restarts the idle count. For example, with the 15-minute type, the alert
            // becomes due once 15 minutes pass without a servo-input change or a click.
            Replace("InactiveTimer", () => AlertSettings.InactiveTimer,
                s => DateTime.Now - _lastActivity >= InactiveTime(((InactiveTimerAlertSettings)s).AlertType),
                s => _notifier.PlayTone(AlertSound.SystemIdle, _REPEATS));
        }

        /// <summary>
        /// Resolved on every call. Initialize calls it once, so an alert keeps the settings object
        /// that was current when it was applied.
        /// </summary>
        private static AlertSettings AlertSettings => Mvx.Resolve<SystemSettings>().CurrentModel.AlertSettings;

        private static TimeSpan InactiveTime(InactiveTimerAlertType type)
        {
            switch (type)
            {
                case InactiveTimerAlertType.A_15_minutes: return TimeSpan.FromMinutes(15);
                case InactiveTimerAlertType.B_30_minutes: return TimeSpan.FromMinutes(30);
                // Any type other than the two listed, including 1 hour, waits one hour.
                default: return TimeSpan.FromHours(1);
            }
        }

        private void ApplyAll()
        {
            // Without this check, Replace would return early for every alert anyway.
            if (_notifier == null) return;
            ApplyIdleUpAlertSettings();
            ApplyRpmSettings();
            ApplyTemperatureSettings();
            ApplyRxVoltageSettings();
            ApplyFlightPackVoltageSettings();
            ApplyTxVoltageSettings();
            ApplyEscCurrentSettings();
            ApplyTimer1Settings();
            ApplyTimer2Settings();
            ApplyTimer3Settings();
            ApplyInactiveTimerSettings();
        }

        /// <summary>
        /// above: the alert comes when the value rises to the threshold, otherwise when it falls to
        /// it (voltages).
        /// </summary>
        private void ApplyThreshold(string key, Func<IAlertSettings> settings, bool above, Func<bool> isValid, Func<float> value, VoiceAlertType voice)
        {
            Replace(key, settings, s =>
            {
                var threshold = ((ThresholdAlertSettings)s).Threshold;
                // An invalid reading is never due. For example, with above false and a threshold
                // of 4.8, a receiver voltage of 4.7 is due, but a reading flagged invalid is not.
                return isValid() && (above ? value() >= threshold : value() <= threshold);
            }, s => _notifier.SpeakValue(voice, value()));
        }

        /// <summary>
        /// Each run-out of the duration alerts once, so a repeating timer alerts every round.
        /// </summary>
        private void ApplyTimer(string id, Func<TimerAlertSettings> settings)
        {
            var timer = Mvx.Resolve<TimerService>().Get(id);
            // Expiries that happened before Apply do not alert.
            var seen = timer.Expiries;
            Replace(id, settings, s =>
            {
                // This test has a side effect. If Expiries goes from 2 to 3, it returns true and
                // sets seen to 3, so the next check returns false, which re-arms the alert for the
                // next run-out.
                var due = timer.Expiries > seen;
                seen = timer.Expiries;
                return due;
            }, s => ((TimerAlertSettings)s).AlertType == TimerAlertType.TimeValue
                ? _notifier.SpeakTime(timer.Value, timer.Type, true)
                : _notifier.SpeakAlert(VoiceAlertType.Timer, TimerAlertType.Expired, _REPEATS));
        }

        private void Replace(string key, Func<IAlertSettings> settings, Func<IAlertSettings, bool> isDue, Func<IAlertSettings, int> speak)
        {
            // Returning here keeps the speech callbacks from ever calling a null notifier.
            if (_notifier == null) return;
            var alert = new Alert(this, settings, isDue, speak);
            // The settings are read before the lock is taken, so that read never holds up Audit.
            alert.Initialize();
            lock (_alerts)
            {
                Alert old;
                // Cancels the old alert's last notification before the new alert takes its key.
                if (_alerts.TryGetValue(key, out old)) old.Release();
                _alerts[key] = alert;
            }
        }

        private void Audit()
        {
            // Replace also takes this lock, so the dictionary cannot change while it is being
            // enumerated.
            lock (_alerts)
            {
                foreach (var alert in _alerts.Values)
                {
                    alert.Process();
                }
            }
        }

        /// <summary>
        /// Moving a stick or wheel changes the servo outputs, which counts as activity.
        /// </summary>
        private void HandleMonitorChanged(object sender, PropertyChangedEventArgs e)
        {
            // A null property name means every property changed; that is not counted as activity
            // but still triggers the check below.
            if (e.PropertyName != null && (e.PropertyName.StartsWith("PercentM") || e.PropertyName.EndsWith("InputPercent")))
            {
                _lastActivity = DateTime.Now;
            }
            // Threshold alerts are checked as soon as a value changes, without waiting for the
            // timer tick.
            Audit();
        }

        /// <summary>
        /// The idle-up button toggles idle-up; a timer's announce button speaks the timer's time.
        /// </summary>
        private void HandleTrimmerClicked(object sender, ClickEventArgs e)
        {
            // Recorded before the checks below, so long clicks and clicks with no current model
            // also count as activity.
            _lastActivity = DateTime.Now;
            var model = Mvx.Resolve<SystemSettings>().CurrentModel;
            if (model == null || e.ClickType != ClickType.ShortClick) return;

            // Only a short click toggles idle-up. The idle-up alert plays on the next Audit after
            // it turns on, and can play again only after it has been turned off.
            if (IsSameControl(model.CurrentDriveMode.ThrottleBrake.IdleUpOtfButton, e.Trimmer))
            {
                _idleUpOn = !_idleUpOn;
            }
            var announce = new[] { model.AlertSettings.Timer1, model.AlertSettings.Timer2, model.AlertSettings.Timer3 };
            var ids = new[] { TimerManager.TIMER1_ID, TimerManager.TIMER2_ID, TimerManager.TIMER3_ID };
            for (var i = 0; i < ids.Length; i++)
            {
                if (_notifier != null && announce[i].Enabled && IsSameControl(announce[i].OtfButton, e.Trimmer))
                {
                    var timer = Mvx.Resolve<TimerService>().Get(ids[i]);
                    _notifier.SpeakTime(timer.Value, timer.Type, false);
                }
            }
            Audit();
        }

        private static bool IsSameControl(Trimmer assigned, Trimmer trimmer)
        {
            // Two adjacent Trimmer values count as one control: 2k and 2k+1 give the same result,
            // so 4 and 5 match while 5 and 6 do not. An unassigned button (None) matches nothing.
            return assigned != Trimmer.None && (int)assigned / 2 == (int)trimmer / 2;
        }

        /// <summary>
        /// Plays the setting's notification; a voice notification says the alert's speech text, or
        /// without one what the alert is about.
        /// </summary>
        private int Play(IAlertSettings settings, Func<IAlertSettings, int> speak)
        {
            switch (settings.Notification)
            {
                case AlertNotificationType.Vibrate: return _notifier.Vibrate(_REPEATS);
                case AlertNotificationType.ToneVibrate: return _notifier.PlayToneAndVibrate(settings.Sound, _REPEATS);
                // Non-empty speech text takes the place of the alert's own speech callback.
                case AlertNotificationType.Voice: return string.IsNullOrEmpty(settings.AlertSpeech) ? speak(settings) : _notifier.SpeakText(settings.AlertSpeech);
                default: return _notifier.PlayTone(settings.Sound, _REPEATS);
            }
        }

        /// <summary>
        /// Plays once when its condition comes about and again only after the condition has gone.
        /// </summary>
        private class Alert : IAlert
        {
            private readonly AlertManager _manager;
            private readonly Func<IAlertSettings> _source;
            private readonly Func<IAlertSettings, bool> _isDue;
            private readonly Func<IAlertSettings, int> _speak;
            private IAlertSettings _settings;
            private bool _triggered;
            /// <summary>
            /// Id returned by the notifier for the last notification played; Release passes it to
            /// Cancel.
            /// </summary>
            private int? _playing;

            public Alert(AlertManager manager, Func<IAlertSettings> source, Func<IAlertSettings, bool> isDue, Func<IAlertSettings, int> speak)
            {
                _manager = manager;
                _source = source;
                _isDue = isDue;
                _speak = speak;
            }

            public void Initialize()
            {
                // Must run before the first Process, which reads _settings without a null check.
                _settings = _source();
            }

            /// <summary>
            /// Stops a notification that is still playing.
            /// </summary>
            public void Release()
            {
                if (_playing.HasValue) _manager._notifier.Cancel(_playing.Value);
            }

            public void Process()
            {
                // The due test runs only while the alert is enabled, so a disabled timer alert
                // leaves its count of seen expiries as it was.
                var due = _settings.Enabled && _isDue(_settings);
                if (due && !_triggered)
                {
                    _playing = _manager.Play(_settings, _speak);
                }
                // Playing happens only on a change from not due to due. A condition that stays
                // true plays once, and the alert re-arms only after a check where it reads false.
                _triggered = due;
            }

            public bool IsTriggered()
            {
                return _triggered;
            }
        }
    }
}
