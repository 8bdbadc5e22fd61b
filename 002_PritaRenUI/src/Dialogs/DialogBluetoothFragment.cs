/*
 * A dialog that sends a model as JSON from one phone to another over Bluetooth, or receives one,
 * depending on the role passed to the constructor. OnCreateView binds the views, starts the
 * waiting animation, makes the adapter, broadcast receiver and BluetoothService, and then runs the
 * role's pairing step. The transmitter scans and lists each nearby device whose name contains
 * "PritaRen", and connects to the one the user picks. It then sends the JSON followed by an end
 * marker. The receiver collects the read chunks until the marker arrives, asks the user to accept,
 * and replies with an acknowledgement. Service state changes come back through a Handler and go
 * through SetStateAndUi and SetUi.
 */
using System;
using System.Linq;
using Android.Widget;
using Android.OS;
using Android.Bluetooth;
using Android.Views;
using PritaRen.UI.Common;
using Android.Content;
using Android.App;
using Java.Util;
using PritaRen.UI.Views;
using Android.Graphics;
using Android.Graphics.Drawables;
using MvvmCross.Platform;
using PritaRen.Core.Models;
using Newtonsoft.Json;
namespace PritaRen.UI.Dialogs
{
    public class DialogBluetoothFragment : BaseDialogFragment<DialogBluetoothFragmentEventArgs>
    {
        /// <summary>
        /// The transmitter appends this marker after the JSON, and the receiver treats the data as
        /// complete once its buffer ends with it.
        /// </summary>
        private const string _END_MODEL_TRANSMISSION_MARKER = "END_MODEL_TRANSMISSION_MARKER";
        /// <summary>
        /// The receiver writes this reply when the user accepts; on the transmitter side it stops
        /// the service and shows the finished screen.
        /// </summary>
        private const string _TRANSMISSION_SUCCESSFUL = "TRANSMISSION_SUCCESSFUL";

        private TextView _dialogFilePickerTitleTextView;
        private TextView _headerTextView;
        private TextView _bodyTextView;
        private Button _cancelButton;
        private Button _okButton;
        private Button _bluetoothMainButton;
        private LinearLayout _buttonLinearLayout;
        private LinearLayout _textLinearLayout;
        private WaitUiHelper _waitUiHelper;
        private ImageView _checkmarkImageView;
        private ImageView _topGradientBarImageView;
        private FrameLayout _mainFrameLayout;


        private BluetoothAdapter _adapter;
        private Receiver _receiver;
        private BluetoothService _bluetoothService;
        private Drawable _gradientBar;


        private string _receivedModelJson = "";
        /// <summary>
        /// This is resolved from the MvvmCross container when the fragment is constructed, so
        /// SystemSettings must already be registered by then.
        /// </summary>
        private string _deviceName = Mvx.Resolve<SystemSettings>().Username;
        private string _modelJson;
        /// <summary>
        /// This flag sets the role: it picks the title, the pairing path, how the main and OK
        /// buttons act, and which UI state each service state maps to.
        /// </summary>
        private bool _isReceiver;
        /// <summary>
        /// This is set once the finished screen is shown, and SetUi ignores every call after that.
        /// </summary>
        private bool _isFinished;


        public DialogBluetoothFragment(bool isReceiver, string modelJson = null) : base()
        {
            _isReceiver = isReceiver;
            _modelJson = modelJson;
        }

        /// <summary>
        /// The order matters: SetUi touches the views and _waitUiHelper, and the pairing step needs
        /// _adapter and _bluetoothService, so both are set up before StartBluetoothCommunication
        /// runs.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.DialogBluetooth, container, false);
            FindViews(view, container);
            StartWaitUiHelper();
            InitializeBluetoothObjects();
            StartBluetoothCommunication();
            WireUIEvents();
            // _gradientBar is only read by AddGradientBar, when a found device is added to the
            // list.
            _gradientBar = Resources.GetDrawable(Resource.Drawable.nav_checkered, null); ;

            return view;
        }

        private void FindViews(View view, ViewGroup parentView)
        {

            _dialogFilePickerTitleTextView = view.FindViewById<TextView>(Resource.Id.dialogFilePickerTitleTextView);
            _headerTextView = view.FindViewById<TextView>(Resource.Id.BluetoothDialogHeaderTextView);
            _bodyTextView = view.FindViewById<TextView>(Resource.Id.bluetoothDialogBodyTextView);
            _cancelButton = view.FindViewById<Button>(Resource.Id.DialogOkCancelButtonCancel);
            _okButton = view.FindViewById<Button>(Resource.Id.DialogOkCancelButtonOk);
            _bluetoothMainButton = view.FindViewById<Button>(Resource.Id.BluetoothDialogMainButton);
            _buttonLinearLayout = view.FindViewById<LinearLayout>(Resource.Id.DialogFilePickerButtonArea);
            // The button area starts visible; the transmitter's connecting and transmitting states
            // and the no-bluetooth error later hide it.
            _buttonLinearLayout.Visibility = ViewStates.Visible;
            _checkmarkImageView = view.FindViewById<ImageView>(Resource.Id.bluetoothDialogBodyImageView);
            _textLinearLayout = view.FindViewById<LinearLayout>(Resource.Id.bluetoothDialogBodyLinearLayout);
            _topGradientBarImageView = view.FindViewById<ImageView>(Resource.Id.bluetoothDialogTopLinearLayout);
            _mainFrameLayout = view.FindViewById<FrameLayout>(Resource.Id.bluetoothDialogMainFrameLayout);
        }

        private void StartWaitUiHelper()
        {
            var completionCheck = new Action<int>(dots =>
            {
            });

            // The helper animates inside the text area; SetUi shows and hides it as states change.
            _waitUiHelper = new WaitUiHelper(Activity, _textLinearLayout, completionCheck);
            _waitUiHelper.Start();
        }

        /// <summary>
        /// Registers the same receiver for found-device, discovery-finished and adapter-state
        /// broadcasts; OnReceive acts on found devices and on the adapter turning on.
        /// </summary>
        private void InitializeBluetoothObjects()
        {
            //startup to scan for bluetooth devices, setting up pairing with transmitter or receiver.
            _adapter = BluetoothAdapter.DefaultAdapter;
            _receiver = new Receiver(this);
            if (_adapter != null)
            {
                // The peer only lists devices whose name contains "PritaRen", so this prefix is what
                // makes this phone selectable.
                _adapter.SetName(String.Concat("PritaRen ", _deviceName));
            }
            IntentFilter filter = new IntentFilter(BluetoothDevice.ActionFound);
            Activity.RegisterReceiver(_receiver, filter);
            filter = new IntentFilter(BluetoothAdapter.ActionDiscoveryFinished);
            Activity.RegisterReceiver(_receiver, filter);
            filter = new IntentFilter(BluetoothAdapter.ActionStateChanged);
            Activity.RegisterReceiver(_receiver, filter);
            // Service events come back through BluetoothServiceHandler, which drives SetStateAndUi
            // and receiveModelInformation.
            _bluetoothService = new BluetoothService(Activity.ApplicationContext, new BluetoothServiceHandler(this));
        }

        /// <summary>
        /// OnCreateView calls this, and the Receiver calls it again when the adapter reports it is
        /// on, so the pairing step that returned early after Enable runs again.
        /// </summary>
        private void StartBluetoothCommunication()
        {
            if (_isReceiver)
            {
                ReceiverInitializeText();
                ReceiverStartPairing();
            }
            else
            {
                TransmitterInitializeText();
                TransmitterStartPairing();
            }
        }

        private void WireUIEvents()
        {
            // Both Cancel and OK shut Bluetooth down before dismissing, so the broadcast receiver
            // is unregistered and the adapter is renamed in every exit path.
            _cancelButton.Click += delegate
            {
                ShutdownBluetooth();
                DismissAndRaiseEvent(DialogResult.Cancel, null);
            };


            _bluetoothMainButton.Click += delegate
            {
                HandleMainButtonClick();
            };

            // The receiver hands back the JSON it collected, with the end marker already stripped;
            // the transmitter has nothing to return and passes null.
            _okButton.Click += delegate
            {
                if (_isReceiver)
                {
                    ShutdownBluetooth();
                    DismissAndRaiseEvent(DialogResult.Ok, new DialogBluetoothFragmentEventArgs() { modelJSON = _receivedModelJson });
                }
                else
                {
                    ShutdownBluetooth();
                    DismissAndRaiseEvent(DialogResult.Ok, null);
                }
                
            };
            
        }

        /// <summary>
        /// Renaming the adapter drops the "PritaRen" prefix, so peers that are still scanning no
        /// longer list this phone.
        /// </summary>
        private void ShutdownBluetooth()
        {
            if (_adapter != null)
            {
                _adapter.SetName("Hidden");
            }
            // _bluetoothService is null after AcceptModelTransmission, so Stop is only called
            // while a service still exists.
            if (_bluetoothService != null)
            {
                _bluetoothService.Stop();
            }
            // A later change of the adapter's state must not start this closed dialog again.
            Activity.UnregisterReceiver(_receiver);
        }

        private void ReceiverInitializeText()
        {
            _dialogFilePickerTitleTextView.SetText(Resource.String.ReceiverDialogTitle, TextView.BufferType.Normal);
        }

        private void TransmitterInitializeText()
        {
            _dialogFilePickerTitleTextView.SetText(Resource.String.TransmitterDialogTitle, TextView.BufferType.Normal);
        }

        /// <summary>
        /// Once the receiver has accepted, _bluetoothService is null and further clicks do nothing.
        /// The receiver's click accepts the model. The transmitter's click restarts discovery if
        /// its service is listening, and otherwise tries to send.
        /// </summary>
        private void HandleMainButtonClick()
        {
            if(_bluetoothService == null)
            {
                return;
            }
            if (_isReceiver)
            {
                AcceptModelTransmission();
            }
            else
            {
                if(_bluetoothService.GetState() == BluetoothServiceStates.STATE_LISTEN)
                {
                    RestartBluetoothDiscovery();
                }
                else
                {
                    SendModelInformation();
                }
            }
        }

        /// <summary>
        /// This expects a non-null _adapter. Discovery is cancelled before it is started again, so
        /// a scan already running is restarted. The service is then replaced with a fresh one. Only
        /// the receiver starts listening; the transmitter's service stays idle until pairWithDevice
        /// connects it.
        /// </summary>
        private void RestartBluetoothDiscovery()
        {
            if (_adapter.IsDiscovering)
            {
                _adapter.CancelDiscovery();
            }
            _adapter.StartDiscovery();
            _bluetoothService.Stop();
            _bluetoothService = new BluetoothService(Activity.ApplicationContext, new BluetoothServiceHandler(this));
            if (_isReceiver) _bluetoothService.Start();
        }

        /// <summary>
        /// The write happens only in the connected state; in any other state the click is ignored.
        /// The bytes sent are the JSON text followed by the marker, for example
        /// "{...}END_MODEL_TRANSMISSION_MARKER".
        /// </summary>
        private void SendModelInformation()
        {
            if (_bluetoothService.GetState() == BluetoothServiceStates.STATE_CONNECTED)
            {
                _bluetoothService.Write(new Java.Lang.String(_modelJson + _END_MODEL_TRANSMISSION_MARKER).GetBytes());
                SetUi(BluetoothDialogUiStates.STATE_TRANSMITTER_TRANSMITTING);
            }
        }

        /// <summary>
        /// With no adapter it shows the error and stops. With the adapter off it calls Enable and
        /// returns, and the state-change broadcast restarts this step. Otherwise it asks for
        /// discoverability when needed and starts listening.
        /// </summary>
        private void ReceiverStartPairing()
        {
            if (_adapter == null)
            {
                SetUi(BluetoothDialogUiStates.STATE_NO_BLUETOOTH_ERROR);
                return;
            }

            if (!_adapter.IsEnabled)
            {
                // Enabling is asynchronous: pairing starts once the adapter reports it is on.
                _adapter.Enable();
                return;
            }

            if (_adapter.ScanMode != ScanMode.ConnectableDiscoverable)
            {
                Intent discoverableIntent = new Intent(BluetoothAdapter.ActionRequestDiscoverable);
                // This asks for 300 seconds of discoverability; StartActivity does not wait for
                // the user's answer, so listening starts right away.
                discoverableIntent.PutExtra(BluetoothAdapter.ExtraDiscoverableDuration, 300);
                StartActivity(discoverableIntent);
            }
            _bluetoothService.Start();
            
        }

        /// <summary>
        /// This follows the same null and disabled checks as the receiver. It then starts a scan
        /// whose ActionFound broadcasts fill the device list.
        /// </summary>
        private void TransmitterStartPairing()
        {
            if (_adapter == null)
            {
                SetUi(BluetoothDialogUiStates.STATE_NO_BLUETOOTH_ERROR);
                return;
            }

            if (!_adapter.IsEnabled)
            {
                // Enabling is asynchronous: pairing starts once the adapter reports it is on.
                _adapter.Enable();
                return;
            }
            RestartBluetoothDiscovery();
        }

        /// <summary>
        /// Only the transmitter connects. A tap while a connection attempt is already running is
        /// ignored, so a second attempt is not started.
        /// </summary>
        private void pairWithDevice(BluetoothDevice device)
        {
            if(_isReceiver == false)
            {
                if (_bluetoothService.GetState() != BluetoothServiceStates.STATE_CONNECTING)
                {
                    _bluetoothService.Connect(device);
                }
            }
        }

        /// <summary>
        /// The Handler calls this for each chunk read, and a model can arrive split over several
        /// chunks, so the chunks are appended to _receivedModelJson. When the buffer ends with the
        /// 29-character marker, the marker is removed and the accept prompt is shown. For example,
        /// chunks "{...}END_MODEL_" and "TRANSMISSION_MARKER" complete a transfer of "{...}".
        /// </summary>
        public void receiveModelInformation(Java.Lang.String modelInformation)
        {
            if (modelInformation.Equals(_TRANSMISSION_SUCCESSFUL))
            {
                _bluetoothService.Stop();
                SetUi(BluetoothDialogUiStates.STATE_TRANSMIT_FINISHED);
            }
            _receivedModelJson += modelInformation;

            var currentMarker = "";
            // The buffer must be longer than the marker. A buffer that is exactly the marker
            // leaves currentMarker empty, so no prompt is shown.
            if(_receivedModelJson.Length > _END_MODEL_TRANSMISSION_MARKER.Length)
            {
                currentMarker = _receivedModelJson.Substring(_receivedModelJson.Length - _END_MODEL_TRANSMISSION_MARKER.Length); // cut to the last part of the current model json.
            }
            if (currentMarker.Equals(_END_MODEL_TRANSMISSION_MARKER))
            {
                _receivedModelJson = _receivedModelJson.Remove(_receivedModelJson.Length - _END_MODEL_TRANSMISSION_MARKER.Length); //remove the marker characters from the end
                SetUi(BluetoothDialogUiStates.STATE_RECEIVER_TRANSMIT_REQUEST);
            }
        }

        /// <summary>
        /// The acknowledgement is written before the service is stopped. The field is set to null
        /// so that HandleMainButtonClick and ShutdownBluetooth skip the service from then on.
        /// </summary>
        private void AcceptModelTransmission()
        {
            _bluetoothService.Write(new Java.Lang.String(_TRANSMISSION_SUCCESSFUL).GetBytes());
            _bluetoothService.Stop();
            _bluetoothService = null;
            SetUi(BluetoothDialogUiStates.STATE_TRANSMIT_FINISHED);
        }

        /// <summary>
        /// After STATE_TRANSMIT_FINISHED, any later state message returns at once, so the
        /// completion screen cannot be overwritten.
        /// </summary>
        private void SetUi(BluetoothDialogUiStates state)
        {
            if (_isFinished)
            {
                return;
            }
            switch (state)
            {
                case BluetoothDialogUiStates.STATE_TRANSMIT_FINISHED:
                    _isFinished = true;
                    _headerTextView.SetText(Resource.String.TransmissionCompleteTitle, TextView.BufferType.Normal);
                    _checkmarkImageView.Visibility = ViewStates.Visible;
                    _bodyTextView.Visibility = ViewStates.Gone;
                    _bluetoothMainButton.Visibility = ViewStates.Gone;
                    _waitUiHelper.Hide();
                    _cancelButton.Visibility = ViewStates.Gone;
                    _okButton.Visibility = ViewStates.Visible;
                    break;

                case BluetoothDialogUiStates.STATE_RECEIVER_CONNECTED:
                    _headerTextView.SetText(Resource.String.ConnectedTextHeader, TextView.BufferType.Normal);
                    _bodyTextView.SetText(Resource.String.ConnectedTextBody, TextView.BufferType.Normal);
                    _bluetoothMainButton.Visibility = ViewStates.Invisible;
                    _waitUiHelper.Hide();
                    break;

                case BluetoothDialogUiStates.STATE_RECEIVER_CONNECTING:
                    _headerTextView.SetText(Resource.String.ConnectingTextHeader, TextView.BufferType.Normal);
                    _bodyTextView.SetText(Resource.String.ConnectingTextBody, TextView.BufferType.Normal);
                    _bluetoothMainButton.Visibility = ViewStates.Invisible;
                    _waitUiHelper.Show();
                    break;

                case BluetoothDialogUiStates.STATE_RECEIVER_SEARCHING:
                    _headerTextView.SetText(Resource.String.SearchingTextHeader, TextView.BufferType.Normal);
                    _bodyTextView.SetText(Resource.String.SearchingTextBody, TextView.BufferType.Normal);
                    _bluetoothMainButton.Visibility = ViewStates.Invisible;
                    _waitUiHelper.Show();
                    break;

                case BluetoothDialogUiStates.STATE_RECEIVER_TRANSMIT_REQUEST:
                    // This drops the first eight characters of the connected peer's name as the
                    // service reports it, before showing the name in the request text.
                    var deviceNameString = _bluetoothService.BluetoothDeviceName.Substring(8);
                    _headerTextView.SetText(Resource.String.TransmitRequestHeader, TextView.BufferType.Normal);
                    _bodyTextView.SetText(deviceNameString + " " + Activity.GetString(Resource.String.TransmitRequestBody), TextView.BufferType.Normal);
                    _bluetoothMainButton.SetText(Resource.String.AcceptButton, TextView.BufferType.Normal);
                    _bluetoothMainButton.Visibility = ViewStates.Visible;
                    _waitUiHelper.Hide();
                    break;

                case BluetoothDialogUiStates.STATE_TRANSMITTER_CONNECTING:
                    // The transmitter hides the device list and shows the text area again while it
                    // connects.
                    _mainFrameLayout.SetBackgroundResource(Resource.Mipmap.btn_greenish_dialog);
                    _headerTextView.SetText(Resource.String.ConnectingTextHeader, TextView.BufferType.Normal);
                    _bodyTextView.SetText(Resource.String.ConnectingTextBody, TextView.BufferType.Normal);
                    _bluetoothMainButton.Visibility = ViewStates.Invisible;
                    _buttonLinearLayout.Visibility = ViewStates.Invisible;
                    _textLinearLayout.Visibility = ViewStates.Visible;
                    _topGradientBarImageView.SetBackgroundColor(Color.Transparent);
                    _waitUiHelper.Show();
                    break;

                // Hiding the text area leaves the device list as the only content.
                case BluetoothDialogUiStates.STATE_TRANSMITTER_LIST_DEVICES:
                    _textLinearLayout.Visibility = ViewStates.Gone;
                    _waitUiHelper.Hide();
                    break;

                case BluetoothDialogUiStates.STATE_TRANSMITTER_SEARCHING:
                    _headerTextView.SetText(Resource.String.SearchingTextHeader, TextView.BufferType.Normal);
                    _bodyTextView.SetText(Resource.String.SearchingTextBody, TextView.BufferType.Normal);
                    _bluetoothMainButton.Visibility = ViewStates.Invisible;
                    _waitUiHelper.Show();
                    break;

                case BluetoothDialogUiStates.STATE_TRANSMITTER_TRANSMITTING:
                    _headerTextView.SetText(Resource.String.ConnectingTextHeader, TextView.BufferType.Normal);
                    _bodyTextView.SetText(Resource.String.TransmittingTextBody, TextView.BufferType.Normal);
                    _textLinearLayout.Visibility = ViewStates.Visible;
                    _buttonLinearLayout.Visibility = ViewStates.Gone;
                    _bluetoothMainButton.Visibility = ViewStates.Gone;
                    _waitUiHelper.Show();
                    break;

                case BluetoothDialogUiStates.STATE_TRANSMITTER_TRANSMIT_REQUEST:
                    _headerTextView.SetText(Resource.String.ConnectedTextHeader, TextView.BufferType.Normal);
                    _bodyTextView.SetText(Resource.String.TransmitConfirmTextBody, TextView.BufferType.Normal);
                    _bluetoothMainButton.Visibility = ViewStates.Visible;
                    _bluetoothMainButton.SetText(Resource.String.AcceptButton, TextView.BufferType.Normal);
                    _waitUiHelper.Hide();
                    break;

                case BluetoothDialogUiStates.STATE_NO_BLUETOOTH_ERROR:
                    _headerTextView.SetText(Resource.String.NoBluetoothHeader, TextView.BufferType.Normal);
                    _bodyTextView.SetText(Resource.String.NoBluetoothBody, TextView.BufferType.Normal);
                    _textLinearLayout.Visibility = ViewStates.Visible;
                    _buttonLinearLayout.Visibility = ViewStates.Gone;
                    _waitUiHelper.Hide();
                    break;
            }
        }

        /// <summary>
        /// This maps each service state to a UI state for the current role. STATE_NONE changes
        /// nothing on the receiver, and STATE_LISTEN on the transmitter shows the no-bluetooth
        /// error. States not listed here are ignored.
        /// </summary>
        public void SetStateAndUi(BluetoothServiceStates state)
        {
            switch (state)
            {
                case BluetoothServiceStates.STATE_NONE:
                    if (!_isReceiver)
                    {
                        SetUi(BluetoothDialogUiStates.STATE_TRANSMITTER_SEARCHING);
                    }
                    break;
                case BluetoothServiceStates.STATE_LISTEN:
                    if (_isReceiver)
                    {
                        SetUi(BluetoothDialogUiStates.STATE_RECEIVER_SEARCHING);
                    }
                    else
                    {
                        SetUi(BluetoothDialogUiStates.STATE_NO_BLUETOOTH_ERROR);
                    }
                    break;
                case BluetoothServiceStates.STATE_CONNECTING:
                    if (_isReceiver)
                    {
                        SetUi(BluetoothDialogUiStates.STATE_RECEIVER_CONNECTING);
                    }
                    else
                    {
                        SetUi(BluetoothDialogUiStates.STATE_TRANSMITTER_CONNECTING);
                    }
                    break;
                case BluetoothServiceStates.STATE_CONNECTED:
                    if (_isReceiver)
                    {
                        SetUi(BluetoothDialogUiStates.STATE_RECEIVER_CONNECTED);
                    }
                    else
                    {
                        SetUi(BluetoothDialogUiStates.STATE_TRANSMITTER_TRANSMIT_REQUEST);
                    }
                    break;
            }
        }

        /// <summary>
        /// Each matching ActionFound broadcast adds a new row, so a device that is reported twice
        /// is listed twice. Adding a row also switches the UI to the list.
        /// </summary>
        public void AddBluetoothDevice(BluetoothDevice device)
        {
            var deviceView = new BluetoothDeviceView(Application.Context, device);
            deviceView.selectButtonClicked += HandleDeviceButtonClick;
            _buttonLinearLayout.AddView(deviceView);
            AddGradientBar(_buttonLinearLayout);
            SetUi(BluetoothDialogUiStates.STATE_TRANSMITTER_LIST_DEVICES);
        }

        /// <summary>
        /// Each call adds two children: a 10-pixel spacer and a bar rotated 180 degrees. If the
        /// group starts empty, each device adds three children. With the second device there are 6
        /// children, and child 6-4=2, the first device's bar, turns dark, so only the newest bar
        /// keeps the greenish background. From the sixth device on (18 children) the frame turns
        /// dark and the top bar becomes transparent.
        /// </summary>
        private void AddGradientBar(LinearLayout group)
        {
            var gap = new Space(Application.Context);
            gap.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, 10);
            group.AddView(gap);

            var gradientBar = new ImageView(Application.Context);
            var tlp = new ViewGroup.MarginLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            tlp.TopMargin = 0;
            gradientBar.SetPadding(0, 0, 0, 0);
            gradientBar.SetImageDrawable(_gradientBar);
            gradientBar.SetBackgroundResource(Resource.Mipmap.btn_greenish_dialog);
            gradientBar.Rotation = 180;
            group.AddView(gradientBar);

            if (group.ChildCount > 4)
            {
                group.GetChildAt(group.ChildCount - 4).SetBackgroundResource(Resource.Mipmap.btn_dark_dialog);
            }
            if (group.ChildCount > 15)
            {
                _topGradientBarImageView.SetBackgroundColor(Color.Transparent);
                _mainFrameLayout.SetBackgroundResource(Resource.Mipmap.btn_dark_dialog);
            }
            else
            {
                _topGradientBarImageView.SetBackgroundResource(Resource.Mipmap.btn_dark_dialog);
            }
        }

        /// <summary>
        /// The sender must be a BluetoothDeviceView. The connecting UI is shown at once, before the
        /// service reports its own state.
        /// </summary>
        private void HandleDeviceButtonClick(object sender, EventArgs e)
        {
            var device = ((BluetoothDeviceView)sender).Device;
            pairWithDevice(device);
            SetUi(BluetoothDialogUiStates.STATE_TRANSMITTER_CONNECTING);
        }

        /// <summary>
        /// This receiver is registered for three actions in InitializeBluetoothObjects and
        /// unregistered in ShutdownBluetooth. It calls back into the fragment it holds.
        /// </summary>
        private class Receiver : BroadcastReceiver
        {
            DialogBluetoothFragment _dialogBluetoothFragment;

            public Receiver(DialogBluetoothFragment frag)
            {
                _dialogBluetoothFragment = frag;
            }

            public override void OnReceive(Context context, Intent intent)
            {
                var action = intent.Action;
                if(action == BluetoothDevice.ActionFound)
                {
                    // Get Bluetooth device object from intent.
                    var device = (BluetoothDevice)intent.GetParcelableExtra(BluetoothDevice.ExtraDevice);
                    // Devices can be reported without a name, so the null check comes before the
                    // name filter.
                    if(device.Name != null && device.Name.Contains("PritaRen"))
                    {
                        //found a device with a name matching this application
                        _dialogBluetoothFragment.AddBluetoothDevice(device);
                    }
                }
                else if (action == BluetoothAdapter.ActionStateChanged && intent.GetIntExtra(BluetoothAdapter.ExtraState, 0) == (int)State.On)
                {
                    // The adapter has turned on after Enable, so the role's pairing step is run
                    // again.
                    _dialogBluetoothFragment.StartBluetoothCommunication();
                }
            }
        }

        /// <summary>
        /// The Handler is created on the UI thread in OnCreateView, so its messages are handled on
        /// that thread's looper, and the view updates they cause run there.
        /// </summary>
        private class BluetoothServiceHandler : Handler
        {
            DialogBluetoothFragment _dialogBluetoothFragment;
            public BluetoothServiceHandler(DialogBluetoothFragment frag)
            {
                _dialogBluetoothFragment = frag;
            }

            public override void HandleMessage(Message msg)
            {
                switch (msg.What)
                {
                    
                    case (int)BluetoothMessageTypes.MESSAGE_STATE_CHANGE:
                        _dialogBluetoothFragment.SetStateAndUi((BluetoothServiceStates)msg.Arg1);
                        break;
                    case (int)BluetoothMessageTypes.MESSAGE_READ:
                        // Arg1 holds the number of bytes read, so only that many bytes of the
                        // buffer are decoded into the chunk.
                        Java.Lang.String readMessage = new Java.Lang.String((byte[])msg.Obj, 0, msg.Arg1);
                        _dialogBluetoothFragment.receiveModelInformation(readMessage);
                        break;
                }
            }
        }
    }
}
