/*
 * Lets the user view and edit the view model's alert settings. Each alert has a notification
 * spinner, six alerts have a numeric threshold box, and speech-text and trimmer rows appear only
 * for alerts whose notification is Voice. OnCreateView looks up the child views into fields, fills
 * the spinners with the current notifications, hooks the trimmer buttons, adds range filters to
 * the threshold boxes and writes in the current values and unit labels. A spinner choice goes into
 * ViewModel.AlertSettings at once and refreshes row visibility. Threshold text is parsed back only
 * on teardown, where OnDestroyView also calls ApplyAlertSettings.
 */
using Android.Content.Res;
using Android.Text;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Shared.Attributes;
using PritaRen.Core.Models;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Common;
using PritaRen.UI.Views;
using System;

namespace PritaRen.UI.Fragments
{
    /// <summary>
    /// Fragment class for the Setup Alerts view
    /// </summary>
    [MvxFragment(typeof(MainViewModel), Resource.Id.content_frame, false)]
    public class SetupAlertsFragment : PritaRenFragmentBase<SetupAlertsViewModel>
    {
        #region Fields

        /// <summary>
        /// Threshold boxes for six alerts. SetEditTextFilters looks them up, not FindViews;
        /// GetValuesAndLabels fills them and SetValues parses them back. _txThreshold comes from
        /// the edit_alert_rxbatt_threshold view and _escCurThreshold from
        /// edit_alert_escmotor_temp_threshold.
        /// </summary>
        EditText _rpmThreshold;
        EditText _tempThreshold;
        EditText _txThreshold;
        EditText _rxThreshold;
        EditText _fpThreshold;
        EditText _escCurThreshold;
        /// <summary>
        /// One notification spinner for each of ten alerts. Each is filled from the same string
        /// array and writes its choice straight into ViewModel.AlertSettings.
        /// </summary>
        Spinner _idleUpSpinner;
        Spinner _telemRpmSpinner;
        Spinner _telemTempSpinner;
        Spinner _telemRxBattSpinner;
        Spinner _telemMainBattSpinner;
        Spinner _txBattSpinner;
        Spinner _timer1Spinner;
        Spinner _timer2Spinner;
        Spinner _timer3Spinner;
        Spinner _telemEscCurrSpinner;
        /// <summary>
        /// Speech-text inputs for the same ten alerts, looked up by FindViews.
        /// </summary>
        VoiceEditText _idleUpSpeechText;
        VoiceEditText _telemRpmSpeechText;
        VoiceEditText _telemTempSpeechText;
        VoiceEditText _telemRxBattSpeechText;
        VoiceEditText _telemMainBattSpeechText;
        VoiceEditText _txBattSpeechText;
        VoiceEditText _timer1SpeechText;
        VoiceEditText _timer2SpeechText;
        VoiceEditText _timer3SpeechText;
        VoiceEditText _telemEscCurrSpeechText;
        /// <summary>
        /// Rows that hold each alert's speech text. UpdateSpeechTextVisibility shows a row only
        /// while that alert's notification is Voice.
        /// </summary>
        LinearLayout _idleUpSpeechLayout;
        LinearLayout _telemRpmSpeechLayout;
        LinearLayout _telemTempSpeechLayout;
        LinearLayout _telemRxBattSpeechLayout;
        LinearLayout _telemMainBattSpeechLayout;
        LinearLayout _txBattSpeechLayout;
        LinearLayout _timer1SpeechLayout;
        LinearLayout _timer2SpeechLayout;
        LinearLayout _timer3SpeechLayout;
        LinearLayout _telemEscCurrSpeechLayout;
        /// <summary>
        /// Eight trimmer buttons; idle-up and transmitter battery have none. A change of selection
        /// on any of them reruns UpdateSpeechTextVisibility.
        /// </summary>
        TrimmerButton _telemEscCurrTrimmerButton;
        TrimmerButton _telemRpmTrimmerButton;
        TrimmerButton _telemTempTrimmerButton;
        TrimmerButton _telemRxBattTrimmerButton;
        TrimmerButton _telemMainBattTrimmerButton;
        TrimmerButton _timer1TrimmerButton;
        TrimmerButton _timer2TrimmerButton;
        TrimmerButton _timer3TrimmerButton;
        /// <summary>
        /// Trimmer rows, shown and hidden together with the matching speech rows for the eight
        /// alerts that have a trimmer.
        /// </summary>
        LinearLayout _telemEscCurrTrimmerLayout;
        LinearLayout _telemRpmTrimmerLayout;
        LinearLayout _telemTempTrimmerLayout;
        LinearLayout _telemRxBattTrimmerLayout;
        LinearLayout _telemMainBattTrimmerLayout;
        LinearLayout _timer1TrimmerLayout;
        LinearLayout _timer2TrimmerLayout;
        LinearLayout _timer3TrimmerLayout;

        #endregion

        #region Initialization
        /// <summary>
        /// Create View
        /// </summary>
        /// <param name="inflater">Layout Inflator</param>
        /// <param name="container">View container</param>
        /// <param name="savedInstanceState">Saved state bundle</param>
        /// <returns>View object</returns>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            // The base result is not used; the fragment returns the view it inflates itself below.
            base.OnCreateView(inflater, container, savedInstanceState);

            // Inflated through the MvvmCross binding context so the layout's bindings attach to
            // this fragment's view model. No parent is passed, so the view is not attached to the
            // container here.
            MainView = this.BindingInflate(Resource.Layout.Setup_Alerts, null);
            // The setup order matters. FindViews fills the spinner, speech and trimmer fields that
            // the following calls use, and SetEditTextFilters looks up the threshold boxes that
            // GetValuesAndLabels then writes into.
            FindViews(MainView);
            SetViewVisibility(MainView);
            SetSpinnerDropDowns(MainView);
            SetTrimmerButtons(MainView);
            SetEditTextFilters(MainView);
            GetValuesAndLabels(MainView);
            // Runs after the spinners and trimmer buttons are set up, so the screen starts with
            // the speech-text and trimmer rows of the voice alerts shown.
            UpdateSpeechTextVisibility();

            // Only US imperial units change this heading, to its miles-per-hour text. Other modes
            // keep the layout's own text.
            if (ViewModel.UnitsMode == Units.ImperialUS)
            {
                MainView.FindViewById<TextView>(Resource.Id.alert_heading_title).Text = Resources.GetString(Resource.String.setup_alert_telemspeed_heading_mph);
            }


            return MainView;
        }

        /// <summary>
        /// In the Android lifecycle OnDestroyView runs before this, so the thresholds are copied a
        /// second time here, after ApplyAlertSettings has been called. The fields still point at
        /// the last inflated views.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            SetValues();
        }
        /// <summary>
        /// Writes each threshold with the float's default ToString, so 3.3 becomes "3.3". Because
        /// Android runs input filters on SetText, the range filters added just before also see this
        /// text.
        /// </summary>
        private void GetValuesAndLabels(View view)
        {
            _rpmThreshold.SetText(ViewModel.AlertSettings.Rpm.Threshold.ToString(), TextView.BufferType.Editable);
            _tempThreshold.SetText(ViewModel.AlertSettings.Temperature.Threshold.ToString(), TextView.BufferType.Editable);
            _rxThreshold.SetText(ViewModel.AlertSettings.RxVoltage.Threshold.ToString(), TextView.BufferType.Editable);
            _fpThreshold.SetText(ViewModel.AlertSettings.FlightPackVoltage.Threshold.ToString(), TextView.BufferType.Editable);
            _txThreshold.SetText(ViewModel.AlertSettings.TxVoltage.Threshold.ToString(), TextView.BufferType.Editable);
            _escCurThreshold.SetText(ViewModel.AlertSettings.EscCurrent.Threshold.ToString(), TextView.BufferType.Editable);
            // UnitsStringService returns a string resource id for the current units, and Resources
            // turns it into the heading and speed-unit text.
            view.FindViewById<Heading>(Resource.Id.heading_telemetry).Title = Resources.GetString(UnitsStringService.GetAlertsTelemetrySpeedHeading());
            view.FindViewById<TextView>(Resource.Id.txt_reportspeed).Text = Resources.GetString(UnitsStringService.GetSpeedAbbreviationLowercase());
        }

        /// <summary>
        /// Parses each box with float.TryParse and stores the value only on success. An empty or
        /// unparsable box leaves the previous threshold unchanged: "12.5" stores 12.5, while ""
        /// stores nothing. TryParse uses the current culture, so the decimal separator that parses
        /// depends on the device locale.
        /// </summary>
        private void SetValues()
        {
            // A single out variable serves all six parses; it is read only right after a parse
            // that returned true.
            float outVal;
            if (float.TryParse(_rpmThreshold.Text, out outVal))
            {
                ViewModel.AlertSettings.Rpm.Threshold = outVal;
            }
            if (float.TryParse(_tempThreshold.Text, out outVal))
            {
                ViewModel.AlertSettings.Temperature.Threshold = outVal;
            }
            if (float.TryParse(_rxThreshold.Text, out outVal))
            {
                ViewModel.AlertSettings.RxVoltage.Threshold = outVal;
            }
            if (float.TryParse(_fpThreshold.Text, out outVal))
            {
                ViewModel.AlertSettings.FlightPackVoltage.Threshold = outVal;
            }
            if (float.TryParse(_txThreshold.Text, out outVal))
            {
                ViewModel.AlertSettings.TxVoltage.Threshold = outVal;
            }
            if (float.TryParse(_escCurThreshold.Text, out outVal))
            {
                ViewModel.AlertSettings.EscCurrent.Threshold = outVal;
            }
        }

        /// <summary>
        /// Looks up the six threshold boxes and gives each one NumericRangeInputFilter with its own
        /// bounds: 0 to 65000 for rpm, -40 to 600 for temperature, 0.2 to 60 for the two voltage
        /// boxes, 3 to 3.6 for _txThreshold and 0 to 300 for ESC current.
        /// </summary>
        private void SetEditTextFilters(View view)
        {
            _rpmThreshold = view.FindViewById<EditText>(Resource.Id.edit_alert_telemrpm_threshold);
            _tempThreshold = view.FindViewById<EditText>(Resource.Id.edit_alert_telemtemp_threshold);
            _rxThreshold = view.FindViewById<EditText>(Resource.Id.edit_alert_telemrxbatt_threshold);
            _txThreshold = view.FindViewById<EditText>(Resource.Id.edit_alert_rxbatt_threshold);
            _fpThreshold = view.FindViewById<EditText>(Resource.Id.edit_alert_telemmainbatt_threshold);
            _escCurThreshold = view.FindViewById<EditText>(Resource.Id.edit_alert_escmotor_temp_threshold);
            // SetFilters replaces the box's whole filter array, so any filter the layout declared
            // for these boxes no longer applies.
            _rpmThreshold.SetFilters(new IInputFilter[] { new NumericRangeInputFilter(0, 65000) });
            _tempThreshold.SetFilters(new IInputFilter[] { new NumericRangeInputFilter(-40, 600) });
            _rxThreshold.SetFilters(new IInputFilter[] { new NumericRangeInputFilter(0.2f, 60) });
            _fpThreshold.SetFilters(new IInputFilter[] { new NumericRangeInputFilter(0.2f, 60) });
            _txThreshold.SetFilters(new IInputFilter[] { new NumericRangeInputFilter(3f, 3.6f) });
            _escCurThreshold.SetFilters(new IInputFilter[] { new NumericRangeInputFilter(0f, 300f) });
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Executed when view is destroyed
        /// </summary>
        public override void OnDestroyView()
        {
            // The edited thresholds are copied first, so they are applied with the rest. Then the
            // ViewModel's ApplyAlertSettings stops applying later changes.
            SetValues();
            ViewModel.ApplyAlertSettings();
            base.OnDestroyView();
        }

        /// <summary>
        /// Executed when View resumes
        /// </summary>
        public override void OnResume()
        {
            
            base.OnResume();
        }


        #endregion

        #region Methods

        /// <summary>
        /// Updates the visibility of the SpeechTextLayout
        /// </summary>
        protected void UpdateSpeechTextVisibility()
        {
            // A row's speech text and announce button show only while its alert speaks (Voice).
            _idleUpSpeechLayout.Visibility = VoiceOnly(ViewModel.AlertSettings.IdleUp.Notification);
            _telemRpmSpeechLayout.Visibility = VoiceOnly(ViewModel.AlertSettings.Rpm.Notification);
            _telemTempSpeechLayout.Visibility = VoiceOnly(ViewModel.AlertSettings.Temperature.Notification);
            _telemRxBattSpeechLayout.Visibility = VoiceOnly(ViewModel.AlertSettings.RxVoltage.Notification);
            _telemMainBattSpeechLayout.Visibility = VoiceOnly(ViewModel.AlertSettings.FlightPackVoltage.Notification);
            _txBattSpeechLayout.Visibility = VoiceOnly(ViewModel.AlertSettings.TxVoltage.Notification);
            _timer1SpeechLayout.Visibility = VoiceOnly(ViewModel.AlertSettings.Timer1.Notification);
            _timer2SpeechLayout.Visibility = VoiceOnly(ViewModel.AlertSettings.Timer2.Notification);
            _timer3SpeechLayout.Visibility = VoiceOnly(ViewModel.AlertSettings.Timer3.Notification);
            _telemEscCurrSpeechLayout.Visibility = VoiceOnly(ViewModel.AlertSettings.EscCurrent.Notification);
            // The trimmer rows follow the same Voice-only rule as the speech rows above, but only
            // eight alerts have one: idle-up and transmitter battery are not included.
            _telemEscCurrTrimmerLayout.Visibility = VoiceOnly(ViewModel.AlertSettings.EscCurrent.Notification);
            _telemRpmTrimmerLayout.Visibility = VoiceOnly(ViewModel.AlertSettings.Rpm.Notification);
            _telemTempTrimmerLayout.Visibility = VoiceOnly(ViewModel.AlertSettings.Temperature.Notification);
            _telemRxBattTrimmerLayout.Visibility = VoiceOnly(ViewModel.AlertSettings.RxVoltage.Notification);
            _telemMainBattTrimmerLayout.Visibility = VoiceOnly(ViewModel.AlertSettings.FlightPackVoltage.Notification);
            _timer1TrimmerLayout.Visibility = VoiceOnly(ViewModel.AlertSettings.Timer1.Notification);
            _timer2TrimmerLayout.Visibility = VoiceOnly(ViewModel.AlertSettings.Timer2.Notification);
            _timer3TrimmerLayout.Visibility = VoiceOnly(ViewModel.AlertSettings.Timer3.Notification);
        }

        /// <summary>
        /// Any value other than Voice gives Gone, which removes the row from the layout rather than
        /// leaving a blank gap as Invisible would.
        /// </summary>
        private static ViewStates VoiceOnly(AlertNotificationType notification)
        {
            return notification == AlertNotificationType.Voice ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// Each handler ignores which trimmer was chosen and recomputes every row from the stored
        /// notification settings. The handlers are added to the buttons found for the current view
        /// each time it is created.
        /// </summary>
        private void SetTrimmerButtons(View view)
        {

            _telemEscCurrTrimmerButton.SelectedTrimmerChanged += (s, e) => { UpdateSpeechTextVisibility(); };
            _telemRpmTrimmerButton.SelectedTrimmerChanged += (s, e) => { UpdateSpeechTextVisibility(); };
            _telemTempTrimmerButton.SelectedTrimmerChanged += (s, e) => { UpdateSpeechTextVisibility(); };
            _telemRxBattTrimmerButton.SelectedTrimmerChanged += (s, e) => { UpdateSpeechTextVisibility(); };
            _telemMainBattTrimmerButton.SelectedTrimmerChanged += (s, e) => { UpdateSpeechTextVisibility(); };
            _timer1TrimmerButton.SelectedTrimmerChanged += (s, e) => { UpdateSpeechTextVisibility(); };
            _timer2TrimmerButton.SelectedTrimmerChanged += (s, e) => { UpdateSpeechTextVisibility(); };
            _timer3TrimmerButton.SelectedTrimmerChanged += (s, e) => { UpdateSpeechTextVisibility(); };
        }
        /// <summary>
        /// The enum's integer value serves as the spinner position in both directions. The initial
        /// index is the notification cast to int, and StoreNotification casts the chosen position
        /// back, so the entries of alert_settings_notifications must follow the enum's numeric
        /// order. A notification whose value is 2 opens on the third entry.
        /// </summary>
        private void SetSpinnerDropDowns(View view)
        {
            SetSpinnerAdapter(_idleUpSpinner, Resource.Array.alert_settings_notifications, (int) ViewModel.AlertSettings.IdleUp.Notification, StoreNotification(n => ViewModel.AlertSettings.IdleUp.Notification = n));
            SetSpinnerAdapter(_telemRpmSpinner, Resource.Array.alert_settings_notifications, (int) ViewModel.AlertSettings.Rpm.Notification, StoreNotification(n => ViewModel.AlertSettings.Rpm.Notification = n));
            SetSpinnerAdapter(_telemTempSpinner, Resource.Array.alert_settings_notifications, (int) ViewModel.AlertSettings.Temperature.Notification, StoreNotification(n => ViewModel.AlertSettings.Temperature.Notification = n));
            SetSpinnerAdapter(_telemRxBattSpinner, Resource.Array.alert_settings_notifications, (int) ViewModel.AlertSettings.RxVoltage.Notification, StoreNotification(n => ViewModel.AlertSettings.RxVoltage.Notification = n));
            SetSpinnerAdapter(_telemMainBattSpinner, Resource.Array.alert_settings_notifications, (int) ViewModel.AlertSettings.FlightPackVoltage.Notification, StoreNotification(n => ViewModel.AlertSettings.FlightPackVoltage.Notification = n));
            SetSpinnerAdapter(_txBattSpinner, Resource.Array.alert_settings_notifications, (int) ViewModel.AlertSettings.TxVoltage.Notification, StoreNotification(n => ViewModel.AlertSettings.TxVoltage.Notification = n));
            SetSpinnerAdapter(_timer1Spinner, Resource.Array.alert_settings_notifications, (int) ViewModel.AlertSettings.Timer1.Notification, StoreNotification(n => ViewModel.AlertSettings.Timer1.Notification = n));
            SetSpinnerAdapter(_timer2Spinner, Resource.Array.alert_settings_notifications, (int) ViewModel.AlertSettings.Timer2.Notification, StoreNotification(n => ViewModel.AlertSettings.Timer2.Notification = n));
            SetSpinnerAdapter(_timer3Spinner, Resource.Array.alert_settings_notifications, (int) ViewModel.AlertSettings.Timer3.Notification, StoreNotification(n => ViewModel.AlertSettings.Timer3.Notification = n));
            SetSpinnerAdapter(_telemEscCurrSpinner, Resource.Array.alert_settings_notifications, (int) ViewModel.AlertSettings.EscCurrent.Notification, StoreNotification(n => ViewModel.AlertSettings.EscCurrent.Notification = n));
        }

        /// <summary>
        /// The handler of an alert's list: the chosen notification is the alert's, and the speech
        /// rows follow it.
        /// </summary>
        private EventHandler<AdapterView.ItemSelectedEventArgs> StoreNotification(Action<AlertNotificationType> store) => (s, e) =>
        {
            // The position maps directly to the enum member with that numeric value.
            store((AlertNotificationType) e.Position);
            // Runs after the store because UpdateSpeechTextVisibility reads the notifications from
            // the settings, not from the spinners.
            UpdateSpeechTextVisibility();
        };

        /// <summary>
        /// Builds an adapter from a string-array resource, selects initItemIndex, then attaches
        /// onItemSelect. The selection is reported once the spinner is laid out, so the handler
        /// also gets the initial item.
        /// </summary>
        private void SetSpinnerAdapter(Spinner spinner, int arrayId, int initItemIndex, EventHandler<AdapterView.ItemSelectedEventArgs> onItemSelect)
        {
            // spinner_item styles the closed spinner and spinner_item_dropdown styles the open
            // list.
            var adapter = ArrayAdapter.CreateFromResource(spinner.Context, arrayId, Resource.Layout.spinner_item);
            adapter.SetDropDownViewResource(Resource.Layout.spinner_item_dropdown);
            spinner.Adapter = adapter;
            // The selection is made before the handler is attached, so this call does not run it.
            // The initial item reaches the handler only through the later report, which stores the
            // same value again.
            spinner.SetSelection(initItemIndex);
            spinner.ItemSelected += onItemSelect;
        }

        /// <summary>
        /// Forces six alert rows visible whatever the layout declares: the layouts with ids
        /// alert_telemrxbatt_layout, alert_telemrpm_layout, alert_telemescmotortemp_layout,
        /// alert_telemratedoutput_layout, alert_telemattitude_layout and alert_tx_layout. Each
        /// chained assignment gives every target in the chain ViewStates.Visible.
        /// </summary>
        private void SetViewVisibility(View view)
        {
            var alertTelemescmotortempLayout = view.FindViewById<LinearLayout>(Resource.Id.alert_telemescmotortemp_layout);
            var alertTelemratedoutputLayout = view.FindViewById<LinearLayout>(Resource.Id.alert_telemratedoutput_layout);
            var alertTelemattitudeLayout = view.FindViewById<LinearLayout>(Resource.Id.alert_telemattitude_layout);

            view.FindViewById<LinearLayout>(Resource.Id.alert_telemrxbatt_layout).Visibility = view.FindViewById<LinearLayout>(Resource.Id.alert_telemrpm_layout).Visibility = ViewStates.Visible;
            alertTelemescmotortempLayout.Visibility = alertTelemratedoutputLayout.Visibility = alertTelemattitudeLayout.Visibility = ViewStates.Visible;
            view.FindViewById<LinearLayout>(Resource.Id.alert_tx_layout).Visibility = ViewStates.Visible;
        }
        #endregion



        /// <summary>
        /// Looks up the spinners, speech-text boxes, speech rows, trimmer buttons and trimmer rows
        /// by id into fields. FindViewById yields null for an id absent from the layout, and a
        /// later setup call would then throw on that field.
        /// </summary>
        private void FindViews(View view)
        {
            _idleUpSpinner = view.FindViewById<Spinner>(Resource.Id.spinner_idleup);
            _telemRpmSpinner = view.FindViewById<Spinner>(Resource.Id.spinner_telemrpm);
            _telemTempSpinner = view.FindViewById<Spinner>(Resource.Id.spinner_telemtemp);
            _telemRxBattSpinner = view.FindViewById<Spinner>(Resource.Id.spinner_telemrxbatt);
            _telemMainBattSpinner = view.FindViewById<Spinner>(Resource.Id.spinner_telemmainpack);
            _txBattSpinner = view.FindViewById<Spinner>(Resource.Id.spinner_txbatt);
            _timer1Spinner = view.FindViewById<Spinner>(Resource.Id.spinner_timer1);
            _timer2Spinner = view.FindViewById<Spinner>(Resource.Id.spinner_timer2);
            _timer3Spinner = view.FindViewById<Spinner>(Resource.Id.spinner_timer3);
            _telemEscCurrSpinner = view.FindViewById<Spinner>(Resource.Id.spinner_telemescmotortemp);
            _idleUpSpeechText = view.FindViewById<VoiceEditText>(Resource.Id.edit_idleup_speechtext);
            _telemRpmSpeechText = view.FindViewById<VoiceEditText>(Resource.Id.edit_telemrpm_speechtext);
            _telemTempSpeechText = view.FindViewById<VoiceEditText>(Resource.Id.edit_telemtemp_speechtext);
            _telemRxBattSpeechText = view.FindViewById<VoiceEditText>(Resource.Id.edit_telemrxbatt_speechtext);
            _telemMainBattSpeechText = view.FindViewById<VoiceEditText>(Resource.Id.edit_telemmainbatt_speechtext);
            _txBattSpeechText = view.FindViewById<VoiceEditText>(Resource.Id.edit_txbatt_speechtext);
            _timer1SpeechText = view.FindViewById<VoiceEditText>(Resource.Id.edit_timer1_speechtext);
            _timer2SpeechText = view.FindViewById<VoiceEditText>(Resource.Id.edit_timer2_speechtext);
            _timer3SpeechText = view.FindViewById<VoiceEditText>(Resource.Id.edit_timer3_speechtext);
            _telemEscCurrSpeechText = view.FindViewById<VoiceEditText>(Resource.Id.edit_telemescmotortemp_speechtext);
            _idleUpSpeechLayout = view.FindViewById<LinearLayout>(Resource.Id.layout_idleup_speechtext);
            _telemRpmSpeechLayout = view.FindViewById<LinearLayout>(Resource.Id.layout_telem_rpm_speechtext);
            _telemTempSpeechLayout = view.FindViewById<LinearLayout>(Resource.Id.layout_telemtemp_speechtext);
            _telemRxBattSpeechLayout = view.FindViewById<LinearLayout>(Resource.Id.layout_telemrxbatt_speechtext);
            _telemMainBattSpeechLayout = view.FindViewById<LinearLayout>(Resource.Id.layout_telemmainbatt_speechtext);
            _txBattSpeechLayout = view.FindViewById<LinearLayout>(Resource.Id.layout_txbatt_speechtext);
            _timer1SpeechLayout = view.FindViewById<LinearLayout>(Resource.Id.layout_timer1_speechtext);
            _timer2SpeechLayout = view.FindViewById<LinearLayout>(Resource.Id.layout_timer2_speechtext);
            _timer3SpeechLayout = view.FindViewById<LinearLayout>(Resource.Id.layout_timer3_speechtext);
            _telemEscCurrSpeechLayout = view.FindViewById<LinearLayout>(Resource.Id.layout_telemescmotortemp_speechtext);
            // The ESC current trimmer button and its row use the telemescmotortemp ids, the same
            // ids family as the ESC current spinner and speech row.
            _telemEscCurrTrimmerButton = view.FindViewById<TrimmerButton>(Resource.Id.telemescmotortemp_trimmerbutton);
            _telemRpmTrimmerButton = view.FindViewById<TrimmerButton>(Resource.Id.telemrpm_trimmerbutton);
            _telemTempTrimmerButton = view.FindViewById<TrimmerButton>(Resource.Id.telemtemp_trimmerbutton);
            _telemRxBattTrimmerButton = view.FindViewById<TrimmerButton>(Resource.Id.telemrxbatt_trimmerbutton);
            _telemMainBattTrimmerButton = view.FindViewById<TrimmerButton>(Resource.Id.telemmainbatt_trimmerbutton);
            _timer1TrimmerButton = view.FindViewById<TrimmerButton>(Resource.Id.timer1_trimmerbutton);
            _timer2TrimmerButton = view.FindViewById<TrimmerButton>(Resource.Id.timer2_trimmerbutton);
            _timer3TrimmerButton = view.FindViewById<TrimmerButton>(Resource.Id.timer3_trimmerbutton);
            _telemEscCurrTrimmerLayout = view.FindViewById<LinearLayout>(Resource.Id.telemescmotortemp_trimmerlayout);
            _telemRpmTrimmerLayout = view.FindViewById<LinearLayout>(Resource.Id.telemrpm_trimmerlayout);
            _telemTempTrimmerLayout = view.FindViewById<LinearLayout>(Resource.Id.telemtemp_trimmerlayout);
            _telemRxBattTrimmerLayout = view.FindViewById<LinearLayout>(Resource.Id.telemrxbatt_trimmerlayout);
            _telemMainBattTrimmerLayout = view.FindViewById<LinearLayout>(Resource.Id.telemmainbatt_trimmerlayout);
            // The timer trimmer fields take the alert_timer1 to alert_timer3 layout ids rather
            // than a trimmer-specific id, so UpdateSpeechTextVisibility shows and hides those
            // whole layouts.
            _timer1TrimmerLayout = view.FindViewById<LinearLayout>(Resource.Id.alert_timer1_layout);
            _timer2TrimmerLayout = view.FindViewById<LinearLayout>(Resource.Id.alert_timer2_layout);
            _timer3TrimmerLayout = view.FindViewById<LinearLayout>(Resource.Id.alert_timer3_layout);
        }
    }
}
