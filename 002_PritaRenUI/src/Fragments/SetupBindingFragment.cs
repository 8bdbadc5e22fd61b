/*
 * Binding screen: either button starts a bind and spins the bind button image on a timer. The view
 * model later reports the detected bind type, which is shown as a protocol and a frame rate.
 * Pressing again while spinning aborts the bind. A frame-rate spinner offers the rates the view
 * model supports and writes the chosen index back to it. The timer's existence is the sole signal
 * that a bind is running, and it is shared between the timer thread, the UI thread and the
 * view-model callback.
 */
using System;
using System.Threading;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Shared.Attributes;
using PritaRen.Core;
using PritaRen.Core.Services;
using PritaRen.Core.ViewModels;
using System.Collections.Generic;

namespace PritaRen.UI.Fragments
{
    [MvxFragment(typeof(MainViewModel), Resource.Id.content_frame, false)]
    [Register("pritaren.ui.fragments.SetupBindingFragment")]
    public class SetupBindingFragment : PritaRenFragmentBase<SetupBindingViewModel>
    {
        private Button _beginButton;
        private Button _bindingButton;
        /// <summary>
        /// Non-null only while the button is spinning. The click handler uses it to choose between
        /// starting and aborting.
        /// </summary>
        private Timer _timer;
        private int _countRotations;
        /// <summary>
        /// True while a bind runs, which keeps the "detecting" label visible while the type is
        /// still Unknown.
        /// </summary>
        private bool _isBinding;
        private string[] _protocols;
        /// <summary>
        /// Set in OnDestroyView so that late callbacks skip touching a view that no longer exists.
        /// </summary>
        private bool _isDisposed;
        private Spinner _spinner;

        /// <summary>
        /// Seven animation frames, used in turn by RotateBindingImage.
        /// </summary>
        private int[] _buttonBackgroundsList = new int[] {
         Resource.Drawable.bind_button_spin1, Resource.Drawable.bind_button_spin2, Resource.Drawable.bind_button_spin3,
         Resource.Drawable.bind_button_spin4, Resource.Drawable.bind_button_spin5, Resource.Drawable.bind_button_spin6,
         Resource.Drawable.bind_button_spin7};

        private string _frameRate_5_5ms;
        private string _frameRate_11ms;
        private string _frameRate_16_5ms;
        private string _frameRate_22ms;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            MainView = this.BindingInflate(Resource.Layout.setup_binding, null);

            // The strings must load first, because the spinner, the status text and the
            // CheckBindingStatus callback all read them.
            GetResourceStrings();
            WireUpBindButton(MainView);
            WireUpFrameRateSpinner(MainView);
            ViewModel.CheckBindingStatus(HandleBindingStatus);
            return MainView;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            _isDisposed = true;
        }

        private void WireUpBindButton(View view)
        {
            _bindingButton = view.FindViewById<Button>(Resource.Id.bindStart);
            _bindingButton.Click += HandleBindingButtonClicked;

            _beginButton = view.FindViewById<Button>(Resource.Id.bindBegin);
            _beginButton.Click += HandleBindingButtonClicked;
        }

        /// <summary>
        /// If 16.5 ms is supported, it is the only choice. Otherwise the list is an optional 5.5
        /// ms, then 11 ms and 22 ms. So the meaning of an index depends on support: without 5.5 ms,
        /// index 0 means 11 ms.
        /// </summary>
        private void WireUpFrameRateSpinner(View view)
        {
            List<string> frameRates = new List<string>();
            if (SetupBindingViewModel.Supports_16_5ms_Framerate)
            {
                frameRates.Add(_frameRate_16_5ms);
            }
            else
            {
                if (SetupBindingViewModel.Supports_5_5ms_Framerate)
                {
                    frameRates.Add(_frameRate_5_5ms);
                }

                frameRates.Add(_frameRate_11ms);
                frameRates.Add(_frameRate_22ms);
            }

            _spinner = view.FindViewById<Spinner>(Resource.Id.framerateSpinner);

            ArrayAdapter adapter = new ArrayAdapter<string>(
                _spinner.Context,
                Resource.Layout.color_spinner_layout,
                frameRates.ToArray());

            adapter.SetDropDownViewResource(Resource.Layout.color_spinner_dropdown_layout);
            _spinner.Adapter = adapter;

            // ValidateFrameRate runs before FrameRateIndex is read into the spinner.
            ViewModel.ValidateFrameRate();
            _spinner.SetSelection(ViewModel.FrameRateIndex);

            _spinner.ItemSelected += (s, e) =>
                ViewModel.FrameRateIndex = _spinner.SelectedItemPosition;
        }

        private void GetResourceStrings()
        {
            _frameRate_5_5ms = GetString(Resource.String.frameRate_5_5ms);
            _frameRate_11ms = GetString(Resource.String.frameRate_11ms);
            _frameRate_16_5ms = GetString(Resource.String.frameRate_16_5ms);
            _frameRate_22ms = GetString(Resource.String.frameRate_22ms);
            _protocols = Resources.GetStringArray(Resource.Array.protocols);
        }

        private void HandleBindingButtonClicked(object sender, EventArgs e)
        {
            // Locking on the view model makes the test of _timer and the start or abort a single
            // step.
            lock (ViewModel)
            {
                if (_timer == null)
                {
                    _isBinding = true;
                    SetBindingStatus(BindType.Unknown);
                    SpinBindingButton();
                    ViewModel.StartBinding(HandleBindingStatus);
                }
                else
                {
                    ViewModel.AbortBinding();
                    StopBindingButton();
                    _isBinding = false;
                    SetBindingStatus(BindType.Unknown);
                }
            }
        }

        private void SpinBindingButton()
        {
            _countRotations = 0;
            // Fires at once and then every 166 ms on a thread-pool thread, about six frames a
            // second.
            _timer = new Timer(RotateBindingImage, null, 0, 166);
            _beginButton.Visibility = ViewStates.Gone;
        }

        private void StopBindingButton()
        {
            _beginButton.Visibility = ViewStates.Visible;
            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }
        }

        protected void RotateBindingImage(object o)
        {
            if (_bindingButton == null)
                return;

            ++_countRotations;
            // The counter is raised before use, so the first frame shown is index 1; at count 8, 8
            // % 7 gives index 1 again.
            int nextImageId = _buttonBackgroundsList[_countRotations % _buttonBackgroundsList.Length];
            var activity = Activity;
            // Once the fragment is detached there is no activity to post to, so the frame is
            // skipped.
            if (activity == null)
                return;

            activity.RunOnUiThread(() => { _bindingButton.SetBackgroundResource(nextImageId); });
        }

        /// <summary>
        /// The view model may call this off the UI thread, so all view changes are posted to the UI
        /// thread.
        /// </summary>
        private void HandleBindingStatus(EBindState status, BindType type)
        {
            if (Activity == null)
                return;

            Activity.RunOnUiThread(() =>
            {
                StopBindingButton();
                _isBinding = false;
                SetBindingStatus(type);
            });
        }

        /// <summary>
        /// Uses View, so it must not run after OnDestroyView, which is why it checks _isDisposed.
        /// </summary>
        private void SetBindingStatus(BindType type)
        {
            if (_isDisposed)
                return;

            var statusFrame = View.FindViewById<TextView>(Resource.Id.bindChoiceDetectedLbl);
            // The "detecting" label shows only while a bind is running with no type known yet.
            statusFrame.Visibility = type == BindType.Unknown && _isBinding ? ViewStates.Visible : ViewStates.Gone;

            var protocolResultText = View.FindViewById<TextView>(Resource.Id.bindChoiceProtocolData);
            protocolResultText.Text = GetProtocolTextFromBindType(type);

            var frameRateText = View.FindViewById<TextView>(Resource.Id.bindChoiceResultData);
            frameRateText.Text = GetFrameRateTextFromBindType(type);

            // "?" is what both lookups return for any unmatched type. Invisible hides the result
            // label and arrow but keeps their space in the layout.
            bool foundProtocol = protocolResultText.Text != "?";

            View.FindViewById<TextView>(Resource.Id.bindChoiceResultLbl).Visibility = foundProtocol ? ViewStates.Visible : ViewStates.Invisible;
            View.FindViewById<ImageView>(Resource.Id.bindChoiceArrowView).Visibility = foundProtocol ? ViewStates.Visible : ViewStates.Invisible;
        }

        private string GetProtocolTextFromBindType(BindType type)
        {
            // Returns the Servo Signal type which will be AFHDS or PWM.
            switch (type)
            {
                // The protocols array must hold at least two entries: index 1 for AFHDS and index
                // 0 for every PWM type.
                case BindType.AFHDS_OL:
                    return _protocols[1];
                //PWM
                case BindType.PWM_5_5ms:
                case BindType.PWM_11ms:
                case BindType.PWM_22ms:
                    return _protocols[0];
                default:
                    return "?";
            }
        }

        private string GetFrameRateTextFromBindType(BindType type)
        {
            switch (type)
            {
                case BindType.PWM_5_5ms:
                    return _frameRate_5_5ms;
                case BindType.PWM_11ms:
                    return _frameRate_11ms;
                // AFHDS_OL is always shown at the 16.5 ms frame rate.
                case BindType.AFHDS_OL:
                    return _frameRate_16_5ms;
                case BindType.PWM_22ms:
                    return _frameRate_22ms;

                default:
                    return "?";
            }
        }
    }
}
