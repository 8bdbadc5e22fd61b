/*
 * Edits the durations of three timers as minutes and seconds text fields, and offers confirmed
 * resets of the total and model drive times. OnCreateView wires the two reset buttons and fills
 * each minutes/seconds pair from Timer1Settings to Timer3Settings. It also resolves the
 * TimerManager that the reset actions use. Leaving either field of a pair normalizes that pair
 * through ClampTimeInputs. OnStop normalizes again and writes each pair back to its settings as a
 * TimeSpan, with array indexes 0, 1 and 2 tying each pair to its timer.
 */
using System;
using Android.OS;
using Android.Views;
using PritaRen.Core.ViewModels;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.FullFragging.Fragments;
using Android.Widget;
using MvvmCross.Droid.Shared.Attributes;
using PritaRen.UI.Common;
using MvvmCross.Platform;
using PritaRen.Core.Services;
using PritaRen.UI.Dialogs;
using Android.App;
using Android.Text;

namespace PritaRen.UI.Fragments
{
    [MvxFragment(typeof(MainViewModel), Resource.Id.content_frame)]
    [Android.Runtime.Register("pritaren.ui.fragments.SetupTimersFragment")]
    public class SetupTimersFragment : PritaRenFragmentBase<SetupTimersViewModel>
    {
        // VIEWS
        private EditText[] _editMinutes = new EditText[3];
        private EditText[] _editSeconds = new EditText[3];
        private TimerManager _timerManager;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            MainView = this.BindingInflate(Resource.Layout.fragment_setup_timers, null);
            WireConfirmButtonEvents(MainView);
            InitializeTimeTextInputs(MainView);
            _timerManager = Mvx.Resolve<TimerManager>();
            return MainView;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
        }

        #region Initlization

        // Setup minute/second fields
        private void InitializeTimeTextInputs(View view)
        {
            InitializeTimeTextInput(view, 0, Resource.Id.scanparams_timer1_minutes, Resource.Id.scanparams_timer1_seconds, ViewModel.Settings.CurrentModel.Timer1Settings);
            InitializeTimeTextInput(view, 1, Resource.Id.scanparams_timer2_minutes, Resource.Id.scanparams_timer2_seconds, ViewModel.Settings.CurrentModel.Timer2Settings);
            InitializeTimeTextInput(view, 2, Resource.Id.scanparams_timer3_minutes, Resource.Id.scanparams_timer3_seconds, ViewModel.Settings.CurrentModel.Timer3Settings);
        }

        private void InitializeTimeTextInput(View view, int index, int minutesId, int secondsId, Core.Models.TimerSettings setting)
        {
            // Minutes
            _editMinutes[index] = view.FindViewById<EditText>(minutesId);
            // Minutes are whole total minutes, so hours fold in and fractions drop: 1 h 5 min 30.5
            // s gives 65, and the seconds field gets the Seconds component, 30.
            int mins = (int)(setting.Duration.TotalSeconds / 60);
            _editMinutes[index].SetText(mins.ToString(), TextView.BufferType.Normal);
            // The handler captures the index parameter, so each pair's handlers normalize only
            // their own two fields.
            _editMinutes[index].FocusChange += (s, e) =>
            {
                if (!e.HasFocus)
                {
                    ClampTimeInputs(_editMinutes[index], _editSeconds[index]);
                }
            };
            // The filters are created with ranges 0 to 599 for minutes and 0 to 59 for seconds,
            // matching the 599 cap in ClampTimeInputs.
            _editMinutes[index].SetFilters(
                new IInputFilter[] { new NumericRangeInputFilter(0, 599) });
            // Seconds
            _editSeconds[index] = view.FindViewById<EditText>(secondsId);
            _editSeconds[index].SetText(setting.Duration.Seconds.ToString(), TextView.BufferType.Normal);
            _editSeconds[index].FocusChange += (s, e) =>
            {
                if (!e.HasFocus)
                {
                    ClampTimeInputs(_editMinutes[index], _editSeconds[index]);
                }
            };
            _editSeconds[index].SetFilters(
               new IInputFilter[] { new NumericRangeInputFilter(0, 59) });
        }

        // Carry surplus seconds into the minutes field and limit the minutes
        private void ClampTimeInputs(EditText minutesEdit, EditText secondsEdit)
        {
            int seconds = 0;
            // An empty or non-numeric seconds field counts as 0.
            if (!Int32.TryParse(secondsEdit.Text, out seconds))
            {
                seconds = 0;
            }
            int mins = 0;
            // If minutes does not parse, neither field is changed.
            if (!Int32.TryParse(minutesEdit.Text, out mins))
            {
                return;
            }
            // Example: 2 minutes and 75 seconds make 195 seconds, giving 3 minutes and 15 seconds.
            // Past the cap, 599 minutes and 75 seconds give 599 and 15, and the surplus minute is
            // dropped.
            seconds += mins * 60;
            mins = Math.Min(599, seconds / 60);
            seconds %= 60;
            secondsEdit.SetText(seconds.ToString(), TextView.BufferType.Normal);
            minutesEdit.SetText(mins.ToString(), TextView.BufferType.Normal);
        }


        // Buttons
        private void WireConfirmButtonEvents(View view)
        {
            Button reset = view.FindViewById<Button>(Resource.Id.setup_timers_confirm_resettotaltimer);
            reset.Click += (s, e) =>
            {
                // Each button only opens a confirmation; the TimerManager call runs only on Ok.
                HandleConfirmButtonClicked(Resource.String.title_confirm_totaltimerreset, () => { _timerManager.ResetTotalDriveTime(); });
            };

            Button resetmodel = view.FindViewById<Button>(Resource.Id.setup_timers_confirm_resetmodeltimer);
            resetmodel.Click += (s, e) =>
            {
                HandleConfirmButtonClicked(Resource.String.title_confirm_modeltimerreset, () => { _timerManager.ResetModelDriveTime(); });
            };
        }

        #endregion

        #region Lifecycle
        public override void OnStop()
        {
            // Runs before base.OnStop, so every stop saves all three pairs into the current
            // model's timer settings.
            ParseTimeTextInputs(0, ViewModel.Settings.CurrentModel.Timer1Settings);
            ParseTimeTextInputs(1, ViewModel.Settings.CurrentModel.Timer2Settings);
            ParseTimeTextInputs(2, ViewModel.Settings.CurrentModel.Timer3Settings);
            base.OnStop();
        }

        private void ParseTimeTextInputs(int editIndex, Core.Models.TimerSettings settings)
        {
            // After normalizing, a parseable minutes field holds at most 599 and the seconds field
            // 0 to 59.
            ClampTimeInputs(_editMinutes[editIndex], _editSeconds[editIndex]);
            var defaultVal = settings.Duration;
            int mins = 0, seconds = 0;
            // A field that still does not parse, e.g. empty minutes, keeps the stored value: whole
            // TotalMinutes, or the Seconds component.
            if (!Int32.TryParse(_editMinutes[editIndex].Text, out mins))
            {
                mins = (int)defaultVal.TotalMinutes;
            }
            if (!Int32.TryParse(_editSeconds[editIndex].Text, out seconds))
            {
                seconds = defaultVal.Seconds;
            }
            // Hours are passed as 0 and minutes can reach 599, so the largest stored duration is 9
            // h 59 min 59 s.
            settings.Duration = new System.TimeSpan(0, mins, seconds);
        }
        #endregion


        #region Events
        private void HandleConfirmButtonClicked(int messageId, System.Action action)
        {
            var dialog = new DialogYesNoFragment()
            {
                Message = messageId,
                YesButtonText = Resource.String.common_msg_yes,
                NoButtonText = Resource.String.common_msg_no
            };
            // Cancel, or any result other than Ok, leaves the timers unchanged.
            dialog.Dismissed += (DialogResultEventArgs x) => 
            {
                if (x.Result == DialogResult.Ok)
                {
                    action();
                }
            };
            dialog.Show(FragmentManager, "ConfirmationDialog");
        }
        #endregion
    }
}
