namespace PritaRen.UI.Dialogs
{
    /// <summary>
    /// Specific to MvvmCross.
    /// </summary>
    public enum DialogResult
    {
        Ok,
        Cancel
    }

    /// <summary>
    /// Button layout options for yes/no dialogs.
    /// </summary>
    public enum DialogYesNoButtonStyle
    {
        Dual,
        SingleLarge,
        None
    }

    /// <summary>
    /// The UI states for the bluetooth dialog.
    /// </summary>
    public enum BluetoothDialogUiStates
    {
        /// <summary>
        /// Bluetooth connection state hasn't been determined or bluetooth
        /// is disabled/not present.
        /// </summary>
        STATE_NO_BLUETOOTH_ERROR,
        /// <summary>
        /// This device has not pressed the button yet.  The other device has.
        /// </summary>
        STATE_RECEIVER_SEARCHING,
        /// <summary>
        /// Bluetooth connection is being established.
        /// </summary>
        STATE_RECEIVER_CONNECTING,
        /// <summary>
        /// Bluetooth connection established.  Should now be able to send data.  Device
        /// is waiting to receive data.
        /// </summary>
        STATE_RECEIVER_CONNECTED,
        /// <summary>
        /// Request made from other device to transmit data.
        /// </summary>
        STATE_RECEIVER_TRANSMIT_REQUEST,
        /// <summary>
        /// This device has requested a transmit, but bluetooth is still searching for
        /// all visible pairable devices.
        /// </summary>
        STATE_TRANSMITTER_SEARCHING,
        /// <summary>
        /// A request has been made, and all visible pairable devices have been determined
        /// for user choice.
        /// </summary>
        STATE_TRANSMITTER_LIST_DEVICES,
        /// <summary>
        /// A connection has been established to the other device and data transfer request
        /// has been made.
        /// </summary>
        STATE_TRANSMITTER_CONNECTING,
        /// <summary>
        /// Transmit request granted, received, and begun.
        /// </summary>
        STATE_TRANSMITTER_TRANSMIT_REQUEST,
        /// <summary>
        /// Data has been sent to the receiver and is awaiting a status.
        /// </summary>
        STATE_TRANSMITTER_TRANSMITTING,
        /// <summary>
        /// Transfer either completed successfully or encountered errors and was given up on.
        /// </summary>
        STATE_TRANSMIT_FINISHED
    }

    /// <summary>
    /// Kinds of messages a Bluetooth handler receives.
    /// </summary>
    public enum BluetoothMessageTypes
    {
        MESSAGE_STATE_CHANGE,
        MESSAGE_WRITE,
        MESSAGE_READ
    }
}
