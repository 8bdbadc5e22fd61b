/*
 * Edits one mix on an Android screen: it inflates a bound layout, caches its widgets, attaches
 * handlers, fills the two group spinners and the drive-mode switches, then sets the initial panel
 * visibility from the current Mix values. After that, it keeps the trimmer-behaviour radios in
 * step with the Mix by listening to its PropertyChanged events until the view is destroyed. The
 * radios for source type and activation type show and hide their related panels. Moving away from
 * the input or button option tells TrimmerManager to release the trimmer assigned to that use.
 * Deleting the mix needs confirmation through a yes/no dialog.
 */
using System;
using System.ComponentModel;
using System.Linq;

using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Shared.Attributes;
using MvvmCross.Platform;

using PritaRen.Core.Models;
using PritaRen.Core.Services;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Common;
using PritaRen.UI.Dialogs;
using PritaRen.UI.Views;

namespace PritaRen.UI.Fragments
{
    [MvxFragment(typeof(MainViewModel), Resource.Id.content_frame, false)]
    [Register("pritaren.ui.fragments.SetupEditMixFragment")]
    public class SetupEditMixFragment : PritaRenFragmentBase<SetupEditMixViewModel>
    {
        LinearLayout _inputGroup;
        LinearLayout _groupGroup;
        LinearLayout _mixActBtnGroup;
        LinearLayout _mixActDmGroup;

        RadioButton _sourceTypeRadio;
        RadioButton _actTypeAlwaysRadio;
        RadioButton _actTypeButtonRadio;
        RadioButton _actTypeDmRadio;
        RadioButton _radio2pos;
        RadioButton _radio3pos;
        RadioButton _radioLinear;
        RadioButton _radioMomentary;
        RadioButton _radioToggle;

        Spinner _srcGroupSpinner;
        Spinner _targetGroupSpinner;

        RadioGroup _radioGroup;
        Views.Slider _trimSteps;

        Button _deleteBtn;
        TrimmerManager _trimmerMgr;
        /// <summary>
        /// Re-entrancy flag for UpdateViewVisibility: while it is set, nested calls return at once.
        /// This covers a change notification raised while that method is changing radio checks.
        /// </summary>
        bool _ignoreUpdates;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // The order below matters: widgets must be found before handlers are attached and
            // before lists are filled. The defaults and visibility are applied last, so they see
            // wired, populated views.
            MainView = this.BindingInflate(Resource.Layout.Setup_Edit_Mix, null);
            _trimmerMgr = Mvx.Resolve<TrimmerManager>();
            FindViews();
            WireEvents();
            PopulateElements();
            InitializeDefaults();
            // Sets the first state from the model, because the PropertyChanged subscription below
            // only reacts to later changes.
            UpdateViewVisibility(ViewModel.Mix.InputOtfButton, ViewModel.Mix.TrimmerType);

            // Each OnCreateView adds one subscription and OnDestroyView removes it, so a destroyed
            // view stops reacting to the shared Mix.
            ViewModel.Mix.PropertyChanged += HandleMixSettingsChanged;

            return MainView;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // Detaches from the Mix, which outlives this view, so later Mix changes do not reach
            // this fragment once its view is destroyed.
            ViewModel.Mix.PropertyChanged -= HandleMixSettingsChanged;
        }

        private void InitializeDefaults()
        {
            // Passing false means opening the screen never unassigns the mix input; only a user
            // change of the source radio does that.
            UpdateGroupVisibility(false);
            // Unlike the source group, this call also runs the activation-button unassign at
            // startup whenever the button activation radio is not checked.
            UpdateButtonActivationGroupVisibility();
        }

        private void FindViews()
        {
            _sourceTypeRadio = MainView.FindViewById<RadioButton>(Resource.Id.mix_source_type_rb);
            _actTypeAlwaysRadio = MainView.FindViewById<RadioButton>(Resource.Id.mix_activation_type_always_rb);
            _actTypeButtonRadio = MainView.FindViewById<RadioButton>(Resource.Id.mix_activation_type_button_rb);
            _actTypeDmRadio = MainView.FindViewById<RadioButton>(Resource.Id.mix_activation_type_dm_rb);

            _inputGroup = MainView.FindViewById<LinearLayout>(Resource.Id.mix_input_group);
            _groupGroup = MainView.FindViewById<LinearLayout>(Resource.Id.mix_group_group);

            _mixActBtnGroup = MainView.FindViewById<LinearLayout>(Resource.Id.mix_act_btn_group);
            _mixActDmGroup = MainView.FindViewById<LinearLayout>(Resource.Id.mix_act_dm_group);

            _srcGroupSpinner = MainView.FindViewById<Spinner>(Resource.Id.mix_source_group_spinner);
            _targetGroupSpinner = MainView.FindViewById<Spinner>(Resource.Id.mix_target_group_spinner);
            _deleteBtn = MainView.FindViewById<Button>(Resource.Id.delete_btn);

            _radio2pos = MainView.FindViewById<RadioButton>(Resource.Id.radios_2_pos);
            _radio3pos = MainView.FindViewById<RadioButton>(Resource.Id.radios_3_pos);
            _radioLinear = MainView.FindViewById<RadioButton>(Resource.Id.radios_lin);
            _radioToggle = MainView.FindViewById<RadioButton>(Resource.Id.radios_toggle);
            _radioMomentary = MainView.FindViewById<RadioButton>(Resource.Id.radios_momentary);

            _radioGroup = MainView.FindViewById<RadioGroup>(Resource.Id.trimmer_radio_btn_group);
            _trimSteps = MainView.FindViewById<Views.Slider>(Resource.Id.trimmer_trim_steps);
        }

        private void HandleMixSettingsChanged(object sender, PropertyChangedEventArgs e)
        {
            // The property names are matched by substring, not by equality, so any name that
            // contains either member name triggers a refresh.
            if (!e.PropertyName.Contains(nameof(Mix.InputOtfButton)) &&
                !e.PropertyName.Contains(nameof(Mix.TrimmerType)))
            {
                return;
            }

            UpdateViewVisibility(ViewModel.Mix.InputOtfButton, ViewModel.Mix.TrimmerType);
        }

        private void UpdateViewVisibility(Trimmer trimmer, TrimmerBehavior behavior)
        {
            if (_ignoreUpdates)
            {
                return;
            }

            // The flag stays set until the end of the method, so any Checked change made below
            // cannot start a second pass.
            _ignoreUpdates = true;

            // There are three cases. A trimmer input shows the 2-position, 3-position and linear
            // choices. A button input shows toggle and momentary. Any other input hides the whole
            // radio group, and its checked state is left as it was.
            if (TrimmerHelper.IsTrimmer(trimmer))
            {
                _radioGroup.Visibility = ViewStates.Visible;
                TurnOnTrimmerSettings(behavior);
            }
            else if (TrimmerHelper.IsButton(trimmer))
            {
                _radioGroup.Visibility = ViewStates.Visible;
                TurnOnButtonSettings();
            }
            else
            {
                _radioGroup.Visibility = ViewStates.Gone;
            }

            _ignoreUpdates = false;
        }

        private void TurnOnButtonSettings()
        {
            _trimSteps.Visibility = ViewStates.Gone;
            _radio2pos.Visibility = _radio3pos.Visibility = _radioLinear.Visibility = ViewStates.Gone;
            _radioToggle.Visibility = _radioMomentary.Visibility = ViewStates.Visible;

            // Check for out-of-behavior selections.
            if (_radio2pos.Checked || _radio3pos.Checked || _radioLinear.Checked)
            {
                // Toggle is the fallback for buttons. For example, if the input changes from a
                // trimmer set to 3-position to a button, the hidden 3-position radio is replaced
                // by a checked Toggle.
                _radioToggle.Checked = true;
            }

        }
        private void TurnOnTrimmerSettings(TrimmerBehavior behavior)
        {
            // Enable/disable view according to the trimmer type.
            if (behavior == TrimmerBehavior.ThreePosition)
            {
                // The trim-steps slider only applies to three-position trimmers; every other
                // behaviour hides it.
                _trimSteps.Visibility = ViewStates.Visible;
            }
            else
            {
                _trimSteps.Visibility = ViewStates.Gone;
            }

            _radio2pos.Visibility = _radio3pos.Visibility = _radioLinear.Visibility = ViewStates.Visible;
            _radioToggle.Visibility = _radioMomentary.Visibility = ViewStates.Gone;

            // Check for out-of-behavior selections.
            if (_radioToggle.Checked || _radioMomentary.Checked)
            {
                // The matching fallback for trimmers: a toggle or momentary choice left over from
                // a button input becomes 2-position.
                _radio2pos.Checked = true;
            }
        }

        /// <summary>
        /// The source-type handler passes true, so a user change of the source radio may unassign
        /// the mix input. The activation handlers re-read all three activation radios on each
        /// event.
        /// </summary>
        private void WireEvents()
        {
            // Source & activation group actions.
            _sourceTypeRadio.CheckedChange += (s, e) => UpdateGroupVisibility(true);
            // CheckedChange fires for the radio that is unchecked as well as for the one that is
            // checked. A single switch of activation type therefore runs the update twice, and
            // both runs read the same final states.
            _actTypeAlwaysRadio.CheckedChange += (s, e) => UpdateButtonActivationGroupVisibility();
            _actTypeButtonRadio.CheckedChange += (s, e) => UpdateButtonActivationGroupVisibility();
            _actTypeDmRadio.CheckedChange += (s, e) => UpdateButtonActivationGroupVisibility();

            _deleteBtn.Click += (s, e) =>
            {
                var yesNoDialog = new DialogYesNoFragment
                {
                    Message = Resource.String.confirm_mix_delete,
                    YesButtonText = Resource.String.dialog_exit,
                    NoButtonText = Resource.String.dialog_edit,
                };

                yesNoDialog.Dismissed += (x) =>
                {
                    // Only an Ok result deletes the mix. The decor-view visibility is reset
                    // whether or not the user confirmed.
                    if (x.Result == DialogResult.Ok)
                    {
                        ViewModel.DeleteMix();
                    }
                    UIVisibilityChangeHelper.SetDecorViewVisibility(Activity, false);
                };

                yesNoDialog.Show(FragmentManager, "SettingsDialog");
            };
        }

        private void UpdateButtonActivationGroupVisibility()
        {
            // Display the desired activation group.
            if (_actTypeDmRadio.Checked)
            {
                // Show drive modes.
                _mixActBtnGroup.Visibility = ViewStates.Gone;
                _mixActDmGroup.Visibility = ViewStates.Visible;
            }
            else if (_actTypeButtonRadio.Checked)
            {
                // Show button.
                _mixActBtnGroup.Visibility = ViewStates.Visible;
                _mixActDmGroup.Visibility = ViewStates.Gone;
            }
            else
            {
                // Show neither.
                _mixActBtnGroup.Visibility = _mixActDmGroup.Visibility = ViewStates.Gone;
            }

            // Unassign the activation button from the model when the activation type is changed to something else
            if (!_actTypeButtonRadio.Checked)
            {
                // This runs on every activation radio event in which the button type is not
                // checked, so the assignment for MixActivation is released as soon as another
                // activation type is chosen.
                _trimmerMgr.UnassignTrimmer(ViewModel.Mix.ActivationOtfButton, TrimmerUse.MixActivation);
            }
        }

        private void UpdateGroupVisibility(bool isOnClick)
        {
            // Display the desired source group.
            _inputGroup.Visibility = _sourceTypeRadio.Checked ? ViewStates.Gone : ViewStates.Visible;
            // The two panels are mutually exclusive: when the source-type radio is checked, the
            // channel-group spinner shows; otherwise, the input panel shows.
            _groupGroup.Visibility = _sourceTypeRadio.Checked ? ViewStates.Visible : ViewStates.Gone;

            // Unassign the mix input from the model when the source type is changed to something else
            if (_inputGroup.Visibility == ViewStates.Gone && isOnClick)
            {
                // The mix input is released only when its panel has just been hidden by a user
                // change; the call from InitializeDefaults passes false and skips this.
                _trimmerMgr.UnassignTrimmer(ViewModel.Mix.InputOtfButton, TrimmerUse.MixInput);
            }
        }

        private Switch CreateSwitch()
        {
            Switch sw = new Switch(MainView.Context);
            LinearLayout.LayoutParams layoutParams =
                new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, 40);
            layoutParams.SetMargins(20, 0, 20, 0);

            sw.LayoutParameters = layoutParams;
            sw.SetSwitchTextAppearance(MainView.Context, Resource.Style.PritaRenText_Switch);

            sw.SetThumbResource(Resource.Drawable.switch_thumb);
            sw.SetTrackResource(Resource.Drawable.switch_track);
            sw.TextOn = MainView.Context.GetString(Resource.String.switch_on);
            sw.TextOff = MainView.Context.GetString(Resource.String.switch_off);

            return sw;
        }
        private TextView CreateTextView(string name, bool isFirst = false)
        {
            TextView textView = new TextView(MainView.Context, null, Resource.Style.PritaRenText_Info, Resource.Style.PritaRenText_Info);
            LinearLayout.LayoutParams layoutParams =
                new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent);

            // Labels get a left margin of 52 and a top gap of 10, or no top gap when isFirst is
            // true.
            layoutParams.SetMargins(52, isFirst ? 0 : 10, 20, 0);

            textView.LayoutParameters = layoutParams;
            textView.SetText(name, TextView.BufferType.Normal);

            return textView;
        }

        private System.Collections.Generic.List<string> GetGroupNames()
        {
            var items = new System.Collections.Generic.List<string>();
            // The list is sized to the auxiliary features plus two fixed entries, so every index
            // can be written directly. For example, 3 auxiliary features give 5 empty slots before
            // filling.
            items.AddRange(Enumerable.Repeat(string.Empty, ViewModel.CurrentModel.AuxFeaturesSetup.Count + 2));
            var stringSvc = Mvx.Resolve<ModelFeatureStringService>();
            items[Model.STEERING_CHANNEL] = MainView.Context.GetString(Resource.String.groups_steering);
            // Steering and throttle take the slots given by the Model channel constants, and the
            // throttle label is formatted by the feature string service.
            items[Model.THROTTLE_CHANNEL] = stringSvc.FormatBrakeString(Resource.String.groups_throttle);

            for (int i = 0; i < ViewModel.AuxFeatureCount; i++)
            {
                // Auxiliary names start at index 2, after the two fixed groups. A spinner position
                // therefore maps straight to a group number.
                items[i + 2] = ViewModel.GetAuxFeatureName(i);
            }

            return items;
        }

        private void PopulateElements()
        {
            var items = GetGroupNames();
            PopulateGroupSpinner(items, ViewModel.Mix.SourceChannelGroup, _srcGroupSpinner, (s, e) =>
            {
                // The spinner position is stored as the group number unchanged, so the order of
                // the names list defines the stored values.
                ViewModel.Mix.SourceChannelGroup = _srcGroupSpinner.SelectedItemPosition;
            });
            PopulateGroupSpinner(items, ViewModel.Mix.TargetChannelGroup, _targetGroupSpinner, (s, e) =>
            {
                ViewModel.Mix.TargetChannelGroup = _targetGroupSpinner.SelectedItemPosition;
            });

            // The same names list is shared by both spinners, so source and target use identical
            // group numbering.
            PopulateDriveModes();
        }

        private void PopulateDriveModes()
        {
            for (int i = 0; i < ViewModel.DriveModeCount; i++)
            {
                string modeName = ViewModel.GetDriveModeName(i);
                // modeId is declared inside the loop, so each switch handler captures its own id.
                byte modeId = ViewModel.GetDriveModeId(i);

                // Add name.
                TextView driveModeTextView = CreateTextView(modeName);
                _mixActDmGroup.AddView(driveModeTextView);

                // Add switch.
                Switch sw = CreateSwitch();
                // The handler is attached before the initial Checked value is set. A mode that is
                // already enabled therefore flips the new unchecked switch and writes true back
                // through SetDriveModeEnabled.
                sw.CheckedChange += (s, e) => ViewModel.SetDriveModeEnabled(modeId, sw.Checked);
                sw.Checked = ViewModel.GetDriveModeEnabled(modeId);

                _mixActDmGroup.AddView(sw);
            }
        }

        private void PopulateGroupSpinner(System.Collections.Generic.List<string> groups, int selectedItem, Spinner spinner, EventHandler<AdapterView.ItemSelectedEventArgs> onItemSelect)
        {
            ArrayAdapter<string> adapter = new ArrayAdapter<string>(MainView.Context, Resource.Layout.Simple_Spinner_Item_Dark, groups.ToArray());

            // Specify the layout to use when the list of choices appears
            adapter.SetDropDownViewResource(Resource.Layout.Simple_Spinner_Dropdown_Item_Dark);

            // Apply the adapter to the spinner
            spinner.Adapter = adapter;
            // The initial selection is applied before the handler is attached.
            spinner.SetSelection(selectedItem);
            spinner.ItemSelected += onItemSelect;
        }
    }
}
