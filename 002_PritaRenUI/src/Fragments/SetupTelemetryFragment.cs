/*
 * Runs the telemetry setup screen as an MvvmCross fragment. It inflates a bound layout, looks up
 * its widgets, and fills them from ViewModel.CurrentModel. It then pairs each min/max field with
 * clamping input filters and hooks switch, radio and spinner events to keep labels, visibility and
 * the model's pole count in step. Roll-out is shown in inches but stored in millimetres. Typed
 * values go back to the model only in OnDestroyView, where text that does not parse leaves the
 * stored value as it was.
 */
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Shared.Attributes;
using PritaRen.Core.Models;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Common;
using System;

namespace PritaRen.UI.Fragments
{
    [MvxFragment(typeof(MainViewModel), Resource.Id.content_frame, false)]
    public class SetupTelemetryFragment : PritaRenFragmentBase<SetupTelemetryViewModel>
    {
        /// <summary>
        /// Millimetres per inch. Both mm2in and in2mm divide or multiply by it, so changing it
        /// shifts both directions together.
        /// </summary>
        protected float _mm2inConvFactor = 25.4f;

        // These all get set in OnCreateView so disabling the warning for them not being set in constructor.
#pragma warning disable CS8618
        private RadioButton _sensorTypeRadio;
        private EditText _editRollOut;
        private TextView _poleCountSpinnerLabel;
        private TextView _mmTextBlack;
        private TextView _degMinText;
        private TextView _degMaxText;
        private TextView _rpmMaxLabel;
        private TextView _rpmMinLabel;
        private Spinner _poleCountSpinner;
        private EditText _tempMax;
        private EditText _tempMin;
        private EditText _rxVoltMax;
        private EditText _rxVoltMin;
        private EditText _rpmMax;
        private EditText _rpmMin;
        private EditText _fpVoltMax;
        private EditText _fpVoltMin;
        private Switch _rpmSwitch;
        private Switch _fileSwitch;
        private LinearLayout _fileSettingsLayout;
#pragma warning restore CS8618

        /// <summary>
        /// FindViews must run first, because every later step dereferences the fields it assigns.
        /// The explicit UpdateCalculation call makes PoleCount match the radio's current state even
        /// if no widget event has fired yet.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            MainView = this.BindingInflate(Resource.Layout.setup_telemetry_view, null);
            FindViews(MainView);

            WireLogic();
            PopulateFields();
            SetEditTextFilters();
            ToggleRpmAndMphLabels();

            // Each time the view is created, the roll-out type is forced to tire, whatever value
            // the model held before.
            if (ViewModel.CurrentModel.RollOutType != RollOutType.tire)
            {
                ViewModel.CurrentModel.RollOutType = RollOutType.tire;
            }

            UpdateCalculation();
            UpdatePoleCountVisibility();
            UpdateFileSettingsVisibility();
            // Only the switch's on-text is set here, to the unit-dependent speed abbreviation. The
            // off-text keeps whatever the layout defines.
            _rpmSwitch.TextOn = Resources.GetString(UnitsStringService.GetSpeedAbbreviation());

            return MainView;
        }

        /// <summary>
        /// Each field gets one filter built from its allowed range and its partner field. The flag
        /// is true on the min side and false on the max side. SetFilters replaces the field's whole
        /// filter array, so any filters declared in the layout are dropped. Ranges are 0 to 65000
        /// for RPM, 0 to 60 for both voltages, and -40 to 600 for temperature.
        /// </summary>
        private void SetEditTextFilters()
        {
            _rpmMin.SetFilters(new IInputFilter[] { new NumericRangeClampingInputFilter(0f, 65000f, _rpmMax, true) });
            _rpmMax.SetFilters(new IInputFilter[] { new NumericRangeClampingInputFilter(0f, 65000f, _rpmMin, false) });

            _rxVoltMin.SetFilters(new IInputFilter[] { new NumericRangeClampingInputFilter(0f, 60f, _rxVoltMax, true) });
            _rxVoltMax.SetFilters(new IInputFilter[] { new NumericRangeClampingInputFilter(0f, 60f, _rxVoltMin, false) });

            _fpVoltMin.SetFilters(new IInputFilter[] { new NumericRangeClampingInputFilter(0f, 60f, _fpVoltMax, true) });
            _fpVoltMax.SetFilters(new IInputFilter[] { new NumericRangeClampingInputFilter(0f, 60f, _fpVoltMin, false) });

            _tempMin.SetFilters(new IInputFilter[] { new NumericRangeClampingInputFilter(-40, 600f, _tempMax, true) });
            _tempMax.SetFilters(new IInputFilter[] { new NumericRangeClampingInputFilter(-40, 600f, _tempMin, false) });
        }

        /// <summary>
        /// Handlers are attached before the spinner's adapter and initial selection are set. The
        /// initial index casts the PoleCount enum to int, and UpdateCalculation casts the position
        /// back. For this to work, the enum's numeric values must line up with the order of the
        /// pole_count array.
        /// </summary>
        private void WireLogic()
        {
            _rpmSwitch.CheckedChange += (s, e) => ToggleRpmAndMphLabels();
            _sensorTypeRadio.CheckedChange += (s, e) =>
            {
                UpdateCalculation();
                UpdatePoleCountVisibility();
            };
            // Selecting a pole count re-runs UpdateCalculation, which stores the selected item when
            // magnet is checked and resets PoleCount when it is not.
            _poleCountSpinner.ItemSelected += (s, e) => UpdateCalculation();
            SetSpinnerAdapter(_poleCountSpinner, Resource.Array.pole_count, (int)ViewModel.CurrentModel.PoleCount);

            _fileSwitch.CheckedChange += (s, e) => UpdateFileSettingsVisibility();
        }

        private void UpdatePoleCountVisibility()
        {
            // The chained assignment gives the label and the spinner the same visibility, so they
            // always show or hide together.
            _poleCountSpinnerLabel.Visibility = _poleCountSpinner.Visibility = _sensorTypeRadio.Checked ? ViewStates.Visible : ViewStates.Gone;
        }

        private void UpdateFileSettingsVisibility()
        {
            _fileSettingsLayout.Visibility = _fileSwitch.Checked ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// Besides swapping both labels, every call clears the view model's RPM statistics. That
        /// includes the call from OnCreateView, so recreating the view also resets them.
        /// </summary>
        private void ToggleRpmAndMphLabels()
        {
            // The switch on shows speed, off shows RPM.
            int resourceId = _rpmSwitch.Checked ? UnitsStringService.GetSpeedAbbreviationLowercase() : Resource.String.SensorType_RPM;

            _rpmMaxLabel.SetText(resourceId);
            _rpmMinLabel.SetText(resourceId);

            ViewModel.ResetRpmStatistics();
        }

        /// <summary>
        /// Every field in the suppressed-warning block is assigned here. If an id is missing from
        /// the layout, the field stays null and the later steps that use it will fail.
        /// </summary>
        private void FindViews(View view)
        {
            _sensorTypeRadio = view.FindViewById<RadioButton>(Resource.Id.rb_sensor_type_magnet);

            _poleCountSpinner = view.FindViewById<Spinner>(Resource.Id.spinner_pole_count);
            _poleCountSpinnerLabel = view.FindViewById<TextView>(Resource.Id.tv_pole_count);
            _editRollOut = view.FindViewById<EditText>(Resource.Id.et_roll_out);
            _rpmSwitch = view.FindViewById<Switch>(Resource.Id.switch_rpm);
            _rpmMin = view.FindViewById<EditText>(Resource.Id.et_rpm_min);
            _rpmMax = view.FindViewById<EditText>(Resource.Id.et_rpm_max);
            _rpmMinLabel = view.FindViewById<TextView>(Resource.Id.label_rpm_min);
            _rpmMaxLabel = view.FindViewById<TextView>(Resource.Id.label_rpm_max);
            _rxVoltMin = view.FindViewById<EditText>(Resource.Id.et_rx_volt_min);
            _rxVoltMax = view.FindViewById<EditText>(Resource.Id.et_rx_volt_max);
            _fpVoltMin = view.FindViewById<EditText>(Resource.Id.et_fp_volt_min);
            _fpVoltMax = view.FindViewById<EditText>(Resource.Id.et_fp_volt_max);
            _tempMin = view.FindViewById<EditText>(Resource.Id.et_temp_min);
            _tempMax = view.FindViewById<EditText>(Resource.Id.et_temp_max);

            _mmTextBlack = view.FindViewById<TextView>(Resource.Id.tv_mm_black);
            _degMinText = view.FindViewById<TextView>(Resource.Id.tv_deg_min);
            _degMaxText = view.FindViewById<TextView>(Resource.Id.tv_deg_max);

            _fileSwitch = view.FindViewById<Switch>(Resource.Id.setup_tm_switch_file);
            _fileSettingsLayout = view.FindViewById<LinearLayout>(Resource.Id.setup_tm_file_settings_layout);
        }

        private void UpdateCalculation()
        {
            // Any sensor type other than magnet has no poles, so PoleCount is forced to None. With
            // magnet, the model holds the pole count that the list shows.
            if (!_sensorTypeRadio.Checked)
            {
                ViewModel.CurrentModel.PoleCount = PoleCount.A_None;
            }
            else
            {
                // The spinner position is cast straight to the enum, so position n becomes the
                // PoleCount whose numeric value is n.
                ViewModel.CurrentModel.PoleCount = (PoleCount)_poleCountSpinner.SelectedItemPosition;
            }
        }

        /// <summary>
        /// The text is read as inches. If it does not parse (empty or malformed), the stored
        /// millimetres are converted to inches and back instead. Because mm2in rounds, this round
        /// trip can drift. For example, 50 mm becomes 1.969 in, which turns back into about 50.0126
        /// mm.
        /// </summary>
        private float GetRollOut()
        {
            if (!float.TryParse(_editRollOut.Text, out float rollOutInches))
            {
                rollOutInches = mm2in(ViewModel.CurrentModel.RollOut);
            }

            return in2mm(rollOutInches);
        }

        /// <summary>
        /// Builds an adapter over a string-array resource with a compact item layout and a separate
        /// drop-down style, then preselects initItemIndex.
        /// </summary>
        private void SetSpinnerAdapter(Spinner spinner, int arrayId, int initItemIndex)
        {
            var adapter = ArrayAdapter.CreateFromResource(spinner.Context, arrayId, Resource.Layout.spinner_item_small_with_padding);
            adapter.SetDropDownViewResource(Resource.Layout.spinner_drop_down_style);
            spinner.Adapter = adapter;
            spinner.SetSelection(initItemIndex);
        }

        /// <summary>
        /// Rounds to three decimals for display. For example, 63.5 mm / 25.4 = 2.5 in exactly,
        /// while 50 mm gives 1.9685…, which rounds to 1.969.
        /// </summary>
        protected float mm2in(float mmVal)
        {
            return (float)Math.Round(mmVal / _mm2inConvFactor, 3);
        }

        /// <summary>
        /// For example, 2.5 in * 25.4 = 63.5 mm.
        /// </summary>
        protected float in2mm(float inVal)
        {
            return inVal * _mm2inConvFactor;
        }

        /// <summary>
        /// Values are written with ToString, and OnDestroyView later reads them back with
        /// float.TryParse. Both use the current culture, so the formats match.
        /// </summary>
        private void PopulateFields()
        {
            _editRollOut.Text = mm2in(ViewModel.CurrentModel.RollOut).ToString();
            _rpmMin.Text = ViewModel.CurrentModel.RpmTelemetrySettings.MinValue.ToString();
            _rpmMax.Text = ViewModel.CurrentModel.RpmTelemetrySettings.MaxValue.ToString();
            _tempMin.Text = ViewModel.CurrentModel.TemperatureTelemetrySettings.MinValue.ToString();
            _tempMax.Text = ViewModel.CurrentModel.TemperatureTelemetrySettings.MaxValue.ToString();
            _rxVoltMin.Text = ViewModel.CurrentModel.RxVoltageTelemetrySettings.MinValue.ToString();
            _rxVoltMax.Text = ViewModel.CurrentModel.RxVoltageTelemetrySettings.MaxValue.ToString();
            _fpVoltMin.Text = ViewModel.CurrentModel.FlightPackVoltageTelemetrySettings.MinValue.ToString();
            _fpVoltMax.Text = ViewModel.CurrentModel.FlightPackVoltageTelemetrySettings.MaxValue.ToString();

            // Only the metric case changes the degree labels. In every other units mode, the
            // labels keep the text set in the layout.
            if (ViewModel.UnitsMode == Units.Metric)
            {
                _degMinText.SetText(Resource.String.degrees_celsius);
                _degMaxText.SetText(Resource.String.degrees_celsius);
            }
        }

        /// <summary>
        /// The widget fields are still read after base.OnDestroyView, since they stay assigned.
        /// Each min/max value is written only when its text parses, so a cleared field keeps the
        /// previous model value.
        /// </summary>
        public override void OnDestroyView()
        {
            base.OnDestroyView();

            // Roll-out is always reassigned, even when the text is unchanged, so it always passes
            // through GetRollOut's inch round trip.
            ViewModel.CurrentModel.RollOut = GetRollOut();

            if (float.TryParse(_rpmMin.Text, out float result))
                ViewModel.CurrentModel.RpmTelemetrySettings.MinValue = result;
            if (float.TryParse(_rpmMax.Text, out result))
                ViewModel.CurrentModel.RpmTelemetrySettings.MaxValue = result;

            if (float.TryParse(_tempMin.Text, out result))
                ViewModel.CurrentModel.TemperatureTelemetrySettings.MinValue = result;
            if (float.TryParse(_tempMax.Text, out result))
                ViewModel.CurrentModel.TemperatureTelemetrySettings.MaxValue = result;

            if (float.TryParse(_rxVoltMin.Text, out result))
                ViewModel.CurrentModel.RxVoltageTelemetrySettings.MinValue = result;
            if (float.TryParse(_rxVoltMax.Text, out result))
                ViewModel.CurrentModel.RxVoltageTelemetrySettings.MaxValue = result;

            if (float.TryParse(_fpVoltMin.Text, out result))
                ViewModel.CurrentModel.FlightPackVoltageTelemetrySettings.MinValue = result;
            if (float.TryParse(_fpVoltMax.Text, out result))
                ViewModel.CurrentModel.FlightPackVoltageTelemetrySettings.MaxValue = result;
        }
    }
}
