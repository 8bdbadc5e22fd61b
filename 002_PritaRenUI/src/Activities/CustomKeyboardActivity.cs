/*
 * Full-screen editor for a string passed in through the intent, returning the result by local
 * broadcast. _concatenatedString follows every edit, so text arriving through OnDataPass is
 * appended to what is already typed. Done or the system back button copies the text into the
 * static setEditText, broadcasts it as JSON under the action the caller named, and closes the
 * screen. The layout's back button instead hides the soft keyboard and opens a
 * CustomKeyboardDialog.
 */
using Android.App;
using Android.Content;
using Android.InputMethodServices;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Newtonsoft.Json;
using PritaRen.UI.Common;
using PritaRen.UI.Dialogs;
using PritaRen.UI.Views;
using System;
using System.Collections.Generic;

namespace PritaRen.UI.Activities
{
    [Activity(ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Label = "CustomKeyboardActivity")]
    public class CustomKeyboardActivity : Activity, TextView.IOnEditorActionListener, ICustomKeyboardDataPass, View.IOnSystemUiVisibilityChangeListener
    {
        /// <summary>
        /// Static, so the last text finished in any instance stays readable after this activity
        /// closes; BroadcastItemClick reads it through setEditText.
        /// </summary>
        public static string _editText = string.Empty;
        private CustomKeyboardView _keyboardView;
        public EditText _targetEditText;
        public Keyboard _keyboard;
        private string _concatenatedString;
        private static string response;
        private string _fromIntent;
        private Button _backButton;

        public static CustomKeyboardDialog _customKeyboardDialog;
        private EditText _invokeText { get; set; }
        public static string setEditText
        {
            get { return _editText; }
            set
            {
                _editText = value;
            }
        }
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.custom_keyboard_view);
            ButtonClickHandlersNew = new Dictionary<int, EventHandler>();
            FindControl();
            // The caller supplies the broadcast action name, and BroadcastItemClick sends the
            // result under it.
            _itemChangedBroadcastId = Intent.GetStringExtra(VoiceEditText.ITEM_CHANGE_BROADCAST_ID_EXTRA_INTENT_LABEL);
            _fromIntent = Intent.GetStringExtra("editTextValue");
            _targetEditText.SetOnEditorActionListener(this);
            _targetEditText.Text = _fromIntent;
            // The editTextValue extra must be present, because its Length places the caret after
            // the initial text.
            _targetEditText.SetSelection(_fromIntent.Length);
            // The field starts as null, so the += leaves just the intent text here; the handler
            // below then replaces it on every change.
            _concatenatedString += _fromIntent;
            _targetEditText.AfterTextChanged += (sender, args) =>
            {
                _concatenatedString = _targetEditText.Text;
            };
            dictionary = new Dictionary<string, Dictionary<string, string>>();
        }
        static Dictionary<string, Dictionary<string, string>> dictionary;

        private void FindControl()
        {
            _targetEditText = (EditText)FindViewById(Resource.Id.edtText);
            _keyboardView = (CustomKeyboardView)FindViewById(Resource.Id.keyboard_view);
            _backButton = (Button)FindViewById(Resource.Id.btnBack);
            SetupButton();

        }

        private Dictionary<int, EventHandler> ButtonClickHandlersNew;
        private string _itemChangedBroadcastId;
        private void SetupButton()
        {

            _backButton.Click += _backButton_Click;
        }
        private void HandleButtonClick()
        {
            BroadcastItemClick();
            Finish();
        }

        private void _backButton_Click(object sender, EventArgs e)
        {
            HideKeyboard();
            FragmentTransaction ft = FragmentManager.BeginTransaction();
            // Any dialog already shown under this tag is removed in the same transaction, so only
            // one stays open.
            Android.App.Fragment prev = FragmentManager.FindFragmentByTag("dialog");
            if (prev != null)
            {
                ft.Remove(prev);
            }
            ft.AddToBackStack(null);
            _customKeyboardDialog = CustomKeyboardDialog.NewInstance(null);
            _customKeyboardDialog.Show(ft, "dialog");

        }

        public void ShowKeyboard()
        {

            _targetEditText.RequestFocus();
            InputMethodManager imm = (InputMethodManager)this.GetSystemService(Context.InputMethodService);
            imm.ToggleSoftInput(ShowFlags.Implicit, HideSoftInputFlags.None);
        }

        private void HideKeyboard()
        {
            _targetEditText.ClearFocus();
            InputMethodManager imm = (InputMethodManager)this.GetSystemService(Context.InputMethodService);
            imm.HideSoftInputFromWindow(_targetEditText.WindowToken, HideSoftInputFlags.ImplicitOnly);

            // Sets the mode on the window of the activity PritaRenActivityManager reports as
            // current, keeping the soft keyboard hidden when that window regains focus.
            PritaRenActivityManager.CurrentActivity.Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);
        }

        /// <summary>
        /// Only the Done action finishes editing, but every action, Done or not, is reported as
        /// handled by returning true.
        /// </summary>
        public bool OnEditorAction(TextView v, [GeneratedEnum] ImeAction actionId, KeyEvent e)
        {

            if (actionId == ImeAction.Done)
            {
                HideKeyboard();
                // Stored before HandleButtonClick because the broadcast reads setEditText, not the
                // field.
                setEditText = _targetEditText.Text;
                HandleButtonClick();
            }
            return true;
        }

        /// <summary>
        /// Appends data to the text typed so far and moves the caret to the end. For example, with
        /// "ab" typed and data "c", the field becomes "abc" with the caret at 3. An empty string
        /// also brings up the soft keyboard.
        /// </summary>
        public void OnDataPass(string data)
        {
            string txt = string.Empty;
            if (data == "")
            {
                ShowKeyboard();
            }

            txt = _concatenatedString + data;
            _targetEditText.Text = txt;
            _targetEditText.SetSelection(txt.Length);
        }
        public override void OnBackPressed()
        {

            setEditText = _targetEditText.Text;
            HandleButtonClick();
            Finish();
        }
        private void BroadcastItemClick()
        {
            var broadcastIntent = new Android.Content.Intent(_itemChangedBroadcastId);
            // The text is serialized with Json.NET, so for abc the extra holds the JSON text "abc"
            // including its quote marks.
            broadcastIntent.PutExtra(VoiceEditText.SELECTED_ITEM_INTENT_LABEL, JsonConvert.SerializeObject(setEditText));
            LocalBroadcastManager.GetInstance(this).SendBroadcast(broadcastIntent);
        }
        /// <summary>
        /// Each focus change reapplies the immersive flags and registers this activity for later
        /// visibility changes, which reapply them again.
        /// </summary>
        public override void OnWindowFocusChanged(bool hasFocus)
        {
            base.OnWindowFocusChanged(hasFocus);
            updateDecorSettings();
            Window.DecorView.SetOnSystemUiVisibilityChangeListener(this);
        }
        public void updateDecorSettings()
        {
            // Nothing happens when no current activity is recorded. Otherwise the flags go to that
            // activity's window, hiding the status and navigation bars with sticky immersive
            // behaviour.
            if (PritaRenActivityManager.CurrentActivity != null)
            {
                var decorView = PritaRenActivityManager.CurrentActivity.Window.DecorView;
                var newUiOptions = (int)(SystemUiFlags.ImmersiveSticky | SystemUiFlags.LayoutFullscreen | SystemUiFlags.LayoutHideNavigation | SystemUiFlags.LayoutStable | SystemUiFlags.Fullscreen | SystemUiFlags.HideNavigation);

                decorView.SystemUiVisibility = (StatusBarVisibility)newUiOptions;

            }
        }

        public void OnSystemUiVisibilityChange([GeneratedEnum] StatusBarVisibility visibility)
        {
            updateDecorSettings();
        }

        protected override void OnStop()
        {
            HideKeyboard();
            base.OnStop();
        }
    }

}
