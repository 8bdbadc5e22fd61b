/*
 * Builds the setup dashboard. It inflates the bound layout, shows up to four aux channel buttons,
 * and packs the feature buttons that apply to the current model into rows of three. It also shows
 * the version and hooks the view model's RF activity event to a dialog that switches RF, Wi-Fi and
 * Bluetooth. For models that support telemetry it adds a text button fed by text-gen updates, and
 * a one-second timer hides that button once no update has come for five seconds. OnResume and
 * OnPause attach and detach the text-gen handler and restart or suspend the timer; OnDestroyView
 * disposes the timer and unhooks the RF event.
 */
using System;
using System.Threading;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Platform;
using PritaRen.UI.Common;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Dialogs;
using Android.Graphics;

namespace PritaRen.UI.Fragments
{
    [Android.Runtime.Register("pritaren.ui.fragments.DashboardSetupFragment")]
    public class DashboardSetupFragment : PritaRenFragmentBase<DashboardSetupViewModel>
    {
        /// <summary>
        /// A System.Threading timer, so ticks run on a pool thread; the tick posts any view change
        /// to the UI context.
        /// </summary>
        private Timer _telemTimer;
        /// <summary>
        /// Milliseconds, used as both the first delay and the period, so the first check comes one
        /// second after start.
        /// </summary>
        private const int INIT_TIMER_INTERVAL = 1000;

        /// <summary>
        /// Set only while OnTextGenUpdate posts its update; a call that sees it set returns right
        /// after stamping the time.
        /// </summary>
        private bool _isInEvent;

        /// <summary>
        /// Grid state shared by EnableFeatures and UpdateRowAndCol: the four target rows and the
        /// next free cell.
        /// </summary>
        private LinearLayout[] _rows;
        private int _currentRow;
        private int _currentCol;

        /// <summary>
        /// Tracks the state last requested for the text button; the timer checks staleness only
        /// while this is true.
        /// </summary>
        private bool _textButtonVisible;
        private Button _textButton;
        /// <summary>
        /// A text-gen update older than this hides the button on the next tick.
        /// </summary>
        private TimeSpan _textGenTimout = TimeSpan.FromSeconds(5);
        /// <summary>
        /// Refreshed on each text-gen update; starting at construction time gives a button that is
        /// visible at start a full timeout before it can be hidden.
        /// </summary>
        private DateTime _textGenTimestamp = DateTime.Now;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            MainView = this.BindingInflate(Resource.Layout.fragment_dashboardsetup, null);

            SetupAuxButtons(MainView);
            // Must follow inflation because it searches MainView; it also sets _textButton, which
            // the timer and the text-gen handler read.
            EnableFeatures(MainView);
            ShowVersionNumber(MainView);

            SetupRFActivityButton(MainView);

            var stringSvc = Mvx.Resolve<ModelFeatureStringService>();
            var throttleBrakeButton = MainView.FindViewById<Button>(Resource.Id.row1_btn2);
            throttleBrakeButton.Text = stringSvc.FormatBrakeString(Resource.String.proBrakeInfo);

            // start timer to check telemetry
            if (ViewModel.CurrentModel.SupportsTelemetry)
            {
                // Created here rather than in OnResume, which only resets its schedule; models
                // without telemetry never create it, hence the null-conditional calls elsewhere.
                _telemTimer = new Timer(TelemetryTimerTick, null, INIT_TIMER_INTERVAL, INIT_TIMER_INTERVAL);
            }

            return MainView;
        }

        public override void OnDestroyView()
        {
            // Disposing stops further ticks; clearing the field makes OnResume's null-conditional
            // call skip the timer.
            _telemTimer?.Dispose();
            _telemTimer = null;
            // Pairs with the subscription in SetupRFActivityButton, so the view model stops
            // calling into this fragment once its view is gone.
            ViewModel.RFActivityButtonClicked -= HandleRFActivityButtonClicked;

            base.OnDestroyView();
        }

        public override void OnResume()
        {
            base.OnResume();

            if (ViewModel.CurrentModel.SupportsTelemetry)
            {
                // Removing before adding keeps exactly one subscription even if OnResume runs
                // twice without an OnPause between.
                ViewModel.MonitorStatus.TextGenPropertyChanged -= OnTextGenUpdate;
                ViewModel.MonitorStatus.TextGenPropertyChanged += OnTextGenUpdate;
                // Restarts ticking after OnPause suspended it.
                _telemTimer?.Change(INIT_TIMER_INTERVAL, INIT_TIMER_INTERVAL);
            }
        }

        public override void OnPause()
        {
            base.OnPause();

            // Unsubscribed whatever the model, including models where OnResume never subscribed.
            ViewModel.MonitorStatus.TextGenPropertyChanged -= OnTextGenUpdate;
            // A due time and period of -1 suspend the timer without disposing it, so OnResume can
            // restart it.
            _telemTimer?.Change(-1, -1);
        }

        private void OnTextGenUpdate(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Stamped before any early return, so even an update whose text matches the button
            // keeps the timer from hiding it.
            _textGenTimestamp = DateTime.Now;
            if(_isInEvent)
            {
                return;
            }

            // If the button is already visible and shows the same first line, nothing needs
            // redrawing.
            if (_textButtonVisible)
            {
                var btnText = _textButton.Text;
                var textGenText = ViewModel.MonitorStatus.TextGenData.Line(0);
                if (btnText.Equals(textGenText))
                {
                    return;
                }
            }

            _isInEvent = true;

            // The view update is posted to the application's synchronization context instead of
            // running inline; it shows the button with the first text-gen line.
            Application.SynchronizationContext.Post(_ =>
            {
                UpdateTextGenButton(true);
            }, null);

            _isInEvent = false;
        }

        private void TelemetryTimerTick(object o)
        {
            // Nothing to hide while the button is already gone.
            if(!_textButtonVisible)
            {
                return;
            }

            var now = DateTime.Now;
            // With the last update at t=0, ticks up to 5 s keep the button because the test is
            // strictly greater; the tick at about 6 s posts the hide.
            if (now - _textGenTimestamp > _textGenTimout)
            {
                Application.SynchronizationContext.Post(_ =>
                {
                    // Clearing TextGenReceived means a later EnableFeatures, as on view
                    // recreation, starts with the button hidden.
                    ViewModel.MonitorStatus.TextGenReceived = false;
                    UpdateTextGenButton(false);
                }, null);
            }
        }

        private void EnableFeatures(View view)
        {
            // Row order is the fill order used by UpdateRowAndCol.
            _rows = new LinearLayout[]
            {
                view.FindViewById<LinearLayout>(Resource.Id.buttonRow1),
                view.FindViewById<LinearLayout>(Resource.Id.buttonRow2),
                view.FindViewById<LinearLayout>(Resource.Id.buttonRow3),
                view.FindViewById<LinearLayout>(Resource.Id.buttonRow4)
            };

            // Reset so each view creation fills the grid from the first cell.
            _currentRow = 0;
            _currentCol = 0;

            Button btn;

            // The order of these calls is the order the buttons take in the grid. Each active
            // button takes the next cell, and inactive ones are hidden and skipped, so later
            // buttons move up to close gaps. With every conditional feature on, ten buttons fill
            // rows 1 to 3 and the first cell of row 4.
            btn = view.FindViewById<Button>(Resource.Id.row1_btn_abs);
            UpdateRowAndCol(true, btn, _rows, ref _currentRow, ref _currentCol);

            btn = view.FindViewById<Button>(Resource.Id.row1_btn_avc);
            UpdateRowAndCol(ViewModel.CurrentModel.AvcActive, btn, _rows, ref _currentRow, ref _currentCol);

            btn = view.FindViewById<Button>(Resource.Id.row1_btn_tc);
            UpdateRowAndCol(true, btn, _rows, ref _currentRow, ref _currentCol);

            btn = view.FindViewById<Button>(Resource.Id.row1_btn_twc);
            UpdateRowAndCol(true, btn, _rows, ref _currentRow, ref _currentCol);

            btn = view.FindViewById<Button>(Resource.Id.row2_btn_esp);
            UpdateRowAndCol(false, btn, _rows, ref _currentRow, ref _currentCol);

            btn = view.FindViewById<Button>(Resource.Id.row2_btn_spin);
            UpdateRowAndCol(true, btn, _rows, ref _currentRow, ref _currentCol);

            btn = view.FindViewById<Button>(Resource.Id.row2_btn_stb);
            UpdateRowAndCol(true, btn, _rows, ref _currentRow, ref _currentCol);

            btn = view.FindViewById<Button>(Resource.Id.row2_btn_coast);
            UpdateRowAndCol(false, btn, _rows, ref _currentRow, ref _currentCol);

            btn = view.FindViewById<Button>(Resource.Id.row3_btn_ross);
            UpdateRowAndCol(ViewModel.CurrentModel.RossActive, btn, _rows, ref _currentRow, ref _currentCol);

            btn = view.FindViewById<Button>(Resource.Id.row3_btn_telem);
            UpdateRowAndCol(ViewModel.CurrentModel.SupportsTelemetry, btn, _rows, ref _currentRow, ref _currentCol);

            btn = view.FindViewById<Button>(Resource.Id.row3_btn_hws);
            UpdateRowAndCol(true, btn, _rows, ref _currentRow, ref _currentCol);

            btn = view.FindViewById<Button>(Resource.Id.row3_btn_ems);
            UpdateRowAndCol(false, btn, _rows, ref _currentRow, ref _currentCol);

            if (ViewModel.CurrentModel.SupportsTelemetry)
            {
                // The text button joins the grid only for telemetry models; otherwise _textButton
                // stays null, which UpdateTextGenButton checks.
                _textButton = view.FindViewById<Button>(Resource.Id.row3_textbtn);
                UpdateRowAndCol(true, _textButton, _rows, ref _currentRow, ref _currentCol);
                // Starting visibility follows whether text-gen data had already been received.
                UpdateTextGenButton(ViewModel.MonitorStatus.TextGenReceived);
            }
        }

        /// <summary>
        /// Copies the first text-gen line onto the button when it differs, then shows or collapses
        /// the button. The flag is set even when there is no button, so the timer follows the
        /// requested state.
        /// </summary>
        private void UpdateTextGenButton(bool makeVisible)
        {
            if (_textButton != null)
            {
                var currentBtnText = _textButton.Text;
                var newBtnText = ViewModel.MonitorStatus.TextGenData.Line(0);

                if (!currentBtnText.Equals(newBtnText))
                {
                    _textButton.Text = newBtnText;
                }

                _textButton.Visibility = makeVisible ? ViewStates.Visible : ViewStates.Gone;
            }
            _textButtonVisible = makeVisible;
        }

        /// <summary>
        /// Puts btn in the next free cell and moves the ref cursor on; a row holds three columns, 0
        /// to 2. rows must hold one row for every three active buttons, or the AddView index runs
        /// past the array.
        /// </summary>
        private void UpdateRowAndCol(bool active, Button btn, LinearLayout[] rows, ref int currentRow, ref int currentCol)
        {
            btn.Visibility = active ? ViewStates.Visible : ViewStates.Gone;

            if (!active)
            {
                return;
            }

            // A view can have only one parent, so the button is detached from its layout position
            // before it is added to a row.
            if (btn.Parent is ViewGroup parent)
            {
                parent.RemoveView(btn);
            }

            // The middle cell, column 1, gets 20-pixel left and right margins to space it from its
            // neighbours; new params are built from the old ones rather than editing them.
            if (currentCol == 1 &&
                btn.LayoutParameters != null)
            {
                var layoutParams = new LinearLayout.LayoutParams(btn.LayoutParameters);
                layoutParams.SetMargins(20, 0, 20, 0);
                btn.LayoutParameters = layoutParams;
            }

            rows[currentRow].AddView(btn);

            // After a button is placed in column 2 the count reaches 3, so the cursor moves to
            // column 0 of the next row.
            if (++currentCol == 3)
            {
                currentRow++;
                currentCol = 0;
            }
        }

        private void SetupRFActivityButton(View view)
        {
            // Remove-then-add keeps one handler when the view is created again.
            ViewModel.RFActivityButtonClicked -= HandleRFActivityButtonClicked;
            ViewModel.RFActivityButtonClicked += HandleRFActivityButtonClicked;
        }

        private void HandleRFActivityButtonClicked(object sender, EventArgs e)
        {
            var dialogFragment = new DialogRFActivityFragment();
            // Only an Ok result applies the three settings chosen in the dialog; any other result
            // leaves them as they are.
            dialogFragment.Dismissed += args =>
            {
                switch (args.Result)
                {
                    case DialogResult.Ok:
                        Utils.SetRFEnable(args.RfEnabled);
                        Utils.SetWiFiEnable(args.WifiEnabled);
                        Utils.SetBluetoothEnable(args.BluetoothEnabled);
                        break;
                }
            };
            dialogFragment.Show(FragmentManager, "RFActivityDialog");
        }

        /// <summary>
        /// Aux button n is shown with channel n's name only when at least n channels exist; with
        /// two channels, buttons 1 and 2 show and buttons 3 and 4 are gone.
        /// </summary>
        private void SetupAuxButtons(View view)
        {
            var auxButton = view.FindViewById<Button>(Resource.Id.aux1btn);
            if (ViewModel.AuxChannels.Count < 1)
            {
                auxButton.Visibility = ViewStates.Gone;
            }
            else
            {
                auxButton.Visibility = ViewStates.Visible;
                auxButton.Text = ViewModel.AuxChannels[0].Name;
            }

            auxButton = view.FindViewById<Button>(Resource.Id.aux2btn);
            if (ViewModel.AuxChannels.Count < 2)
            {
                auxButton.Visibility = ViewStates.Gone;
            }
            else
            {
                auxButton.Visibility = ViewStates.Visible;
                auxButton.Text = ViewModel.AuxChannels[1].Name;
            }

            auxButton = view.FindViewById<Button>(Resource.Id.aux3btn);
            if (ViewModel.AuxChannels.Count < 3)
            {
                auxButton.Visibility = ViewStates.Gone;
            }
            else
            {
                auxButton.Visibility = ViewStates.Visible;
                auxButton.Text = ViewModel.AuxChannels[2].Name;
            }

            auxButton = view.FindViewById<Button>(Resource.Id.aux4btn);
            if (ViewModel.AuxChannels.Count < 4)
            {
                auxButton.Visibility = ViewStates.Gone;
            }
            else
            {
                auxButton.Visibility = ViewStates.Visible;
                auxButton.Text = ViewModel.AuxChannels[3].Name;
            }

            // The whole aux layout hides below two channels, so a lone channel's button stays out
            // of sight even though it was set visible above.
            var layout = view.FindViewById(Resource.Id.auxLayout);
            if (ViewModel.AuxChannels.Count < 2)
            {
                layout.Visibility = ViewStates.Gone;
            }
            else
            {
                layout.Visibility = ViewStates.Visible;
            }
        }
    }
}
