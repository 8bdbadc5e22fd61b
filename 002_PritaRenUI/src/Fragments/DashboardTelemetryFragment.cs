/*
 * Drives a dashboard screen that shows live speed or RPM, temperature, voltage and motor-current
 * gauges, plus an overview of up to two smart batteries with their details and cell voltages.
 * OnCreateView inflates the layout and looks up views, then starts a background loop that reads
 * the monitor status every 50 ms, converts speed and writes the display values back on the UI
 * thread. Battery property-change events are subscribed in OnResume and removed in OnPause, and
 * each one is passed to three handlers that post UI work. The overview handler assigns each
 * battery a display slot, and the detail and cell handlers then write into that slot. Per-slot
 * timers mark a battery inhibited when no update arrives for five seconds. State built in the
 * constructor, such as the slot mapping and timers, outlives views, while view fields are refilled
 * on each OnCreateView.
 */
using Android.OS;
using Android.Views;
using System;
using System.ComponentModel;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Widget;
using MvvmCross.Droid.FullFragging.Fragments;
using PritaRen.Core.ViewModels;
using Color = Android.Graphics.Color;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platform;
using static MvvmCross.Binding.Droid.BindingContext.MvxBindingContextOwnerExtensions;
using PritaRen.Core.Services;
using PritaRen.Core.Models.Smart;
using PritaRen.UI.Views;
using PritaRen.UI.Common;
using PritaRen.Core.Models;
using System.Threading.Tasks;
using System.Timers;
using System.Collections.Generic;
using Math = PritaRen.Core.Services.MathOperations;
using Timer = System.Timers.Timer;

namespace PritaRen.UI.Fragments
{
    /// <summary>
    /// Fixes the Java-side class name Android uses for this fragment, so the type can be found by
    /// that name whatever the managed namespace.
    /// </summary>
    [Android.Runtime.Register("pritaren.ui.fragments.DashboardTelemetryFragment")]
    public class DashboardTelemetryFragment : PritaRenFragmentBase<DashboardTelemetryViewModel>
    {
        #region Battery
        /// <summary>
        /// Per-slot detail labels: index 0 is the first display slot and index 1 the second. They
        /// are indexed by the slot from _battIndexToIndicator, not by the battery's own index.
        /// </summary>
        private TextView[] _voltLabel;
        private TextView[] _tempLabel;
        private TextView[] _capUsedLabel;
        private TextView[] _currentLabel;
        private TextView[] _imbalanceLabel;
        private TextView[] _cyclesLabel;

        /// <summary>
        /// Placeholder and unit suffixes set in InitializeMessages; each label is built as value
        /// plus suffix, e.g. "12.34" + " V" gives "12.34 V".
        /// </summary>
        private string _invalid;
        private string _unitVolt;
        private string _unitTemp;
        private string _unitCapacity;
        private string _unitCurrent;

        private void InitBattery()
        {

        }

        /// <summary>
        /// Must run after the layout is inflated, since it looks up the detail labels that
        /// OnRefreshBattery and OnBatteryUpdateBattery index into.
        /// </summary>
        private void OnCreateBattery(View view)
        {
            InitializeViews(view);
            InitializeMessages();
        }

        /// <summary>
        /// OnCreateSmartOverview looks up the same twelve resource ids again into _batteryDetails_1
        /// and _batteryDetails_2, so each TextView is held twice: here for its text, there for its
        /// visibility.
        /// </summary>
        private void InitializeViews(View view)
        {
            _voltLabel = new TextView[2];
            _tempLabel = new TextView[2];
            _capUsedLabel = new TextView[2];
            _currentLabel = new TextView[2];
            _imbalanceLabel = new TextView[2];
            _cyclesLabel = new TextView[2];

            _voltLabel[0] = view.FindViewById<TextView>(Resource.Id.battery_1_volt_val);
            _tempLabel[0] = view.FindViewById<TextView>(Resource.Id.battery_1_temp_val);
            _capUsedLabel[0] = view.FindViewById<TextView>(Resource.Id.battery_1_capacity_val);
            _currentLabel[0] = view.FindViewById<TextView>(Resource.Id.battery_1_current_val);
            _imbalanceLabel[0] = view.FindViewById<TextView>(Resource.Id.battery_1_imbalance_val);
            _cyclesLabel[0] = view.FindViewById<TextView>(Resource.Id.battery_1_cycles_val);

            _voltLabel[1] = view.FindViewById<TextView>(Resource.Id.battery_2_volt_val);
            _tempLabel[1] = view.FindViewById<TextView>(Resource.Id.battery_2_temp_val);
            _capUsedLabel[1] = view.FindViewById<TextView>(Resource.Id.battery_2_capacity_val);
            _currentLabel[1] = view.FindViewById<TextView>(Resource.Id.battery_2_current_val);
            _imbalanceLabel[1] = view.FindViewById<TextView>(Resource.Id.battery_2_imbalance_val);
            _cyclesLabel[1] = view.FindViewById<TextView>(Resource.Id.battery_2_cycles_val);
        }

        private void InitializeMessages()
        {
            _invalid = "---";
            _unitVolt = " V";
            _unitTemp = " °";
            _unitCapacity = " mAh";
            _unitCurrent = " A";
        }

        /// <summary>
        /// Resets every detail label to its placeholder on the UI thread, e.g. "--- V" or "---
        /// mAh". It is called through OnRefresh for each new view. Cycles has no unit, so that
        /// label shows a bare "---", and imbalance reuses the volt suffix.
        /// </summary>
        private void OnRefreshBattery()
        {
            Application.SynchronizationContext.Post((_) =>
            {
                _voltLabel[0].Text = _invalid + _unitVolt;
                _tempLabel[0].Text = _invalid + _unitTemp;
                _capUsedLabel[0].Text = _invalid + _unitCapacity;
                _currentLabel[0].Text = _invalid + _unitCurrent;
                _imbalanceLabel[0].Text = _invalid + _unitVolt;
                _cyclesLabel[0].Text = _invalid;

                _voltLabel[1].Text = _invalid + _unitVolt;
                _tempLabel[1].Text = _invalid + _unitTemp;
                _capUsedLabel[1].Text = _invalid + _unitCapacity;
                _currentLabel[1].Text = _invalid + _unitCurrent;
                _imbalanceLabel[1].Text = _invalid + _unitVolt;
                _cyclesLabel[1].Text = _invalid;
            }, null);
        }

        private void OnBatteryUpdateBattery(object sender, PropertyChangedEventArgs args)
        {
            // Property-change events can arrive on any thread, so all view writes are posted to
            // the application's UI context.
            Application.SynchronizationContext.Post((_) =>
            {
                // sender must be a SmartBattery with Index 0 or 1, or the indexing throws. Each
                // sensor type updates only its own fields, so fields from other frame types keep
                // their last value. The fields are those of the slot the overview gave the battery.
                SmartBattery bat = sender as SmartBattery;
                int idx = _battIndexToIndicator[bat.Index];
                // Sensor 13 frames carry voltage and temperature, 16 frames carry imbalance,
                // temperature, capacity and current, and 14 frames carry cycles. Any other frame
                // type changes nothing here.
                if (bat.LatestType == SmartBatterySensorType.BatterySensor13)
                {
                    // Voltage is shown with two decimals, e.g. 12.345 becomes "12.35 V";
                    // temperature uses default number formatting.
                    string v = bat.Voltage.IsValid ? bat.Voltage.Value.ToString("0.00") : _invalid;
                    string t = bat.Temperature.IsValid ? bat.Temperature.Value.ToString() : _invalid;

                    _voltLabel[idx].Text = v + _unitVolt;
                    _tempLabel[idx].Text = t + _unitTemp;
                }
                else if (bat.LatestType == SmartBatterySensorType.BatterySensor16)
                {
                    // Imbalance is formatted without a validity check, so this label always shows
                    // a number, followed by the volt suffix.
                    string im = bat.Imbalance.ToString("0.00");
                    string t = bat.Temperature.IsValid ? bat.Temperature.Value.ToString() : _invalid;
                    string c = bat.CapacityUsage.IsValid ? bat.CapacityUsage.Value.ToString() : _invalid;
                    string cur = bat.DischargeCurrent.IsValid ? bat.DischargeCurrent.Value.ToString("0.00") : _invalid;

                    _imbalanceLabel[idx].Text = im + _unitVolt;

                    _tempLabel[idx].Text = t + _unitTemp;
                    _capUsedLabel[idx].Text = c + _unitCapacity;
                    _currentLabel[idx].Text = cur + _unitCurrent;
                }
                else if (bat.LatestType == SmartBatterySensorType.BatterySensor14)
                {
                    _cyclesLabel[idx].Text = bat.Cycles.IsValid ? bat.Cycles.Value.ToString() : _invalid;
                }
            }, null);
        }

        #endregion Battery

        /// <summary>
        /// Pairs one cell's title and value TextViews. Both start in the inactive color. MakeActive
        /// switches them to the active color once, and the _updated latch keeps them there for the
        /// life of the object, so a cell never goes back to inactive on a later update.
        /// </summary>
        private class CellViewCollection
        {
            private readonly Color _activeColor;
            private readonly Color _inactiveColor;
            private readonly string _unitlLabel;

            private readonly TextView _title;
            private readonly TextView _value;
            private bool _updated;

            public CellViewCollection(TextView title, TextView value, Color active, Color inactive)
            {
                _unitlLabel = " V";
                _updated = false;
                _title = title;
                _value = value;
                _activeColor = active;
                _inactiveColor = inactive;

                _title.SetTextColor( _inactiveColor);
                _value.SetTextColor(_inactiveColor);
            }

            /// <summary>
            /// An invalid reading shows "--- V"; a valid one gets two decimals, e.g. 3.7 becomes
            /// "3.70 V".
            /// </summary>
            public void SetValue(VerifiableField<double> cell)
            {
                _value.Text = (cell.IsValid ? cell.Value.ToString("0.00") : "---") + _unitlLabel;
            }

            /// <summary>
            /// Placeholder only: the text changes but the color does not, so an active cell keeps
            /// its active color.
            /// </summary>
            public void SetValue()
            {
                _value.Text = "---" + _unitlLabel;
            }

            public void MakeActive()
            {
                if (!_updated)
                {
                    _updated = true;
                    _title.SetTextColor(_activeColor);
                    _value.SetTextColor(_activeColor);
                }
            }
        }

        #region CellVolts

        /// <summary>
        /// Number of cell columns per battery; OnBatteryUpdateCellVolts drops any reported voltage
        /// at or beyond this position.
        /// </summary>
        private const int _maxCellCount = 8;
        /// <summary>
        /// Held so MakeCell and the color lookup can reach the inflated layout; it is replaced on
        /// each OnCreateCellVolts.
        /// </summary>
        private View _view;
        private CellViewCollection[,] _cellVolts;
        private Color _activeColor;
        private Color _inactiveColor;


        private void InitCellVolts()
        {

        }

        /// <summary>
        /// Colors are read before the cells are built because MakeCell passes _activeColor and
        /// _inactiveColor into each new CellViewCollection.
        /// </summary>
        private void OnCreateCellVolts(View view)
        {
            _view = view;
            InitializeCellVoltsColors();
            InitializeCellVoltsViews();
        }

        private void InitializeCellVoltsColors()
        {
            _activeColor = GetColor(_view.Context, Resource.Color.atom_speeder750);
            _inactiveColor = GetColor(_view.Context, Resource.Color.atom_header1);
        }

        private void InitializeCellVoltsViews()
        {
            // 2 x 8
            _cellVolts = new CellViewCollection[2, _maxCellCount];

            _cellVolts[0,0] = MakeCell(Resource.Id.battery_1_1_text, Resource.Id.battery_1_1_val);
            _cellVolts[0,1] = MakeCell(Resource.Id.battery_1_2_text, Resource.Id.battery_1_2_val);
            _cellVolts[0,2] = MakeCell(Resource.Id.battery_1_3_text, Resource.Id.battery_1_3_val);
            _cellVolts[0,3] = MakeCell(Resource.Id.battery_1_4_text, Resource.Id.battery_1_4_val);
            _cellVolts[0,4] = MakeCell(Resource.Id.battery_1_5_text, Resource.Id.battery_1_5_val);
            _cellVolts[0,5] = MakeCell(Resource.Id.battery_1_6_text, Resource.Id.battery_1_6_val);
            _cellVolts[0,6] = MakeCell(Resource.Id.battery_1_7_text, Resource.Id.battery_1_7_val);
            _cellVolts[0,7] = MakeCell(Resource.Id.battery_1_8_text, Resource.Id.battery_1_8_val);

            _cellVolts[1,0] = MakeCell(Resource.Id.battery_2_1_text, Resource.Id.battery_2_1_val);
            _cellVolts[1,1] = MakeCell(Resource.Id.battery_2_2_text, Resource.Id.battery_2_2_val);
            _cellVolts[1,2] = MakeCell(Resource.Id.battery_2_3_text, Resource.Id.battery_2_3_val);
            _cellVolts[1,3] = MakeCell(Resource.Id.battery_2_4_text, Resource.Id.battery_2_4_val);
            _cellVolts[1,4] = MakeCell(Resource.Id.battery_2_5_text, Resource.Id.battery_2_5_val);
            _cellVolts[1,5] = MakeCell(Resource.Id.battery_2_6_text, Resource.Id.battery_2_6_val);
            _cellVolts[1,6] = MakeCell(Resource.Id.battery_2_7_text, Resource.Id.battery_2_7_val);
            _cellVolts[1,7] = MakeCell(Resource.Id.battery_2_8_text, Resource.Id.battery_2_8_val);
        }

        private CellViewCollection MakeCell(int titleId, int valueId)
        {
            return new CellViewCollection( _view.FindViewById<TextView>(titleId), _view.FindViewById<TextView>(valueId), _activeColor, _inactiveColor);
        }

        /// <summary>
        /// Shows the placeholder in all 16 cells without touching their colors.
        /// </summary>
        private void OnRefreshCellVolts()
        {
            Application.SynchronizationContext.Post((_) =>
            {
                for (int v = 0; v < _cellVolts.GetLength(0); ++v)
                {
                    for (int c = 0; c < _cellVolts.GetLength(1); ++c)
                    {
                        _cellVolts[v, c].SetValue();
                    }
                }
            }, null);
        }

        private void OnBatteryUpdateCellVolts(object sender, PropertyChangedEventArgs args)
        {
            Application.SynchronizationContext.Post((_) =>
            {
                SmartBattery bat = sender as SmartBattery;
                int idx = _battIndexToIndicator[bat.Index];
                if (bat.LatestType == SmartBatterySensorType.BatterySensor13)
                {
                    // For sensor 13 frames, each reported voltage up to the eighth is written,
                    // valid or not, and only the first CellCount cells become active. E.g. 8
                    // voltages with CellCount 6: eight values are set, cells 0 to 5 turn active,
                    // and 6 and 7 keep the inactive color.
                    for (int i = 0; i < bat.CellVoltages.Length; ++i)
                    {
                        if (i < _cellVolts.GetLength(1))
                        {
                            _cellVolts[idx,i].SetValue(bat.CellVoltages[i]);
                            if (i < bat.CellCount)
                            {
                                _cellVolts[idx, i].MakeActive();
                            }
                        }
                    }
                }
            }, null);
        }
        #endregion CellVolts

        private Button _voltToggle;
        private Button _speedToggle;
        private ImageView _sigStrengthImage;
        /// <summary>
        /// Stops the monitor loop. StartMonitorTask makes a new source each time, and OnDestroyView
        /// cancels it.
        /// </summary>
        private CancellationTokenSource _cts;
        private Task _monitorTask;
        private VoltageGroup _voltGroup;
        private RpmGroup _rpmGroup;
        private TemperatureGroup _tempGroup;
        /// <summary>
        /// Reentry flag read and set by OnBatteryUpdate.
        /// </summary>
        private bool _isInEvent;

        /// <summary>
        /// Builds state needed before OnCreateView: the gauge groups, whose FindViews is called
        /// from there, the signal-bar icon map for counts 1 to 7, and the battery timers and slot
        /// mapping. This state lives as long as the fragment, so it is kept when the view is
        /// recreated.
        /// </summary>
        public DashboardTelemetryFragment()
        {
            _voltGroup = new VoltageGroup();
            _rpmGroup = new RpmGroup();
            _tempGroup = new TemperatureGroup();
            _curSignalBars = 1;
            _sigStrengthMap = new Dictionary<int, int>()
            {
                { 1, Resource.Drawable.atom_signalbars1 },
                { 2, Resource.Drawable.atom_signalbars2 },
                { 3, Resource.Drawable.atom_signalbars3 },
                { 4, Resource.Drawable.atom_signalbars4 },
                { 5, Resource.Drawable.atom_signalbars5 },
                { 6, Resource.Drawable.atom_signalbars6 },
                { 7, Resource.Drawable.atom_signalbars7 }
            };

            InitSmartOverview();
            InitBattery();
            InitCellVolts();
        }

        /// <summary>
        /// Order matters here. Views are looked up before the section setup and the monitor loop
        /// use them, and UpdateVisibility runs after FindViews because it works on the groups'
        /// views. OnRefresh runs last and posts placeholders and inhibits both slots, so the screen
        /// starts empty until data arrives.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            this.MainView = this.BindingInflate(Resource.Layout.fragment_dashboard_telemetry, null);
            // Sets a flag on the monitor while this view exists; OnDestroyView clears it again.
            this.ViewModel.MonitorStatus.InputValuesNeeded = true;

            FindViews(MainView);

            OnCreateSmartOverview(MainView);
            OnCreateBattery(MainView);
            OnCreateCellVolts(MainView);

            StartMonitorTask();
            WireToggles();
            UpdateVisibility(MainView);

            OnRefresh();

            return this.MainView;
        }
        
        public override void OnResume()
        {
            base.OnResume();

            // Removing the handler before adding it keeps a single subscription even if OnResume
            // runs twice without an OnPause between. Removing a handler that is not attached does
            // nothing.
            ViewModel.MonitorStatus.BatteryPropertyChanged -= OnBatteryUpdate;
            ViewModel.MonitorStatus.BatteryPropertyChanged += OnBatteryUpdate;

            //update the speed/rpm option once it is known
            string label = ViewModel.CurrentModel.ReverseCapable ? Resources.GetString(Resource.String.dash_reverse) : Resources.GetString(Resource.String.dash_brake);
            _rpmGroup.SetBrakeLabel(label);
        }

        public override void OnPause()
        {
            base.OnPause();

            // Battery events stop while paused, but the timers keep running, so slots can still
            // turn inhibited.
            ViewModel.MonitorStatus.BatteryPropertyChanged -= OnBatteryUpdate;
        }

        /// <summary>
        /// Applies the dashboard settings in the order RPM, temperature, voltage, then recenters
        /// the gauges. startMargin grows by dy for each shown RPM or temperature group, e.g. both
        /// shown gives 102; the voltage step does not read it.
        /// </summary>
        private void UpdateVisibility(View view)
        {
            //get starting MARGIN for stats and gauge.. at 0 dp
            int startMargin = 0;
            //get the amount to move each group down (after moving it to the top in XML layout)
            //51dp is 40sp make sure this matches the textSize sp value in gauge_all_stats.xml
            int dy = 51;

            SetRpmVisibilityAndMargin(ref startMargin, dy);
            SetTemperatureVisibilityAndMargin(ref startMargin, dy);
            SetVoltageVisibilityAndMargin(ref startMargin, dy);

            AdjustGaugePositions();
        }

        /// <summary>
        /// If only RPM is shown, the RPM group is centered horizontally. If RPM is hidden, each
        /// shown voltage or temperature group is centered horizontally, and it is also centered
        /// vertically when the other one is hidden. With RPM and any other gauge shown, nothing
        /// moves. Horizontal centering runs first because it replaces the gravity, while vertical
        /// centering adds to it.
        /// </summary>
        private void AdjustGaugePositions()
        {
            if( !ViewModel.FlightPackVoltageSettings.ShowOnDashboard &&
                !ViewModel.RxVoltageSettings.ShowOnDashboard &&
                !ViewModel.TemperatureSettings.ShowOnDashboard && ViewModel.RpmSettings.ShowOnDashboard)
            {
                //without volt and temp gauges..put in center
                _rpmGroup.CenterHorizontal();
            }
            else if (!ViewModel.RpmSettings.ShowOnDashboard)
            {
                //without speed gauge..some gauges still show.. put them in center
                if( ViewModel.FlightPackVoltageSettings.ShowOnDashboard || ViewModel.RxVoltageSettings.ShowOnDashboard)
                {
                    _voltGroup.CenterHorizontal();
                    if (!ViewModel.TemperatureSettings.ShowOnDashboard)
                    {
                        _voltGroup.CenterVertical();
                    }
                }

                if(ViewModel.TemperatureSettings.ShowOnDashboard)
                {
                    _tempGroup.CenterHorizontal();
                    if (!ViewModel.FlightPackVoltageSettings.ShowOnDashboard && !ViewModel.RxVoltageSettings.ShowOnDashboard)
                    {
                        _tempGroup.CenterVertical();
                    }
                }
            }
        }

        private void SetVoltageVisibilityAndMargin(ref int startMargin, int dy)
        {
            // Picks which of the RX and flight-pack gauges is visible; see
            // VoltageGroup.ToggleVisibility. It is called once here and again on each toggle
            // click.
            _voltGroup.ToggleVisibility(ViewModel);

            // The divider is hidden only when neither RPM nor temperature is shown beside the
            // voltage group.
            if ((!ViewModel.RpmSettings.ShowOnDashboard)
                && (!ViewModel.TemperatureSettings.ShowOnDashboard)
                )
            {
                _voltGroup.HideRuler();
            }
        }

        private void SetTemperatureVisibilityAndMargin(ref int startMargin, int dy)
        {
            _tempGroup.SetVisibility(ViewModel.TemperatureSettings.ShowOnDashboard);

            if (ViewModel.TemperatureSettings.ShowOnDashboard)
            {
                startMargin += dy;
                // Without the RPM gauge the temperature divider has nothing to separate, so it is
                // hidden.
                if (!ViewModel.RpmSettings.ShowOnDashboard)
                {
                    _tempGroup.HideRuler();
                }
            }
        }

        private void SetRpmVisibilityAndMargin(ref int startMargin, int dy)
        {
            _rpmGroup.SetVisibility(ViewModel.RpmSettings.ShowOnDashboard);
            if(ViewModel.RpmSettings.ShowOnDashboard)
            {
                startMargin += dy;
            }
        }

        /// <summary>
        /// The voltage toggle switches between the RX and flight-pack gauges when both are enabled.
        /// The speed toggle flips the model flag and the gauge mode together, keeping them in step
        /// as FindViews first aligned them. Handlers are attached to the buttons of each new view.
        /// </summary>
        private void WireToggles()
        {
            //wire up the toggle buttons..speed all visible or battery all visible
            _voltToggle.Click     += (s, e) => { _voltGroup.ToggleVisibility(ViewModel); };
            _speedToggle.Click    += (s, e) => { ViewModel.CurrentModel.ShowRpmAsSpeed = !ViewModel.CurrentModel.ShowRpmAsSpeed; _rpmGroup.ToggleSpeedVisibility(); };
        }

        public override void OnDestroyView()
        {
            // The loop ends at its next cancellation check, after its current tick. The UI
            // callback checks the token again before it touches the throttle icons.
            _cts.Cancel();
            // The battery timers start again with the next battery update to a new view.
            _batteryTimers[0].Stop();
            _batteryTimers[1].Stop();

            base.OnDestroyView();

            // Clears the flag set in OnCreateView.
            this.ViewModel.MonitorStatus.InputValuesNeeded = false;
        }

        /// <summary>
        /// Counts without a drawable, e.g. 0 or 8, fall back to the one-bar icon. _curSignalBars
        /// still stores the requested count, so the monitor loop does not call this again until the
        /// count changes.
        /// </summary>
        private void UpdateSigStrengthIcon(int numBars)
        {
            _curSignalBars = numBars;
            int imageID = Resource.Drawable.atom_signalbars1;
            if (_sigStrengthMap.ContainsKey(_curSignalBars))
            {
                imageID = _sigStrengthMap[_curSignalBars];
            }
            _sigStrengthImage.SetImageResource(imageID);
        }

        /// <summary>
        /// Multiplies the raw value by 10 and divides by half the pole count, then rounds to a
        /// whole number. E.g. 1200 with 14 poles gives 12000 / 7 = 1714.29, returned as 1714. A
        /// zero pole count, tested through DoubleIsZero, skips the division and gives 12000.
        /// </summary>
        public double CalcEscMecanicalRpm(double telemValue, double Motor_Poles)
        {
            double mechRpm = 0;
            if (Math.DoubleIsZero(Motor_Poles))
            {
                mechRpm = telemValue * 10;  // x10 for RPM
            }
            else
            {
                mechRpm = (telemValue * 10) / (Motor_Poles / 2); // x10 for RPM
            }
            mechRpm = System.Math.Round(mechRpm, 0);

            return mechRpm;
        }

        /// <summary>
        /// Revolutions per minute times 60 gives revolutions per hour, times millimetres per
        /// rotation gives millimetres per hour, and dividing by 1,000,000 gives km/h. E.g. 10000
        /// rpm with 100 mm: 10000 * 60 * 100 / 1000000 = 60 km/h.
        /// </summary>
        private float RpmToKph(float rawRPM, float mmPerRotation)
        {
            return rawRPM * 60 * mmPerRotation / (1000 * 1000);
        }

        /// <summary>
        /// E.g. 60 km/h * 0.6213712 = 37.28 mph.
        /// </summary>
        private float KphToMph(float kmh)
        {
            return kmh * 0.6213712f;
        }

        /// <summary>
        /// Runs a polling loop on a pool thread. Each tick reads the monitor status, derives
        /// display speed, temperature, voltage and current, posts them to the UI thread and waits
        /// 50 ms. Because the lambda is async, StartNew finishes at the loop's first await, so
        /// _monitorTask holds the outer task. The loop itself ends only through the _cts check at
        /// the top of each tick.
        /// </summary>
        private void StartMonitorTask()
        {
            _curSignalBars = 1;
            _cts = new CancellationTokenSource();
            _monitorTask = Task.Factory.StartNew(async () =>
            {
                while (!_cts.IsCancellationRequested)
                {
                    //convert throttle value to gauge
                    short throttleVal = ViewModel.MonitorStatus.ThrottleInputPercent;
                    // Values from -1 to 1 count as neither, e.g. -2 is braking and 2 is
                    // accelerating.
                    bool isBraking = throttleVal < (-1);
                    bool isAccel = throttleVal > (1);

                    #region Speed Values
                    
                    // Once the QoS end time has passed, the signal shows one bar instead of the
                    // last reported strength.
                    int newSignalBars = 1;
                    if (ViewModel.MonitorStatus.QosEndOfLife > System.DateTime.Now )
                    {
                        newSignalBars = ViewModel.MonitorStatus.SignalStrengthBars;
                    }

                    float dispSpeed = 0;
                    float dispSpeedMin = 0;
                    float dispSpeedMax = 0;
                    bool dispSpeedValid = false;
                    if (ViewModel.MonitorStatus.EscRPM.IsValid)
                    {
                        Model model = ViewModel.CurrentModel;
                        // The model's PoleCount is doubled here and halved again inside
                        // CalcEscMecanicalRpm, e.g. PoleCount 7 gives 14, and the division uses 7.
                        double poleCount = ((int)model.PoleCount * 2);

                        dispSpeed        = (float)CalcEscMecanicalRpm(ViewModel.MonitorStatus.Speed, poleCount);
                        dispSpeedMin     = (float)CalcEscMecanicalRpm(ViewModel.MonitorStatus.MinSpeed, poleCount);
                        dispSpeedMax     = (float)CalcEscMecanicalRpm(ViewModel.MonitorStatus.MaxSpeed, poleCount);

                        // Validity comes from SpeedIsValid, not from EscRPM, which only chose this
                        // branch.
                        dispSpeedValid   = ViewModel.MonitorStatus.SpeedIsValid;

                        // Turns mechanical RPM into road speed with RollOut as millimetres per
                        // rotation, then keeps km/h for Metric and converts to mph for any other
                        // units mode.
                        if (ViewModel.ShowRpmAsSpeed)
                        {
                            //convert to speed
                            float displayRawKph    = RpmToKph(dispSpeed, model.RollOut);
                            float displayRawKphMin = RpmToKph(dispSpeedMin, model.RollOut);
                            float displayRawKphMax = RpmToKph(dispSpeedMax, model.RollOut);

                            if (ViewModel.UnitsMode == Units.Metric)
                            {
                                dispSpeed    = displayRawKph;
                                dispSpeedMin = displayRawKphMin;
                                dispSpeedMax = displayRawKphMax;
                            }
                            else
                            {
                                //fix it for miles
                                dispSpeed    = KphToMph(displayRawKph);
                                dispSpeedMin = KphToMph(displayRawKphMin);
                                dispSpeedMax = KphToMph(displayRawKphMax);
                            }
                            
                        }
                    }
                    else
                    {
                        // Without ESC RPM, the raw speed values are used as they are.
                        dispSpeed    = ViewModel.MonitorStatus.Speed;
                        dispSpeedMin = ViewModel.MonitorStatus.MinSpeed;
                        dispSpeedMax = ViewModel.MonitorStatus.MaxSpeed;
                        dispSpeedValid = ViewModel.MonitorStatus.SpeedIsValid;

                        if (ViewModel.ShowRpmAsSpeed)
                        {
                            Model model = ViewModel.CurrentModel;
                            //we store RollOut in hundreds to avoid float in databse - convert here to get actual number
                            float scalar = ViewModel.UnitsMode == Units.ImperialUS ? 0.0000372822719f : 0.000060f;
                            dispSpeed    = dispSpeed    * model.RollOut * scalar;
                            dispSpeedMin = dispSpeedMin * model.RollOut * scalar;
                            dispSpeedMax = dispSpeedMax * model.RollOut * scalar;
                        }
                    }
                    // This value is written from the pool thread, unlike the Displayed* values,
                    // which are written inside the UI callback below.
                    ViewModel.MonitorStatus.DisplaySpeed = dispSpeed;

                    #endregion Speed Values

                    float dispTemp = 0;
                    float dispTempMin = 0;
                    float dispTempMax = 0;
                    bool dispTempValid = false;


                    // Temperature, voltages and current are copied unchanged, overwriting the
                    // defaults above on every tick.
                    dispTemp      = ViewModel.MonitorStatus.Temperature;
                    dispTempMin   = ViewModel.MonitorStatus.MinTemperature;
                    dispTempMax   = ViewModel.MonitorStatus.MaxTemperature;
                    dispTempValid = ViewModel.MonitorStatus.TemperatureIsValid;
                    
                    float dispFlightPackVoltage    = 0;
                    float dispFlightPackVoltageMin = 0;
                    float dispFlightPackVoltageMax = 0;
                    bool dispFlightPackVoltageValid = false;

                        dispFlightPackVoltage    = ViewModel.MonitorStatus.FlightPackVoltage;
                        dispFlightPackVoltageMin = ViewModel.MonitorStatus.MinFlightPackVoltage;
                        dispFlightPackVoltageMax = ViewModel.MonitorStatus.MaxFlightPackVoltage;
                        dispFlightPackVoltageValid = ViewModel.MonitorStatus.FlightPackVoltageIsValid;

                    float dispRxVoltage      = ViewModel.MonitorStatus.RxVoltage;
                    float dispRxVoltageMin   = ViewModel.MonitorStatus.MinRxVoltage;
                    float dispRxVoltageMax   = ViewModel.MonitorStatus.MaxRxVoltage;
                    bool dispRxVoltageValid  = ViewModel.MonitorStatus.RxVoltageIsValid;

                    float dispMotorCurrent = 0;
                    float dispMotorCurrentMin = 0;
                    float dispMotorCurrentMax = 0;
                    bool dispMotorCurrentValid = false;


                    dispMotorCurrent      = ViewModel.MonitorStatus.EscMotorCurrent.Value;
                    dispMotorCurrentMin   = ViewModel.MonitorStatus.EscMotorCurrent.Min;
                    dispMotorCurrentMax   = ViewModel.MonitorStatus.EscMotorCurrent.Max;
                    dispMotorCurrentValid = ViewModel.MonitorStatus.EscMotorCurrent.IsValid;

                    // The values computed above are captured by this callback, so the UI thread
                    // sees a consistent set from one tick.
                    this.Activity.RunOnUiThread(() =>
                    {
                        // The token is checked again because this callback can run after
                        // OnDestroyView has cancelled the loop.
                        if( !_cts.IsCancellationRequested)
                            _rpmGroup.SetButtonState(isAccel, isBraking);

                        if (newSignalBars != _curSignalBars)
                        {
                            UpdateSigStrengthIcon(newSignalBars);
                        }

                        // Each value is written only when it differs, so unchanged values are not
                        // written again every 50 ms.
                        if (ViewModel.DisplayedSpeed != dispSpeed)
                            ViewModel.DisplayedSpeed = dispSpeed;
                        if (ViewModel.DisplayedMinSpeed != dispSpeedMin)
                            ViewModel.DisplayedMinSpeed = dispSpeedMin;
                        if (ViewModel.DisplayedMaxSpeed != dispSpeedMax)
                            ViewModel.DisplayedMaxSpeed = dispSpeedMax;

                        if (ViewModel.DisplayedSpeedIsValid != dispSpeedValid)
                            ViewModel.DisplayedSpeedIsValid = dispSpeedValid;

                        if (ViewModel.DisplayedTemp != dispTemp)
                            ViewModel.DisplayedTemp = dispTemp;
                        if (ViewModel.DisplayedMinTemp != dispTempMin)
                            ViewModel.DisplayedMinTemp = dispTempMin;
                        if (ViewModel.DisplayedMaxTemp != dispTempMax)
                            ViewModel.DisplayedMaxTemp = dispTempMax;
                        if (ViewModel.DisplayedTempIsValid != dispTempValid)
                            ViewModel.DisplayedTempIsValid = dispTempValid;

                        if (ViewModel.DisplayedFlightPackVoltage != dispFlightPackVoltage)
                            ViewModel.DisplayedFlightPackVoltage = dispFlightPackVoltage;
                        if (ViewModel.DisplayedMinFlightPackVoltage != dispFlightPackVoltageMin)
                            ViewModel.DisplayedMinFlightPackVoltage = dispFlightPackVoltageMin;
                        if (ViewModel.DisplayedMaxFlightPackVoltage != dispFlightPackVoltageMax)
                            ViewModel.DisplayedMaxFlightPackVoltage = dispFlightPackVoltageMax;
                        if (ViewModel.DisplayedFlightPackVoltageIsValid != dispFlightPackVoltageValid)
                            ViewModel.DisplayedFlightPackVoltageIsValid = dispFlightPackVoltageValid;

                        if (ViewModel.DisplayedRxVoltage != dispRxVoltage)
                            ViewModel.DisplayedRxVoltage = dispRxVoltage;
                        if (ViewModel.DisplayedMinRxVoltage != dispRxVoltageMin)
                            ViewModel.DisplayedMinRxVoltage = dispRxVoltageMin;
                        if (ViewModel.DisplayedMaxRxVoltage != dispRxVoltageMax)
                            ViewModel.DisplayedMaxRxVoltage = dispRxVoltageMax;
                        if (ViewModel.DisplayedRxVoltageIsValid != dispRxVoltageValid)
                            ViewModel.DisplayedRxVoltageIsValid = dispRxVoltageValid;

                        if (ViewModel.DisplayedMotorCurrent != dispMotorCurrent)
                            ViewModel.DisplayedMotorCurrent = dispMotorCurrent;
                        if (ViewModel.DisplayedMinMotorCurrent != dispMotorCurrentMin)
                            ViewModel.DisplayedMinMotorCurrent = dispMotorCurrentMin;
                        if (ViewModel.DisplayedMaxMotorCurrent != dispMotorCurrentMax)
                            ViewModel.DisplayedMaxMotorCurrent = dispMotorCurrentMax;
                        if (ViewModel.DisplayedMotorCurrentIsValid != dispMotorCurrentValid)
                            ViewModel.DisplayedMotorCurrentIsValid = dispMotorCurrentValid;

                        // The smart battery section is shown only while ESC telemetry is present.
                        if (_SmartLayout != null)
                        {
                            _SmartLayout.Visibility = ViewModel.MonitorStatus.EscTelemetryPresent ? ViewStates.Visible : ViewStates.Gone;
                        }

                        // A hardware model reported as "MOCK" always shows the section, overriding
                        // the line above.
                        if (Mvx.Resolve<ICPService>().HwModel == "MOCK")
                        {
                            _SmartLayout.Visibility = ViewStates.Visible;
                        }
                    });

                    //need to do 20 FPS.. eh 100 fps to account for updating all the values.. (20 may be enough.. not sure)
                    await Task.Delay(50); //was 25 in Android 4.X

                }

            }, _cts.Token);
        }

        /// <summary>
        /// The group FindViews calls fill the views used by later visibility and centering calls.
        /// The speed abbreviation label is set from UnitsStringService. When the model already
        /// shows RPM as speed, the gauge mode is flipped once here.
        /// </summary>
        private void FindViews(View view)
        {
            _speedToggle = view.FindViewById<Button>(Resource.Id.comp_speed_toggle);
            _voltToggle = view.FindViewById<Button>(Resource.Id.comp_voltage_toggle);

            _rpmGroup.FindViews(view);
            _tempGroup.FindViews(view);
            _voltGroup.FindViews(view);

            int speedAbbreviation = UnitsStringService.GetSpeedAbbreviation();
            _rpmGroup.Text.SetText(speedAbbreviation);
            if (ViewModel.CurrentModel.ShowRpmAsSpeed)
            {
                _rpmGroup.ToggleSpeedVisibility();
            }

            _sigStrengthImage = view.FindViewById<ImageView>(Resource.Id.signal_strength_image);
            _SmartLayout = view.FindViewById<LinearLayout>(Resource.Id.smart_layout);

            // The null-conditional calls let a layout without these unit labels pass.
            view.FindViewById<TextView>(Resource.Id.v_gauge_speedometer_stats_units)?.SetText(speedAbbreviation);
            view.FindViewById<TextView>(Resource.Id.speed_units_label)?.SetText(speedAbbreviation);
        }

        /// <summary>
        /// Each section posts its own reset, so these run on the UI thread in this order after the
        /// current message finishes.
        /// </summary>
        private void OnRefresh()
        {
            OnRefreshSmartOverview();
            OnRefreshBattery();
            OnRefreshCellVolts();
        }

        /// <summary>
        /// The three handlers only post work and return, so _isInEvent is set only while posting
        /// and stops a nested call on this thread from posting a second set. The order matters: the
        /// overview's posted lambda assigns the battery's display slot before the battery and cell
        /// lambdas read _battIndexToIndicator, because posts to the same context run in order.
        /// </summary>
        private void OnBatteryUpdate(object sender, PropertyChangedEventArgs args)
        {
            if (_isInEvent)
            {
                return;
            }

            _isInEvent = true;
            OnBatteryUpdateSmartOverview(sender, args);
            OnBatteryUpdateBattery(sender, args);
            OnBatteryUpdateCellVolts(sender, args);
            _isInEvent = false;
        }

        /// <summary>
        /// Holds one gauge's views. SetVisibility needs Min, Max, Text, Gauge and Reset to be
        /// found, while GaugeMask and Ruler may be null. IsVisible records the last SetVisibility
        /// and is read by RpmGroup.SetButtonState and VoltageGroup.ToggleVisibility.
        /// </summary>
        private class FeatureGroup
        {
            public TextView Min;
            public TextView Max;
            public TextView Text;
            public ImageButton Reset;
            public ImageView Ruler;
            public GaugeView Gauge;
            public ImageView GaugeMask;
            public bool IsVisible = true;

            public virtual void SetVisibility(bool visible)
            {
                IsVisible = visible;
                ViewStates state = visible ? ViewStates.Visible : ViewStates.Gone;
                Min.Visibility = Max.Visibility = Text.Visibility = Gauge.Visibility = Reset.Visibility = state;
                if (GaugeMask != null) GaugeMask.Visibility = state;
                if (Ruler != null) Ruler.Visibility = state;
            }

            /// <summary>
            /// Size of the mask drawable; these need GaugeMask and its drawable to be present.
            /// </summary>
            public int Width { get { return GaugeMask.Drawable.IntrinsicWidth; } }
            public int Height { get { return GaugeMask.Drawable.IntrinsicHeight; } }

            internal virtual void SetStatsMargin(int startMargin) { }

            /// <summary>
            /// The view must sit in a FrameLayout or the cast throws. The params are assigned back
            /// so the new margin takes effect in the next layout.
            /// </summary>
            protected virtual void SetViewTopMargin(View view, int pixels)
            {
                var lp = (FrameLayout.LayoutParams)view.LayoutParameters;
                lp.TopMargin = pixels;
                view.LayoutParameters = lp;
            }

            internal void HideRuler()
            {
                if (Ruler != null) { Ruler.Visibility = ViewStates.Gone; }
            }

            internal virtual void CenterHorizontal()
            {
                CenterHorizontal(Gauge);
                if (GaugeMask != null) { CenterHorizontal(GaugeMask); }

            }

            /// <summary>
            /// Replaces the whole gravity with CenterHorizontal and clears the left margin, so any
            /// earlier vertical gravity is lost.
            /// </summary>
            protected void CenterHorizontal(View view)
            {
                FrameLayout.LayoutParams lp = (FrameLayout.LayoutParams)view.LayoutParameters;
                lp.Gravity = GravityFlags.CenterHorizontal;
                lp.LeftMargin = 0;
                view.LayoutParameters = lp;
            }

            internal virtual void CenterVertical()
            {
                CenterVertical(Gauge);
                if (GaugeMask != null) { CenterVertical(GaugeMask); }
            }

            /// <summary>
            /// Adds CenterVertical to the existing gravity and clears the top margin, so an earlier
            /// horizontal centering is kept.
            /// </summary>
            protected void CenterVertical(View view)
            {
                FrameLayout.LayoutParams lp = (FrameLayout.LayoutParams)view.LayoutParameters;
                lp.Gravity |= GravityFlags.CenterVertical;
                lp.TopMargin = 0;
                view.LayoutParameters = lp;
            }

        }

        /// <summary>
        /// Speed gauge group with throttle and brake indicators; their on and off images are driven
        /// by the monitor loop every tick.
        /// </summary>
        private class RpmGroup : FeatureGroup
        {
            private TextView _brakeText;
            private TextView _throttleText;
            private ImageView _brakeOff;
            private ImageView _brakeOn;
            private ImageView _throttleOff;
            private ImageView _throttleOn;

            /// <summary>
            /// When the group is hidden, all four images are gone. Otherwise exactly one of on and
            /// off shows for the throttle, and one for the brake.
            /// </summary>
            internal void SetButtonState(bool isAccel, bool isBraking)
            {
                _throttleOn.Visibility = isAccel && IsVisible ? ViewStates.Visible : ViewStates.Gone;
                _throttleOff.Visibility = !isAccel && IsVisible ? ViewStates.Visible : ViewStates.Gone;

                _brakeOn.Visibility = isBraking && IsVisible ? ViewStates.Visible : ViewStates.Gone;
                _brakeOff.Visibility = !isBraking && IsVisible ? ViewStates.Visible : ViewStates.Gone;
            }

            internal void SetBrakeLabel(string label)
            {
                _brakeText.Text = label;
            }

            internal void FindViews(View view)
            {
                _throttleOn = view.FindViewById<ImageView>(Resource.Id.comp_throttle_on);
                _throttleOff = view.FindViewById<ImageView>(Resource.Id.comp_throttle_off);
                _throttleText = view.FindViewById<TextView>(Resource.Id.comp_throttle_text);

                _brakeOn = view.FindViewById<ImageView>(Resource.Id.comp_brake_on);
                _brakeOff = view.FindViewById<ImageView>(Resource.Id.comp_brake_off);
                _brakeText = view.FindViewById<TextView>(Resource.Id.comp_brake_text);

                this.Gauge = view.FindViewById<GaugeView>(Resource.Id.v_gauge_speedometer);
                this.GaugeMask = view.FindViewById<ImageView>(Resource.Id.v_gauge_speedometer_stats_gradient);

                this.Min = view.FindViewById<TextView>(Resource.Id.v_gauge_speedometer_stats_min);
                this.Max = view.FindViewById<TextView>(Resource.Id.v_gauge_speedometer_stats_max);
                this.Text = view.FindViewById<TextView>(Resource.Id.v_gauge_speedometer_stats_speed);
                this.Reset = view.FindViewById<ImageButton>(Resource.Id.v_gauge_speedometer_stats_reset);

            }

            /// <summary>
            /// Flips the gauge between RPM and speed; callers flip the model flag alongside it so
            /// the two stay matched.
            /// </summary>
            internal void ToggleSpeedVisibility()
            {
                Gauge.ToggleToSpeed = !Gauge.ToggleToSpeed;
            }

            /// <summary>
            /// Extends the base visibility to the throttle and brake images and labels;
            /// SetButtonState later refines the on and off images while the group is visible.
            /// </summary>
            public override void SetVisibility(bool visible)
            {
                base.SetVisibility(visible);
                var state = visible ? ViewStates.Visible : ViewStates.Gone;
                _throttleOn.Visibility = _throttleOff.Visibility = _throttleText.Visibility = _brakeOn.Visibility = _brakeOff.Visibility = _brakeText.Visibility = state;
            }

            internal override void CenterHorizontal()
            {
                base.CenterHorizontal();

                CenterHorizontal(_throttleOn);
                CenterHorizontal(_throttleOff);
                CenterHorizontal(_throttleText);

                CenterHorizontal(_brakeOn);
                CenterHorizontal(_brakeOff);
                CenterHorizontal(_brakeText);

            }

            internal override void CenterVertical()
            {
                base.CenterVertical();

                CenterVertical(_throttleOn);
                CenterVertical(_throttleOff);
                CenterVertical(_throttleText);

                CenterVertical(_brakeOn);
                CenterVertical(_brakeOff);
                CenterVertical(_brakeText);
            }
        }

        /// <summary>
        /// Combines the RX and flight-pack voltage gauges behind one background and toggle button.
        /// Its own GaugeMask is the background and Ruler is the divider. The two subgroups have no
        /// mask or ruler, which their null checks allow.
        /// </summary>
        private class VoltageGroup : FeatureGroup
        {
            private FeatureGroup _rxGroup = new FeatureGroup();
            private FeatureGroup _fpGroup = new FeatureGroup();
            private Button _toggleButton;

            internal void FindViews(View view)
            {
                GaugeMask = view.FindViewById<ImageView>(Resource.Id.comp_voltage_background);

                _toggleButton = view.FindViewById<Button>(Resource.Id.comp_voltage_toggle);

                _rxGroup.Min = view.FindViewById<TextView>(Resource.Id.v_gauge_rx_voltage_min);
                _rxGroup.Max = view.FindViewById<TextView>(Resource.Id.v_gauge_rx_voltage_max);
                _rxGroup.Text = view.FindViewById<TextView>(Resource.Id.v_gauge_rx_voltage_speed);
                _rxGroup.Reset = view.FindViewById<ImageButton>(Resource.Id.v_gauge_rx_voltage_reset);
                _rxGroup.Gauge = view.FindViewById<GaugeView>(Resource.Id.v_gauge_rx_voltage);

                _fpGroup.Min = view.FindViewById<TextView>(Resource.Id.v_gauge_battery_voltage_min);
                _fpGroup.Max = view.FindViewById<TextView>(Resource.Id.v_gauge_battery_voltage_max);
                _fpGroup.Text = view.FindViewById<TextView>(Resource.Id.v_gauge_battery_voltage_speed);
                _fpGroup.Reset = view.FindViewById<ImageButton>(Resource.Id.v_gauge_battery_voltage_reset);
                _fpGroup.Gauge = view.FindViewById<GaugeView>(Resource.Id.v_gauge_battery_voltage);

                Ruler = view.FindViewById<ImageView>(Resource.Id.v_gauge_divider);
            }

            internal override void SetStatsMargin(int startMargin)
            {
                //no need to adjust stats..just the gauge "group"
            }

            /// <summary>
            /// With both gauges enabled, the visible one alternates on each call: starting with
            /// _fpGroup.IsVisible true, the first call shows RX and hides the flight pack, and the
            /// next call swaps them. With only one enabled, that one shows on every call. With
            /// neither enabled, both are hidden and so is the background.
            /// </summary>
            internal void ToggleVisibility(DashboardTelemetryViewModel vm)
            {
                var batteryVisible = _fpGroup.IsVisible;
                _rxGroup.SetVisibility(vm.RxVoltageSettings.ShowOnDashboard && (batteryVisible || !vm.FlightPackVoltageSettings.ShowOnDashboard));
                _fpGroup.SetVisibility(vm.FlightPackVoltageSettings.ShowOnDashboard && (!batteryVisible || !vm.RxVoltageSettings.ShowOnDashboard));

                GaugeMask.Visibility = (vm.RxVoltageSettings.ShowOnDashboard || vm.FlightPackVoltageSettings.ShowOnDashboard) ? ViewStates.Visible : ViewStates.Gone;
            }

            /// <summary>
            /// Centers the two sub-gauges, the background and the toggle. The base version is not
            /// called because this group has no Gauge of its own.
            /// </summary>
            internal override void CenterHorizontal()
            {
                _rxGroup.CenterHorizontal();
                _fpGroup.CenterHorizontal();
                CenterHorizontal(GaugeMask);
                CenterHorizontal(_toggleButton);
            }

            internal override void CenterVertical()
            {
                _rxGroup.CenterVertical();
                _fpGroup.CenterVertical();
                CenterVertical(GaugeMask);
                CenterVertical(_toggleButton);
            }
        }

        private class TemperatureGroup : FeatureGroup
        {
            internal void FindViews(View view)
            {
                this.Gauge = view.FindViewById<GaugeView>(Resource.Id.v_gauge_temp);

                this.GaugeMask = view.FindViewById<ImageView>(Resource.Id.v_gauge_temp_stats_gradient);

                this.Min = view.FindViewById<TextView>(Resource.Id.v_gauge_temp_stats_min);
                this.Max = view.FindViewById<TextView>(Resource.Id.v_gauge_temp_stats_max);
                this.Text = view.FindViewById<TextView>(Resource.Id.v_gauge_temp_stats_speed);
                this.Reset = view.FindViewById<ImageButton>(Resource.Id.v_gauge_temp_stats_reset);
                this.Ruler = view.FindViewById<ImageView>(Resource.Id.v_gauge_divider_temp);
            }

            /// <summary>
            /// The ruler is set without a null check, so the temperature divider must exist in the
            /// layout.
            /// </summary>
            public override void SetVisibility(bool visible)
            {
                base.SetVisibility(visible);
                Ruler.Visibility = visible ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        #region SmartOverview

        /// <summary>
        /// Icon, name and value views of one battery entry. Each setter skips a missing view. The
        /// overview elements set only Icon and Value, so SetName has no effect on them.
        /// </summary>
        private class Element
        {
            public ImageView Icon;
            public TextView Name;
            public TextView Value;

            public Element()
            {
                Icon = null;
                Name = null;
                Value = null;
            }

            public void SetImage(int id)
            {
                if (Icon != null) Icon.SetImageResource(id);
            }

            public void SetValue(string value)
            {
                if (Value != null) Value.Text = value;
            }

            public void SetName(string value)
            {
                if (Name != null) Name.Text = value;
            }

            public void SetTextColor(Color color)
            {
                if (Name != null) Name.SetTextColor(color);
                if (Value != null) Value.SetTextColor(color);
            }
        }

        /// <summary>
        /// Milliseconds without a battery update before a slot is shown as inhibited.
        /// </summary>
        private const int TimerDuration = 5000;

        public Color GetColor(Context context, int colorID)
        {
            int rgb = Android.Support.V4.Content.ContextCompat.GetColor(context, colorID);
            return GetColor(rgb);
        }

        /// <summary>
        /// Keeps red, green and blue and returns an opaque color, so any alpha in the resource is
        /// dropped.
        /// </summary>
        public Color GetColor(int rgb)
        {
            int r = Color.GetRedComponent(rgb);
            int g = Color.GetGreenComponent(rgb);
            int b = Color.GetBlueComponent(rgb);
            return Android.Graphics.Color.Rgb(r, g, b);
        }

        private LinearLayout _SmartLayout;
        private int _curSignalBars;
        private Dictionary<int, int> _sigStrengthMap;

        private Timer[] _batteryTimers;
        /// <summary>
        /// Thresholds in descending order, read by GetCapacityResource.
        /// </summary>
        private Tuple<int, int>[] _capLevelToDrawable;
        /// <summary>
        /// Maps a battery's Index, 0 or 1, to a display slot, with -1 while unassigned.
        /// _batteryToIndicatorIndex is the next free slot. Both are set in the constructor, so slot
        /// assignments are kept when the view is recreated.
        /// </summary>
        private int[] _battIndexToIndicator;
        private int _batteryToIndicatorIndex;
        private Color _batteryInhibitedColor;
        private Color _batteryUninhibitedColor;
        private Element[] _voltElements;
        private LinearLayout[] _batteryLayouts;
        private TextView[] _batteryDetails_1;
        private TextView[] _batteryDetails_2;
        private LinearLayout[] _batteryCellsLayouts;
        private ImageView[] _batteryCapacities;

        /// <summary>
        /// The timers start disabled, and OnBatteryUpdateSmartOverview starts them.
        /// System.Timers.Timer raises Elapsed on a pool thread, which is why the inhibit handlers
        /// post to the UI context. AutoReset is left at its default, so Elapsed repeats every
        /// TimerDuration until the timer is stopped.
        /// </summary>
        private void InitSmartOverview()
        {
            _battIndexToIndicator = new int[] { -1, -1 };

            _batteryTimers = new Timer[2];

            _batteryTimers[0] = new Timer(TimerDuration);
            _batteryTimers[0].Elapsed += InhibitBattery1;
            _batteryTimers[0].Enabled = false;

            _batteryTimers[1] = new Timer(TimerDuration);
            _batteryTimers[1].Elapsed += InhibitBattery2;
            _batteryTimers[1].Enabled = false;
            
            _capLevelToDrawable = new Tuple<int, int>[]
            {
                new Tuple<int, int>( 100, Resource.Drawable.atom_battery_100),
                new Tuple<int, int>(  90, Resource.Drawable.atom_battery_90 ),
                new Tuple<int, int>(  80, Resource.Drawable.atom_battery_80 ),
                new Tuple<int, int>(  70, Resource.Drawable.atom_battery_70 ),
                new Tuple<int, int>(  60, Resource.Drawable.atom_battery_60 ),
                new Tuple<int, int>(  50, Resource.Drawable.atom_battery_50 ),
                new Tuple<int, int>(  40, Resource.Drawable.atom_battery_40 ),
                new Tuple<int, int>(  30, Resource.Drawable.atom_battery_30 ),
                new Tuple<int, int>(  20, Resource.Drawable.atom_battery_20 ),
                new Tuple<int, int>(  10, Resource.Drawable.atom_battery_10 ),
                new Tuple<int, int>(   0, Resource.Drawable.atom_battery_0  ),
            };
        }

        /// <summary>
        /// One color for a live battery's text and one for an inhibited battery. The detail arrays
        /// below refer to the same TextViews as the Battery region's label arrays and are used here
        /// only for visibility.
        /// </summary>
        private void OnCreateSmartOverview(View view)
        {
            _batteryUninhibitedColor = GetColor(view.Context, Resource.Color.atom_value_white);
            _batteryInhibitedColor = GetColor(view.Context, Resource.Color.atom_speederCoin1);

            _voltElements = new Element[]
            {
                new Element()
                {
                    Icon = view.FindViewById<ImageView>(Resource.Id.battery_1_val_icon),
                    Value = view.FindViewById<TextView>(Resource.Id.battery_1_val)
                },
                new Element()
                {
                    Icon = view.FindViewById<ImageView>(Resource.Id.battery_2_val_icon),
                    Value = view.FindViewById<TextView>(Resource.Id.battery_2_val)
                }
            };

            _batteryCapacities = new ImageView[]
            {
                view.FindViewById<ImageView>(Resource.Id.battery_1_capacity),
                view.FindViewById<ImageView>(Resource.Id.battery_2_capacity)
            };

            _batteryLayouts = new LinearLayout[]
            {
                view.FindViewById<LinearLayout>(Resource.Id.battery_1_overall_layout),
                view.FindViewById<LinearLayout>(Resource.Id.battery_2_overall_layout)
            };

            _batteryDetails_1 = new TextView[]
            {
                view.FindViewById<TextView>(Resource.Id.battery_1_volt_val),
                view.FindViewById<TextView>(Resource.Id.battery_1_temp_val),
                view.FindViewById<TextView>(Resource.Id.battery_1_capacity_val),
                view.FindViewById<TextView>(Resource.Id.battery_1_current_val),
                view.FindViewById<TextView>(Resource.Id.battery_1_imbalance_val),
                view.FindViewById<TextView>(Resource.Id.battery_1_cycles_val)
            };

            _batteryDetails_2 = new TextView[]
            {
                view.FindViewById<TextView>(Resource.Id.battery_2_volt_val),
                view.FindViewById<TextView>(Resource.Id.battery_2_temp_val),
                view.FindViewById<TextView>(Resource.Id.battery_2_capacity_val),
                view.FindViewById<TextView>(Resource.Id.battery_2_current_val),
                view.FindViewById<TextView>(Resource.Id.battery_2_imbalance_val),
                view.FindViewById<TextView>(Resource.Id.battery_2_cycles_val)
            };

            _batteryCellsLayouts = new LinearLayout[]
            {
                view.FindViewById<LinearLayout>(Resource.Id.battery_1_cells_layout),
                view.FindViewById<LinearLayout>(Resource.Id.battery_2_cells_layout),
            };
        }

        /// <summary>
        /// Indexes outside 0 to 1 are ignored. The layouts take the given state, but the detail
        /// labels become Invisible rather than Gone whenever the state is not Visible, so they keep
        /// their space.
        /// </summary>
        private void SetBatteryVisibility(int idx, ViewStates state)
        {
            if (idx >= 0 && idx < 2)
            {
                _batteryLayouts[idx].Visibility = state;
                _batteryCellsLayouts[idx].Visibility = state;

                for (int i = 0; i < _batteryDetails_1.Length; ++i)
                {
                    if (idx == 0)
                    {
                        _batteryDetails_1[i].Visibility = (state == ViewStates.Visible) ? state : ViewStates.Invisible;
                    }
                    else
                    {
                        _batteryDetails_2[i].Visibility = (state == ViewStates.Visible) ? state : ViewStates.Invisible;
                    }
                }
            }
        }

        /// <summary>
        /// Resetting Interval keeps the period at TimerDuration. Because the timer repeats, the
        /// inhibited look is applied again every five seconds until an update restarts the timer.
        /// Slot 0 stays visible while inhibited.
        /// </summary>
        private void InhibitBattery1(object source, ElapsedEventArgs e)
        {
            _batteryTimers[0].Interval = TimerDuration;

            Application.SynchronizationContext.Post((_) =>
            {
                SetBatteryVisibility(0, ViewStates.Visible);

                _voltElements[0].SetValue("--- V");
                _voltElements[0].SetTextColor(_batteryInhibitedColor);
                _voltElements[0].SetImage(Resource.Drawable.atom_battery_inhibited);
                _batteryCapacities[0].SetImageResource(Resource.Drawable.atom_battery_unknown);
            }, null);
        }

        /// <summary>
        /// Same as InhibitBattery1, except slot 1 is hidden with Gone; the next update for that
        /// battery makes it visible again.
        /// </summary>
        private void InhibitBattery2(object source, ElapsedEventArgs e)
        {
            _batteryTimers[1].Interval = TimerDuration;

            Application.SynchronizationContext.Post((_) =>
            {
                SetBatteryVisibility(1, ViewStates.Gone);

                _voltElements[1].SetValue("--- V");
                _voltElements[1].SetTextColor(_batteryInhibitedColor);
                _voltElements[1].SetImage(Resource.Drawable.atom_battery_inhibited);
                _batteryCapacities[1].SetImageResource(Resource.Drawable.atom_battery_unknown);
            }, null);
        }

        /// <summary>
        /// Calls both inhibit handlers directly with null arguments, which they do not read. Both
        /// slots start inhibited: slot 0 visible with "--- V", slot 1 hidden.
        /// </summary>
        private void OnRefreshSmartOverview()
        {
            Application.SynchronizationContext.Post((_) =>
            {
                InhibitBattery1(null, null);
                InhibitBattery2(null, null);
            }, null);
        }

        /// <summary>
        /// Returns the drawable of the first threshold the level reaches, scanning down from 100.
        /// E.g. 75 gives the 70 icon, 100 or more gives the 100 icon and 0 gives the 0 icon; only a
        /// negative level reaches the unknown icon.
        /// </summary>
        private int GetCapacityResource(int level)
        {
            for (int i = 0; i < _capLevelToDrawable.Length; ++i)
            {
                if (level >= _capLevelToDrawable[i].Item1)
                {
                    return _capLevelToDrawable[i].Item2;
                }
            }

            return Resource.Drawable.atom_battery_unknown;
        }

        /// <summary>
        /// Assigns display slots in arrival order: the first battery seen gets slot 0 and the next
        /// gets slot 1. If no slot is free, process is set to false and the display is left
        /// unchanged. The mapping runs inside the posted lambda, so it happens on the UI thread in
        /// post order.
        /// </summary>
        private void OnBatteryUpdateSmartOverview(object sender, PropertyChangedEventArgs args)
        {
            bool process = true;
            SmartBattery battery = sender as SmartBattery;
            Application.SynchronizationContext.Post((_) =>
            {
                // for each battery determine which indicator to render in
                int ind = 0;
                if (_battIndexToIndicator[battery.Index] == -1) // Have to map battery index to displayed index
                {
                    if (_batteryToIndicatorIndex >= 2)
                    {
                        process = false;
                    }
                    else
                    {
                        ind = _batteryToIndicatorIndex;
                        _battIndexToIndicator[battery.Index] = ind;
                        _batteryToIndicatorIndex++;
                        if (ind == 1) // Once we get to battery 2, make sure layout is visible
                        {
                            SetBatteryVisibility(ind, ViewStates.Visible);
                        }
                    }
                }
                else
                {
                    ind = _battIndexToIndicator[battery.Index];
                    if (_batteryLayouts[ind].Visibility == ViewStates.Gone) // Only battery 2 is affected by this
                    {
                        SetBatteryVisibility(ind, ViewStates.Visible);
                    }
                }
                if (process)
                {
                    _voltElements[ind].SetImage(Resource.Drawable.atom_battery_locked);
                    _voltElements[ind].SetTextColor(_batteryUninhibitedColor);
                    // The capacity icon falls back to unknown when the level is invalid.
                    var capacityDrawable = (battery.CapacityLevel.IsValid) ? GetCapacityResource(battery.CapacityLevel.Value) : Resource.Drawable.atom_battery_unknown;
                    _batteryCapacities[ind].SetImageResource(capacityDrawable);
                    // Both values are read before the validity check but are used only when the
                    // voltage is valid, e.g. 12.3456 V at 75 % shows "12.35 V (75%)".
                    var volts = battery.Voltage.Value;
                    var capacityLevel = battery.CapacityLevel.Value;
                    _voltElements[ind].SetValue(battery.Voltage.IsValid ? string.Format("{0} V ({1}%)", volts.ToString("0.00"), capacityLevel) : "--- V");
                    // Stop followed by Start restarts the five-second countdown, so the slot turns
                    // inhibited only after five seconds without an update.
                    _batteryTimers[ind].Stop();
                    _batteryTimers[ind].Start();
                }
            }, null);
        }

        #endregion SmartOverview
    }
}
