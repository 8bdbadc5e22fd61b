/*
 * Dashboard home page showing three selectable user timers, a total time and a model time, a
 * battery indicator and play/pause/reset controls. The timers come from TimerService, and one of
 * the three is current. A System.Threading.Timer fires every 50 ms on a worker thread. While
 * _timersEnabledInUI is set, TimerTick posts a refresh of the texts, progress and buttons to the
 * UI thread. SetupTimers starts that timer before the views exist, but the flag stays false until
 * OnCreateView has found and wired them, so early ticks return at once. Selection comes from
 * on-screen touch areas or the timers' TrimmerPressed events, and both end in
 * HandleTimerButtonClick.
 */
using System;
using System.Threading;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.FullFragging.Fragments;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Common;
using PritaRen.UI.Views;
using CoreTimerType = PritaRen.Core.Models.TimerType;
using ITimer = PritaRen.Core.Services.ITimer;

namespace PritaRen.UI.Fragments
{
    [Android.Runtime.Register("pritaren.ui.fragments.DashboardHomeFragment")]
    internal class DashboardHomeFragment : PritaRenFragmentBase<DashboardHomeViewModel>
    {
        /// <summary>
        /// Passed as the due time to Timer.Change; -1 is Timeout.Infinite, which stops further
        /// callbacks.
        /// </summary>
        private const int DISABLED = -1;
        /// <summary>
        /// Milliseconds for both the first due time and the period, about twenty refreshes a
        /// second.
        /// </summary>
        private const int INTERVAL = 50;

        /// <summary>
        /// Drives UI refresh only; it is created in SetupTimers and disposed in OnDestroyView, so
        /// each view has its own.
        /// </summary>
        private Timer _timer;
        private Color _primaryAccentColor;

        private Button _timer1Button;
        private Button _timer2Button;
        private Button _timer3Button;
        private TextView _timerDisplay;
        private ImageView _currentTimerIcon;
        private ImageView _timerTargetOutlineView;
        private ProgressBar _progressBar;
        private ImageButton _pauseButton;
        private ImageButton _playButton;
        private ImageButton _resetButton;
        private TextView _pauseLabel;
        private TextView _playLabel;
        private TextView _totalTimeLabel;
        private TextView _modelTimeLabel;
        private BatteryIndicator _battery;

        private TimerService _timerSvc;
        /// <summary>
        /// Written on the UI thread when a timer is selected and read by every tick to decide which
        /// timer to show.
        /// </summary>
        private ITimer _currentTimer;
        /// <summary>
        /// Gate checked by TimerTick; true only between the end of OnCreateView and the start of
        /// OnDestroyView.
        /// </summary>
        private bool _timersEnabledInUI;

        private ITimer _timer1;
        private ITimer _timer2;
        private ITimer _timer3;
        private ITimer _totalTimer;
        private ITimer _modelTimer;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            View view = this.BindingInflate(Resource.Layout.fragment_dashboard_home, null);
            // Cached for tinting the target icon once the current timer reaches its target.
            _primaryAccentColor = container.Context.GetPrimaryAccentColor();
            SetBrakeLabel(view);
            SetupTimers();
            FindViews(container, view);
            ChangeRatePanelVisibility(view);
            WireEvents(view);
            _timersEnabledInUI = true; // The timer is now in a state in which UI updates should be processed
            return view;
        }

        private void SetBrakeLabel(View view)
        {
            var brakeStringService = MvvmCross.Platform.Mvx.Resolve<ModelFeatureStringService>();
            var brakeLabel = view.FindViewById<TextView>(Resource.Id.brakeLabel);
            // The label text is formatted by the resolved service from the quad brake string
            // resource.
            brakeLabel.Text = brakeStringService.FormatBrakeString(Resource.String.quad_brake_title);
        }

        private void SetupTimers()
        {
            _timerSvc = MvvmCross.Platform.Mvx.Resolve<TimerService>();
            // 3 Timers with 3 Icons and 3 Buttons.  Start first as current
            _timer1 = _timerSvc.GetTimer(TimerManager.TIMER1_ID);
            _timer2 = _timerSvc.GetTimer(TimerManager.TIMER2_ID);
            _timer3 = _timerSvc.GetTimer(TimerManager.TIMER3_ID);
            _currentTimer = _timer1;
            _totalTimer = _timerSvc.GetTimer(TimerManager.TOTAL_ID);
            _modelTimer = _timerSvc.GetTimer(TimerManager.MODEL_ID);

            // Timer UI only, settings run on worker thread
            _timer = new Timer(TimerTick, null, INTERVAL, INTERVAL);
        }

        public override void OnDestroyView()
        {
            _timersEnabledInUI = false; // prevent timer callbacks from updating UI as we are leaving
            _timer.Change(DISABLED, INTERVAL); // Pause timer UI thread
            _timer.Dispose(); // OnCreateView makes a new one
            _battery.DestroyView();
            // Unhooks TrimmerPressed so the service's timer objects stop calling into this
            // fragment once its views are gone.
            UnwiireTimerTrimmerClickEventHandlers();
            base.OnDestroyView();
        }

        private void ChangeRatePanelVisibility(View view)
        {
            // The throttle rate panel and its separator are shown only when ThrottleRateOtfButton
            // is not Trimmer.None; otherwise the layout's own visibility stands.
            if (ViewModel.CurrentModel.CurrentDriveMode.ThrottleBrake.ThrottleRateOtfButton != Trimmer.None)
            {
                view.FindViewById<LinearLayout>(Resource.Id.throttleRateLinearLayout).Visibility = ViewStates.Visible;
                view.FindViewById<ImageView>(Resource.Id.throttleRateSeperator).Visibility = ViewStates.Visible;
            }
        }

        private void FindViews(ViewGroup container, View view)
        {
            FindButtons(view);
            _progressBar = view.FindViewById<ProgressBar>(Resource.Id.timerProgressBar);
            _currentTimerIcon = view.FindViewById<ImageView>(Resource.Id.currentTimerIcon);
            _timerTargetOutlineView = view.FindViewById<ImageView>(Resource.Id.timerTargetIcon);
            _pauseLabel = view.FindViewById<TextView>(Resource.Id.pauseLabel);
            _pauseButton = view.FindViewById<ImageButton>(Resource.Id.pauseButton);
            _playLabel = view.FindViewById<TextView>(Resource.Id.playLabel);
            _playButton = view.FindViewById<ImageButton>(Resource.Id.playButton);
            _resetButton = view.FindViewById<ImageButton>(Resource.Id.resetButton);
            _totalTimeLabel = view.FindViewById<TextView>(Resource.Id.totalTimeValue);
            _modelTimeLabel = view.FindViewById<TextView>(Resource.Id.modelTimeValue);
            _timerDisplay = view.FindViewById<TextView>(Resource.Id.timerValue);
            _battery = view.FindViewById<BatteryIndicator>(Resource.Id.battery);
        }

        private void FindButtons(View view)
        {
            _timer1Button = view.FindViewById<Button>(Resource.Id.timer1Button);
            _timer2Button = view.FindViewById<Button>(Resource.Id.timer2Button);
            _timer3Button = view.FindViewById<Button>(Resource.Id.timer3Button);
        }

        /// <summary>
        /// The outer buttons use the surround backgrounds and the middle one its own; for example,
        /// (true, false) gives btn_timer_middle_active.
        /// </summary>
        private int GetBackgroundId(bool isActive, bool isLeftOrRight)
        {
            if (isLeftOrRight)
            {
                return isActive ? Resource.Drawable.btn_timer_surround_active : Resource.Drawable.btn_timer_surround;
            }
            return isActive ? Resource.Drawable.btn_timer_middle_active : Resource.Drawable.btn_timer_middle;
        }

        /// <summary>
        /// Any type other than Stopwatch or CountDown, XCTA included, gets the xcta icons.
        /// </summary>
        private int GetTimerIconId(CoreTimerType type, bool isActive)
        {
            switch (type)
            {
                case CoreTimerType.Stopwatch: return isActive ? Resource.Drawable.ic_timer_stopwatch_active : Resource.Drawable.ic_timer_stopwatch;
                case CoreTimerType.CountDown: return isActive ? Resource.Drawable.ic_timer_countdown_active : Resource.Drawable.ic_timer_countdown;
                case CoreTimerType.XCTA: default: return isActive ? Resource.Drawable.ic_timer_xcta_active : Resource.Drawable.ic_timer_xcta;
            }
        }

        private static void SetTimerButtonDrawable(Button button, int drawableId, int backgroundId)
        {
            // Places the icon at the right end of the button, with 0 meaning no drawable for the
            // other sides.
            button.SetCompoundDrawablesWithIntrinsicBounds(0, 0, drawableId, 0);
            button.SetBackgroundResource(backgroundId);
        }

        /// <summary>
        /// The larger display icon uses the same fallback: any type not matched gets the xcta
        /// image.
        /// </summary>
        private void SetSelectedTimerIcon(ImageView img, CoreTimerType timerType)
        {
            switch (timerType)
            {
                case CoreTimerType.Stopwatch: img.SetImageResource(Resource.Drawable.ic_timer_display_stopwatch); break;
                case CoreTimerType.CountDown: img.SetImageResource(Resource.Drawable.ic_timer_display_countdown); break;
                case CoreTimerType.XCTA: default: img.SetImageResource(Resource.Drawable.ic_timer_display_xcta); break;
            }
        }

        private void ToggleTimerTargetIconColor(bool isEnded)
        {
            // Accent colour once the timer has ended, otherwise the normal label colour.
            _timerTargetOutlineView.Drawable.SetTint(isEnded? (int)_primaryAccentColor : Resources.GetColor(Resource.Color.label, null));
        }

        private void ToggleTimerSelectionButtonColor(Button selectedButton, CoreTimerType type, bool isActive, bool isLeftOrRightButton)
        {
            int iconId = GetTimerIconId(type, isActive); // iconId means type not location as all 3 possibilities have unique icons
            int backgroundId = GetBackgroundId(isActive, isLeftOrRightButton);

            SetTimerButtonDrawable(selectedButton, iconId, backgroundId);
        }

        private void ToggleTimerTargetAndPlaybackButtons()
        {
            // The play button shows whenever the current timer is not running, and the target icon
            // turns accent once Progress reaches 100 or more.
            TogglePlaybackButtonVisibility(!_currentTimer.IsRunning);
            ToggleTimerTargetIconColor(_currentTimer.Progress >= 100);
        }

        private void TogglePlaybackButtonVisibility(bool showPlayButton)
        {
            // Invisible rather than Gone keeps each pair's space, so the controls do not shift
            // when they swap.
            _pauseLabel.Visibility = showPlayButton ? ViewStates.Invisible : ViewStates.Visible;
            _pauseButton.Visibility = showPlayButton ? ViewStates.Invisible : ViewStates.Visible;
            _playLabel.Visibility = showPlayButton ? ViewStates.Visible : ViewStates.Invisible;
            _playButton.Visibility = showPlayButton ? ViewStates.Visible : ViewStates.Invisible;
        }

        private enum TimerButtonPressType
        {
            Pause, Play, Reset
        }

        private void UpdateUITimerState(TimerButtonPressType pressType)
        {
            switch (pressType)
            {
                case TimerButtonPressType.Pause: _timerSvc.PauseTimer(_currentTimer.ID, false); break;
                case TimerButtonPressType.Play: _timerSvc.StartTimer(_currentTimer.ID, false); break;
                case TimerButtonPressType.Reset: _timerSvc.ResetTimer(_currentTimer.ID); break;
            }
        }

        private void WireEvents(View view)
        {
            // The touch-area buttons take the clicks, while _timer1Button to _timer3Button only
            // show the selection state.
            view.FindViewById<Button>(Resource.Id.timer1ButtonTouchArea).Click += (s, e) => { HandleTimerButtonClick(_timer1); };
            view.FindViewById<Button>(Resource.Id.timer2ButtonTouchArea).Click += (s, e) => { HandleTimerButtonClick(_timer2); };
            view.FindViewById<Button>(Resource.Id.timer3ButtonTouchArea).Click += (s, e) => { HandleTimerButtonClick(_timer3); };
            _pauseButton.Click += (s, e) => { HandlePlaybackButtonClick(TimerButtonPressType.Pause); };
            _playButton.Click += (s, e) => { HandlePlaybackButtonClick(TimerButtonPressType.Play); };
            _resetButton.Click += (s, e) => { HandlePlaybackButtonClick(TimerButtonPressType.Reset); };

            // Set UI state and restart timer queue
            HandleTimerButtonClick(_timer1);

            // Trimmer presses on the timers select them the same way the touch areas do.
            WireTimerTrimmerClickEventHandlers();
        }

        private void WireTimerTrimmerClickEventHandlers()
        {
            _timer1.TrimmerPressed += HandleTimer1TrimmerClick;
            _timer2.TrimmerPressed += HandleTimer2TrimmerClick;
            _timer3.TrimmerPressed += HandleTimer3TrimmerClick;
        }

        private void UnwiireTimerTrimmerClickEventHandlers()
        {
            _timer1.TrimmerPressed -= HandleTimer1TrimmerClick;
            _timer2.TrimmerPressed -= HandleTimer2TrimmerClick;
            _timer3.TrimmerPressed -= HandleTimer3TrimmerClick;
        }

        // Trimmer event handler

        private void HandleTimer3TrimmerClick(object sender, bool e)
        {
            // Marshalled to the UI thread because selection changes views; the bool argument is
            // not used.
            Activity.RunOnUiThread(() => { HandleTimerButtonClick(_timer3); });
        }

        // Trimmer event handler

        private void HandleTimer2TrimmerClick(object sender, bool e)
        {
            Activity.RunOnUiThread(() => { HandleTimerButtonClick(_timer2); });
        }

        // Trimmer event handler

        private void HandleTimer1TrimmerClick(object sender, bool e)
        {
            Activity.RunOnUiThread(() => { HandleTimerButtonClick(_timer1); });
        }

        private void HandlePlaybackButtonClick(TimerButtonPressType pressType)
        {
            UpdateUITimerState(pressType);
            // Immediate feedback: Pause shows the play button, while Play and Reset show pause.
            // The next tick then resets the buttons from _currentTimer.IsRunning.
            TogglePlaybackButtonVisibility(pressType == TimerButtonPressType.Pause);
        }

        private void HandleTimerButtonClick(ITimer timer)
        {
            _currentTimer = timer; // changes the timer displayed in the worker thread callback
            
            // Each button gets its icon from its own settings' Type and is active only if its ID
            // matches the current timer. For example, selecting _timer2 makes button 2
            // middle-active and buttons 1 and 3 inactive surround.
            ToggleTimerSelectionButtonColor(_timer1Button, base.ViewModel.CurrentModel.Timer1Settings.Type, _currentTimer.ID == TimerManager.TIMER1_ID, true);
            ToggleTimerSelectionButtonColor(_timer2Button, base.ViewModel.CurrentModel.Timer2Settings.Type, _currentTimer.ID == TimerManager.TIMER2_ID, false);
            ToggleTimerSelectionButtonColor(_timer3Button, base.ViewModel.CurrentModel.Timer3Settings.Type, _currentTimer.ID == TimerManager.TIMER3_ID, true);

            // The display icon follows the current timer's own Type, not the model's settings.
            SetSelectedTimerIcon(_currentTimerIcon, _currentTimer.Type);
        }

        private void TimerTick(object state)
        {
            // Skips ticks before the views are ready and after teardown has started.
            if (!_timersEnabledInUI || _currentTimer == null) { return; }

            Activity.RunOnUiThread(() =>
            {
                // Substring(1) drops the leading hour digit, e.g. "01:23:45" becomes "1:23:45".
                // Hours above 9 lose their tens digit, and TimeSpan "hh" already wraps at 24.
                // The total and model times count whole hours, days included.
                _timerDisplay.SetText(_currentTimer.Value.ToString("hh':'mm':'ss").Substring(1), TextView.BufferType.Normal);
                // For example, 1 day 2:05:03 has TotalHours of about 26.08, so the label reads
                // 26:05:03.
                _totalTimeLabel.SetText(((int)_totalTimer.Value.TotalHours).ToString("00") + _totalTimer.Value.ToString("':'mm':'ss"), TextView.BufferType.Normal);
                _modelTimeLabel.SetText(((int)_modelTimer.Value.TotalHours).ToString("00") + _modelTimer.Value.ToString("':'mm':'ss"), TextView.BufferType.Normal);
                // Progress is on the same scale that ToggleTimerTargetAndPlaybackButtons compares
                // with 100.
                _progressBar.Progress = _currentTimer.Progress;
                ToggleTimerTargetAndPlaybackButtons();
            });
        }
    }
}
