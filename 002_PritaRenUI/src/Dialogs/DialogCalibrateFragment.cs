/*
 * A calibration dialog built around a CalibrationView. The OK button gets its layout background
 * back only after the view reports that saving is allowed. Cancel stops calibration without
 * saving, and OK stops it with whatever the view last reported.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using PritaRen.UI.Views;

namespace PritaRen.UI.Dialogs
{
    public class DialogCalibrateFragment : DialogFragment
    {
        private Android.Graphics.Drawables.Drawable _greenBtnBackground;
        private CalibrationView _calibView;
        private Button _saveBtn;
        private bool _okToSave;

        public DialogCalibrateFragment() : base()
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The dialog window copies the activity's system UI visibility flags, so it keeps the
            // same full-screen state.
            Dialog.Window.DecorView.SystemUiVisibility = Activity.Window.DecorView.SystemUiVisibility;
            var view = inflater.Inflate(Resource.Layout.DialogCalibrate, container, false);
            _calibView = view.FindViewById<CalibrationView>(Resource.Id.calibrateView);
            _saveBtn = view.FindViewById<Button>(Resource.Id.DialogOkCancelButtonOk);
            WireEventHandlers();
            SetupButtons(view);
            return view;
        }



        private void WireEventHandlers()
        {
            // Only a true report restores the green background. A later false report leaves it
            // green but sets _okToSave to false, so OK then dismisses without saving.
            _calibView.OnOkToSave += (s, okToSave) => 
            {
                _okToSave = okToSave;
                if(okToSave)
                {
                    _saveBtn.Background = _greenBtnBackground;
                }
            };
        }

        private void SetupButtons(View view)
        {
            var cancelButton = view.FindViewById<Button>(Resource.Id.DialogOkCancelButtonCancel);
            cancelButton.Click += (sender, e) =>
            {
                Dismiss(false);
            };

            var okButton = view.FindViewById<Button>(Resource.Id.DialogOkCancelButtonOk);
            okButton.Click += (sender, e) => 
            { 
                Dismiss(_okToSave); 
            };

            // The layout's own OK background is kept so the handler above can restore it; until
            // then the rounded background is shown.
            _greenBtnBackground = okButton.Background;
            okButton.Background = Resources.GetDrawable(Resource.Drawable.rounded_corner_background, null);
        }
        
        /// <summary>
        /// Calibration is stopped first, told whether to save, and then the dialog closes.
        /// </summary>
        public void Dismiss(bool okToSave)
        {
            _calibView.StopCalibration(okToSave);
            Dismiss();
        }
    }
}
