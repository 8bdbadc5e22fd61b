/*
 * A dialog with four switches for RF, screen, Wi-Fi and Bluetooth. The switches start from the
 * current system state. A long press on OK sends their states with an Ok result, and Cancel or a
 * long press on the sleep button dismisses with a Cancel result. Listeners read the outcome from
 * the inherited Dismissed event.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using PritaRen.UI.Common;

namespace PritaRen.UI.Dialogs
{
    public class DialogRFActivityFragment : BaseDialogFragment<DialogRFActivityEventArgs>
    {
        private Switch RFStateSwitch;
        private Switch ScreenStateSwitch;
        private Switch WiFiStateSwitch;
        private Switch BluetoothStateSwitch;
        public DialogRFActivityFragment() : base()
        {

        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.DialogRFActivity, container, false);

            // FindControls must come before SetUI and the button wiring, since both read the
            // switch fields it fills.
            FindControls(view);
            SetUI();
            WireUpOkCancelButtons(view);
            return view;
        }

        private void WireUpOkCancelButtons(View view)
        {
            // OK reacts only to a long press. The switch states are read when the press happens,
            // not when the dialog opened.
            view.FindViewById<Button>(Resource.Id.btn_oK).LongClick += (object sender, View.LongClickEventArgs e) =>
            {
                DismissAndRaiseEvent(DialogResult.Ok, new DialogRFActivityEventArgs
                {
                    RfEnabled = RFStateSwitch.Checked,
                    ScreenEnabled = ScreenStateSwitch.Checked,
                    WifiEnabled = WiFiStateSwitch.Checked,
                    BluetoothEnabled = BluetoothStateSwitch.Checked
                });
            };

            view.FindViewById<Button>(Resource.Id.btn_cancel).Click += (object sender, EventArgs e) =>
            {
                DismissAndRaiseEvent(DialogResult.Cancel, new DialogRFActivityEventArgs());
            };

            // The sleep button also needs a long press, and it reports the same empty Cancel
            // result as the cancel button.
            view.FindViewById<Button>(Resource.Id.btn_sleeps).LongClick += HandleSleepButton_LongClick;            
        }

        void HandleSleepButton_LongClick(object sender, View.LongClickEventArgs e)
        {
            DismissAndRaiseEvent(DialogResult.Cancel, new DialogRFActivityEventArgs());
        }

        private void FindControls(View view)
        {
            RFStateSwitch = view.FindViewById<Switch>(Resource.Id.RFStateSwitch);
            ScreenStateSwitch = view.FindViewById<Switch>(Resource.Id.ScreenStateSwitch);
            WiFiStateSwitch = view.FindViewById<Switch>(Resource.Id.WiFiStateSwitch);
            BluetoothStateSwitch = view.FindViewById<Switch>(Resource.Id.BluetoothStateSwitch);
        }

        /// <summary>
        /// Each switch shows the live system state when the view is created, not any earlier
        /// choice.
        /// </summary>
        private void SetUI()
        {
            RFStateSwitch.Checked = Utils.IsRFEnabled();
            ScreenStateSwitch.Checked = isScreenOn(Activity);
            WiFiStateSwitch.Checked = Utils.IsWifiEnabled();
            BluetoothStateSwitch.Checked = Utils.IsBluetoothEnabled();
        }

        /// <summary>
        /// Reads PowerManager.IsScreenOn for the given context.
        /// </summary>
        public bool isScreenOn(Context context)
        {
            PowerManager powerManager = (PowerManager)context.GetSystemService(Context.PowerService);
            return powerManager.IsScreenOn;
        }
    }
}
