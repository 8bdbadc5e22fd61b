using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using PritaRen.UI.Activities;
using PritaRen.UI.Common;
using Newtonsoft.Json;
using System;
using Android.Support.V4.Content;
using Android.App;
using Android.Support.V4.App;
using Newtonsoft.Json.Linq;

namespace PritaRen.UI.Views
{
    /// <summary>
    /// Text field that opens the custom keyboard activity on click and takes its result back
    /// through a local broadcast tied to this instance.
    /// </summary>
    public class VoiceEditText : EditTextExt
    {
        public static readonly string SELECTED_ITEM_INTENT_LABEL = "SelectedItem";
        public static readonly string ITEM_CHANGE_BROADCAST_ID_EXTRA_INTENT_LABEL = "BroadcastId";
        /// <summary>
        /// Static, so it holds the context of the most recently constructed instance and is shared
        /// by all of them.
        /// </summary>
        public static Context _context;
        private readonly string _itemChangedBroadcastId;
        private Intent intent;
        private BroadcastReceiver _broadcastReceiver;
        public VoiceEditText(Context context) : base(context)
        {
            _context = context;
            // A fresh id per instance means a result broadcast reaches only the field that opened
            // the keyboard.
            _itemChangedBroadcastId = Guid.NewGuid().ToString();
        }

        public VoiceEditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _context = context;
            _itemChangedBroadcastId = Guid.NewGuid().ToString();
        }

        public VoiceEditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            _context = context;
            _itemChangedBroadcastId = Guid.NewGuid().ToString();
        }

        public VoiceEditText(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            _context = context;
            _itemChangedBroadcastId = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Called when this view is finished inflating (is in the correct state to
        /// properly respond to events).
        /// </summary>
        protected override void OnFinishInflate()
        {
            Click += (object sender, EventArgs args) => HandleTextclick();
            // Registered once per inflation and unregistered when the view leaves its window;
            // fields created in code skip this method and never get a click handler or receiver.
            _broadcastReceiver = new VoiceEditTextItemChangedReceiver(SetSelectedItemAndClose);
            var intentFilter = new IntentFilter(_itemChangedBroadcastId);
            LocalBroadcastManager.GetInstance(_context).RegisterReceiver(_broadcastReceiver, intentFilter);
        }

        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();
            if (_broadcastReceiver != null)
            {
                LocalBroadcastManager.GetInstance(Context).UnregisterReceiver(_broadcastReceiver);
            }
        }

        /// <summary>
        /// Performs the text click, which gets the data for the editttext and passes it along to the editText dialog if handled.
        /// </summary>
        private void HandleTextclick()
        {
            TextClicked();
            OnSelectedTextClick?.Invoke(this, EventArgs.Empty);
        }

        // Resource click event happens
        private void TextClicked()
        {
            // Create Intent and put extra parameters
            intent = new Intent(Context, typeof(CustomKeyboardActivity));
            intent.PutExtra(ITEM_CHANGE_BROADCAST_ID_EXTRA_INTENT_LABEL, _itemChangedBroadcastId);
            intent.PutExtra("editTextValue", this.Text);
            //Set the dialog to show
            PritaRenActivityManager.CurrentActivity.StartActivity(intent);
        }

        private void SetSelectedItemAndClose(string input)
        {
            Activity currentActivity = PritaRenActivityManager.CurrentActivity;
            // Closes the keyboard only if it is still the foreground activity, so a result
            // arriving later does not finish an unrelated screen.
            if (currentActivity.GetType() == typeof(CustomKeyboardActivity))
            {
                currentActivity.Finish();
            }
            this.Text = input;
        }

        public event EventHandler OnSelectedTextClick;

        private class VoiceEditTextItemChangedReceiver : BroadcastReceiver
        {
            private Action<string> _callback;

            public VoiceEditTextItemChangedReceiver(Action<string> callback)
            {
                _callback = callback;
            }

            public override void OnReceive(Context context, Intent intent)
            {
                string selectedItemJson = intent.GetStringExtra(SELECTED_ITEM_INTENT_LABEL);

                // Broadcasts without the extra are ignored. The payload is a JSON-encoded string
                // and is decoded before use.
                if (selectedItemJson != null)
                {
                    _callback.Invoke(JsonConvert.DeserializeObject<string>(selectedItemJson));
                }
            }
        }
    }
}
