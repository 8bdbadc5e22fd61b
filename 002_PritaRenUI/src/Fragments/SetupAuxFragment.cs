/*
 * Shows or hides the aux input controls (type radios, momentary group and trim-step slider) to
 * match the selected input and its trimmer behavior. Values.PropertyChanged and
 * DriveModeManager.DriveModeActivated both lead to UpdateViewVisibility, the second through the UI
 * thread, and OnDestroyView drops both subscriptions. UpdateViewVisibility picks trimmer settings,
 * button settings or neither, and each of the first two branches moves the check onto a radio that
 * stays visible.
 */
using System;
using System.ComponentModel;
using Android.OS;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Shared.Attributes;
using MvvmCross.Platform;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Common;
using PritaRen.UI.Views;

namespace PritaRen.UI.Fragments
{
	[MvxFragment(typeof(MainViewModel), Resource.Id.content_frame)]
	public class SetupAuxFragment : PritaRenFragmentBase<SetupAuxViewModel>
	{
		ChannelGroupViewHelper _helper;

		RadioButton _radio2pos;
		RadioButton _radio3pos;
		RadioButton _radioLinear;
		RadioButton _radioMomentary;
		RadioButton _radioToggle;
		RadioGroup _typeGroup;
		RadioGroup _momentaryGroup;
		Slider _trimSteps;
		/// <summary>
		/// Set while UpdateViewVisibility runs, so a call that arrives during an update returns
		/// without doing anything, for example one caused by a PropertyChanged raised while radios
		/// are being checked.
		/// </summary>
		bool _ignoreUpdates = false;
		DriveModeManager _dmManager;

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);

			MainView = this.BindingInflate(Resource.Layout.Screen_SetupInputs_Fragment);

			var rangeLabels = Resources.GetStringArray(Resource.Array.Configure_InputRange_Options);
			_helper = new ChannelGroupViewHelper(this, MainView, rangeLabels);

			// Find the views
			FindViews(MainView);

			// Repond to property changes
			UpdateViewVisibility(ViewModel.Values.InputOtfButton, ViewModel.Values.TrimmerType);
			WireUpDriveModeChanged();
			ViewModel.Values.PropertyChanged += HandleAuxSettingsChanged;

			return MainView;
		}

		void FindViews(View view)
		{
			_radio2pos = view.FindViewById<RadioButton>(Resource.Id.radio2pos);
			_radio3pos = view.FindViewById<RadioButton>(Resource.Id.radio3pos);
			_radioLinear = view.FindViewById<RadioButton>(Resource.Id.radioLinear);
			_radioToggle = view.FindViewById<RadioButton>(Resource.Id.radioToggle);
			_radioMomentary = view.FindViewById<RadioButton>(Resource.Id.radioMomentary);
			_typeGroup = view.FindViewById<RadioGroup>(Resource.Id.radioGroup1);
			_momentaryGroup = view.FindViewById<RadioGroup>(Resource.Id.radioGroup2);
			_trimSteps = view.FindViewById<Slider>(Resource.Id.sliderTrimSteps);
		}

		public override void OnDestroyView()
		{
			base.OnDestroyView();
			ViewModel.Values.PropertyChanged -= HandleAuxSettingsChanged;
			_dmManager.DriveModeActivated -= HandleDriveModeActivated;
		}

		void HandleAuxSettingsChanged(object sender, PropertyChangedEventArgs e)
		{
			// The match uses Contains, so any property name that includes either name triggers an
			// update, and all other changes are ignored.
			if (!e.PropertyName.Contains(nameof(ViewModel.Values.InputOtfButton)) &&
				!e.PropertyName.Contains(nameof(ViewModel.Values.TrimmerType))
			   )
				return;

			UpdateViewVisibility(ViewModel.Values.InputOtfButton, ViewModel.Values.TrimmerType);
		}

		void UpdateViewVisibility(Trimmer trimmer, TrimmerBehavior behavior)
		{
			if (_ignoreUpdates)
				return;

			_ignoreUpdates = true;
			// The momentary group is hidden on every pass, and only the non-stepped trimmer branch
			// shows it again.
			_momentaryGroup.Visibility = ViewStates.Gone;

			if (TrimmerHelper.IsTrimmer(trimmer))
			{
				TurnOnTrimmerSettings(behavior);
			}
			else if (TrimmerHelper.IsButton(trimmer))
			{
				TurnOnButtonSettings();
			}
			else
			{
				_typeGroup.Visibility = _trimSteps.Visibility = ViewStates.Gone;
			}
			_ignoreUpdates = false;
		}

		void TurnOnButtonSettings()
		{
			_trimSteps.Visibility = ViewStates.Gone;

			_radio2pos.Visibility = _radio3pos.Visibility = _radioLinear.Visibility = ViewStates.Gone;
			_radioToggle.Visibility = _radioMomentary.Visibility = ViewStates.Visible;

			// If one of the trimmer radios that is now hidden was checked, the check moves to
			// Toggle so the selection stays on a visible option.
			if (_radio2pos.Checked || _radio3pos.Checked || _radioLinear.Checked)
				_radioToggle.Checked = true;

			_typeGroup.Visibility = ViewStates.Visible;
		}

		void TurnOnTrimmerSettings(TrimmerBehavior behavior)
		{
			// Stepped behavior shows the step slider. Any other behavior hides the slider and
			// shows the momentary group instead.
			if (behavior == TrimmerBehavior.Stepped)
			{
				_trimSteps.Visibility = ViewStates.Visible;
			}
			else
			{
				_trimSteps.Visibility = ViewStates.Gone;
				_momentaryGroup.Visibility = ViewStates.Visible;
			}

			_radio2pos.Visibility = _radio3pos.Visibility = _radioLinear.Visibility = ViewStates.Visible;
			_radioToggle.Visibility = _radioMomentary.Visibility = ViewStates.Gone;

			// A checked button-only radio is swapped for 2-position, the mirror of the button
			// branch.
			if (_radioToggle.Checked || _radioMomentary.Checked)
				_radio2pos.Checked = true;

			_typeGroup.Visibility = ViewStates.Visible;
		}

		void WireUpDriveModeChanged()
		{
			_dmManager = Mvx.Resolve<DriveModeManager>();
			_dmManager.DriveModeActivated += HandleDriveModeActivated;
		}

		void HandleDriveModeActivated(object sender, EventArgs e)
		{
			// The refresh is posted through RunOnUiThread because it changes view visibility and
			// checked states.
			Activity.RunOnUiThread(()
				=> UpdateViewVisibility(ViewModel.Values.InputOtfButton, ViewModel.Values.TrimmerType)
			);
		}
	}
}
