using Android.Bluetooth;
using Android.Content;
using Android.OS;
using MvvmCross.Platform;
using PritaRen.Core.Models;
using PritaRen.UI.Dialogs;
using System.Runtime.CompilerServices;

namespace PritaRen.UI.Common
{
    /// <summary>
    /// Runs one Bluetooth RFCOMM link at a time: AcceptThread listens, ConnectThread dials out,
    /// ConnectedThread owns the live socket, and every state change is posted to the handler as
    /// message what 0.
    /// </summary>
    public class BluetoothService
    {
        // Unique UUID for this application
        private const string NAME = "PritaRen";
        /// <summary>
        /// Both the listening server socket and outgoing sockets use this UUID, so only peers
        /// advertising the same service record can connect.
        /// </summary>
        private static Java.Util.UUID MY_UUID = Java.Util.UUID.FromString("021b445f-c338-4a2f-8d21-f1d1dc421d03");

        protected BluetoothAdapter _adapter;
        protected Handler _handler;
        private AcceptThread acceptThread;
        protected ConnectThread connectThread;
        private ConnectedThread connectedThread;
        protected BluetoothServiceStates _state;
        private string _connectedDeviceName;
        /// <summary>
        /// Resolved from MvvmCross when the field initializes, so SystemSettings must be registered
        /// before any BluetoothService is constructed.
        /// </summary>
        private string _deviceName = Mvx.Resolve<SystemSettings>().Username;

        public string BluetoothDeviceName
        {
            get
            {
                return _connectedDeviceName;
            }
        }

        public BluetoothService(Context context, Handler handler)
        {
            this._adapter = BluetoothAdapter.DefaultAdapter;
            // Renames the local adapter that other devices see, using the username read above.
            this._adapter.SetName("PritaRen " + _deviceName);

            this._handler = handler;
            this.SetState(BluetoothServiceStates.STATE_NONE);
        }

        /// <summary>
        /// Set the current state of the chat connection
        /// </summary>
        /// <param name="state">An integer defining the current connection state</param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void SetState(BluetoothServiceStates state)
        {
            this._state = state;
            // Handler message what 0 carries the new state as arg1; arg2 is unused (-1).
            this._handler.ObtainMessage((int)BluetoothMessageTypes.MESSAGE_STATE_CHANGE, (int)state, -1).SendToTarget();
        }

        /// <summary>
        /// Return the current connection state
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public BluetoothServiceStates GetState()
        {
            return this._state;
        }

        /// <summary>
        ///  Start the chat service, specifically start AcceptThread to begin a session in listening mode
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Start()
        {
            // Cancel any thread attempting to make a connection
            if (this.connectThread != null) { this.connectThread.Cancel(); this.connectThread = null; }
            // Cancel any thread currently running a connection
            if (this.connectedThread != null) { this.connectedThread.Cancel(); this.connectedThread = null; }
            // An existing accept thread is kept rather than restarted, so calling Start twice
            // leaves a single listener.
            if (this.acceptThread == null)
            {
                this.acceptThread = new AcceptThread(this);
                this.acceptThread.Start();
            }
            this.SetState(BluetoothServiceStates.STATE_LISTEN);
        }

        /// <summary>
        /// Start the ConnectThread to initiate a connection to a remote device
        /// </summary>
        /// <param name="device">The BluetoothDevice to connect</param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Connect(BluetoothDevice device)
        {
            // Cancel any thread attempting to make a connection
            if (_state == BluetoothServiceStates.STATE_CONNECTING)
            {
                // An outgoing attempt is only cancelled when the state says connecting; otherwise
                // the reference is simply replaced below.
                if (this.connectThread != null) { this.connectThread.Cancel(); this.connectThread = null; }
            }
            // Cancel any thread currently running a connection
            if (this.connectedThread != null) { this.connectedThread.Cancel(); this.connectedThread = null; }

            // Start the thread to connect with the given device
            this.connectThread = new ConnectThread(device, this);
            this.connectThread.Start();
            // The name is recorded before the connection succeeds; ConnectionLost clears it again
            // when the link drops, but a failed attempt leaves it set.
            this._connectedDeviceName = device.Name;
            this.SetState(BluetoothServiceStates.STATE_CONNECTING);
        }

        /// <summary>
        /// Start the ConnectedThread to begin managing a Bluetooth connection
        /// </summary>
        /// <param name="socket"></param>
        /// <param name="device"></param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Connected(BluetoothSocket socket, BluetoothDevice device)
        {
            // Cancel the thread that completed the connection
            if (this.connectThread != null) { this.connectThread.Cancel(); this.connectThread = null; }
            // Cancel any thread currently running a connection
            if (this.connectedThread != null) { this.connectedThread.Cancel(); this.connectedThread = null; }
            // Cancel the accept thread because we only want to connect to one device
            if (this.acceptThread != null) { this.acceptThread.Cancel(); this.acceptThread = null; }

            // Start the thread to manage the connection and perform transmissions
            this.connectedThread = new ConnectedThread(socket, this);
            this.connectedThread.Start();
            // The accept thread is cancelled first because only one remote device is served at a
            // time.
            this._connectedDeviceName = device.Name;
            this.SetState(BluetoothServiceStates.STATE_CONNECTED);
        }

        /// <summary>
        /// Stop all threads
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Stop()
        {
            if (this.connectThread != null) { this.connectThread.Cancel(); this.connectThread = null; }
            if (this.connectedThread != null) { this.connectedThread.Cancel(); this.connectedThread = null; }
            if (this.acceptThread != null) { this.acceptThread.Cancel(); this.acceptThread = null; }
            // STATE_NONE makes a running AcceptThread close any socket it still accepts.
            this.SetState(BluetoothServiceStates.STATE_NONE);
        }

        public void Write(byte[] @out)
        {
            ConnectedThread thread;
            // Only the thread reference is taken under the lock, so a slow write never blocks
            // state changes; a silent return drops data when not connected.
            lock (this)
            {
                if (this._state != BluetoothServiceStates.STATE_CONNECTED) return;
                thread = this.connectedThread;
            }
            thread.Write(@out);
        }

        /// <summary>
        /// Moves back to listening; ConnectThread then calls Start to rebuild the listener.
        /// </summary>
        private void ConnectionFailed()
        {
            this.SetState(BluetoothServiceStates.STATE_LISTEN);
        }

        /// <summary>
        /// Indicate that the connection was lost and notify the UI Activity; Start then rebuilds
        /// the listener that Connected cancelled, as ConnectThread does after ConnectionFailed.
        /// </summary>
        public void ConnectionLost()
        {
            this.SetState(BluetoothServiceStates.STATE_LISTEN);
            this._connectedDeviceName = null;
            this.Start();
        }

        /// <summary>
        /// This thread runs while listening for incoming connections.
        /// It behaves like a server-side client.
        /// It runs until a connection is accepted (or until cancelled)
        /// </summary>
        private class AcceptThread : Java.Lang.Thread
        {
            private BluetoothServerSocket mmServerSocket;
            private BluetoothService _service;

            public AcceptThread(BluetoothService service)
            {
                this._service = service;

                // Create a new listening server socket
                BluetoothServerSocket tmp = null;
                try
                {
                    // On failure the socket stays null, and Run then throws on Accept and leaves
                    // the loop at once.
                    tmp = this._service._adapter.ListenUsingRfcommWithServiceRecord(BluetoothService.NAME, BluetoothService.MY_UUID);
                }
                catch (System.Exception)
                {
                }
                this.mmServerSocket = tmp;
            }

            public override void Run()
            {
                this.Name = "AcceptThread";
                BluetoothSocket socket = null;

                // Listen to the server socket if not connected
                while (this._service._state != BluetoothServiceStates.STATE_CONNECTED)
                {
                    try
                    {
                        // This is a blocking call and will only return on a successful connection or an exception
                        socket = this.mmServerSocket.Accept();
                    }
                    catch (System.Exception)
                    {
                        // Any accept error, including the one raised by Cancel closing the server
                        // socket, ends the thread.
                        break;
                    }

                    // If a connection was accepted
                    if (socket != null)
                    {
                        // Locks the thread object, not the service; the service methods it calls
                        // take their own synchronized lock.
                        lock (this)
                        {
                            switch (this._service._state)
                            {
                                case BluetoothServiceStates.STATE_LISTEN:     // Situation normal. Start the connected thread.
                                case BluetoothServiceStates.STATE_CONNECTING: // Situation normal. Start the connected thread.
                                    this._service.Connected(socket, socket.RemoteDevice);
                                    break;
                                // An incoming socket is refused when the service is stopped or
                                // already linked, so a second peer can't take over.
                                case BluetoothServiceStates.STATE_NONE:       // Either not ready or already connected. Terminate new socket.
                                case BluetoothServiceStates.STATE_CONNECTED:
                                    try
                                    {
                                        socket.Close();
                                    }
                                    catch (System.Exception)
                                    {
                                    }
                                    break;
                            }
                        }
                    }
                }
            }

            public void Cancel()
            {
                try
                {
                    this.mmServerSocket.Close();
                }
                catch (System.Exception)
                {
                }
            }
        }

        /// <summary>
        /// Thread to initiate an outgoing connection.
        /// It runs straight through, unless connection fails.
        /// </summary>
        protected class ConnectThread : Java.Lang.Thread
        {
            private BluetoothSocket mmSocket;
            private BluetoothDevice mmDevice;
            private BluetoothService _service;

            public ConnectThread(BluetoothDevice device, BluetoothService service)
            {
                this.mmDevice = device;
                this._service = service;

                // Get a BluetoothSocket for a connection with the given BluetoothDevice
                BluetoothSocket tmp = null;
                try
                {
                    tmp = device.CreateRfcommSocketToServiceRecord(BluetoothService.MY_UUID);
                }
                catch (System.Exception)
                {
                }
                this.mmSocket = tmp;
            }

            public override void Run()
            {
                this.Name = "ConnectThread";

                // Always cancel discovery because it will slow down a connection
                this._service._adapter.CancelDiscovery();

                // Make a connection to the BluetoothSocket
                try
                {
                    //connect to the previously paired remote device
                    this.mmSocket.Connect();
                }
                catch (System.Exception)
                {
                    // Close the socket
                    this._service.ConnectionFailed();
                    // Very likely the IO stream has still not yet been cleared from the other connection, so force close and restart

                    try
                    {
                        this.mmSocket.Close();
                    }
                    catch (System.Exception) { }
                    // Start the service over to restart listening mode
                    this._service.Start();
                    // Returns without calling Connected, so a failed attempt never reaches
                    // STATE_CONNECTED.
                    return;
                }

                // Reset the ConnectThread because we're done
                lock (this)
                {
                    // Cleared before calling Connected so that Connected does not Cancel, and
                    // thereby close, the socket that has just connected.
                    this._service.connectThread = null;
                }

                // Start the connected thread
                this._service.Connected(this.mmSocket, this.mmDevice);
            }

            public void Cancel()
            {
                try
                {
                    this.mmSocket.Close();
                }
                catch (System.Exception)
                {
                }
            }
        }

        /// <summary>
        /// This thread runs during a connection with a remote device.
        /// It handles all incoming and outgoing transmissions.
        /// </summary>
        private class ConnectedThread : Java.Lang.Thread
        {
            private BluetoothSocket mmSocket;
            private System.IO.Stream mmInStream;
            private System.IO.Stream mmOutStream;
            private BluetoothService _service;

            public ConnectedThread(BluetoothSocket socket, BluetoothService service)
            {
                this.mmSocket = socket;
                this._service = service;

                System.IO.Stream tmpIn = null;
                System.IO.Stream tmpOut = null;

                // Get the BluetoothSocket input and output streams
                try
                {
                    tmpIn = socket.InputStream;
                    tmpOut = socket.OutputStream;
                }
                catch (System.Exception)
                {
                }

                this.mmInStream = tmpIn;
                this.mmOutStream = tmpOut;
            }

            public override void Run()
            {
                // Loops until the read throws; Cancel closes the socket, which ends the loop
                // without reporting ConnectionLost.
                while (true)
                {
                    try
                    {
                        // Read from the InputStream
                        byte[] buffer = new byte[1024];
                        // A fresh buffer is made for each read because the array is handed off to
                        // the UI thread; only the first 'bytes' entries are valid.
                        int bytes = this.mmInStream.Read(buffer, 0, buffer.Length);

                        // Send the obtained bytes to the UI Activity
                        this._service._handler.ObtainMessage((int)BluetoothMessageTypes.MESSAGE_READ, bytes, -1, buffer).SendToTarget();
                    }
                    catch (System.Exception)
                    {
                        // start listening for another connection, unless Stop or a newer link
                        // cancelled this one
                        lock (this._service)
                        {
                            if (this._service.connectedThread == this) this._service.ConnectionLost();
                        }
                        break;
                    }
                }
            }

            /// <summary>
            /// Write to the connected OutStream.
            /// </summary>
            /// <param name="buffer"></param>
            public void Write(byte[] buffer)
            {
                try
                {
                    this.mmOutStream.Write(buffer, 0, buffer.Length);

                    // Share the sent message back to the UI Activity
                    this._service._handler.ObtainMessage((int)BluetoothMessageTypes.MESSAGE_WRITE, -1, -1, buffer).SendToTarget();
                }
                catch (System.Exception)
                {
                }
            }

            public void Cancel()
            {
                try
                {
                    this.mmSocket.Close();
                }
                catch (System.Exception)
                {
                }
            }
        }
    }
}
