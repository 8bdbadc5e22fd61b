// Stand-in for Android.Bluetooth: the adapter is a device of the host whose RFCOMM sockets are loopback TCP
// connections, so two copies of the app on one machine can talk; discovery finds the peers a setting names.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.Content;

namespace Android.Bluetooth
{
    public enum ScanMode { None = 20, Connectable = 21, ConnectableDiscoverable = 23 }

    public enum State { Off = 10, TurningOn = 11, On = 12, TurningOff = 13 }

    public sealed class BluetoothAdapter : Java.Lang.Object
    {
        public const string ActionDiscoveryFinished = "android.bluetooth.adapter.action.DISCOVERY_FINISHED";
        public const string ActionRequestDiscoverable = "android.bluetooth.adapter.action.REQUEST_DISCOVERABLE";
        public const string ExtraDiscoverableDuration = "android.bluetooth.adapter.extra.DISCOVERABLE_DURATION";
        public const string ActionStateChanged = "android.bluetooth.adapter.action.STATE_CHANGED";
        public const string ExtraState = "android.bluetooth.adapter.extra.STATE";

        private static BluetoothAdapter _default;

        public static BluetoothAdapter DefaultAdapter => _default ?? (_default = new BluetoothAdapter());

        internal static void Reset() => _default = null;

        internal string Name { get; private set; } = "Android";
        public bool IsEnabled { get; private set; } = true;
        public bool IsDiscovering { get; private set; }
        public ScanMode ScanMode { get; internal set; } = ScanMode.Connectable;

        /// <summary>Turns the adapter on a moment later, as Android does, and then sends STATE_CHANGED (On).</summary>
        public bool Enable()
        {
            if (IsEnabled) return true;
            Task.Run(async () =>
            {
                await Task.Delay(200);
                IsEnabled = true;
                // Only STATE_ON is sent, without the TURNING_ON broadcast or the previous-state
                // extra that Android sends.
                AndroidHost.Broadcasts.Send(new Intent(ActionStateChanged).PutExtra(ExtraState, (int)State.On));
            });
            return true;
        }

        public bool Disable()
        {
            // Turning off is immediate and sends no broadcast here, whereas Android turns off
            // asynchronously and broadcasts TURNING_OFF and then OFF.
            IsEnabled = false;
            return true;
        }

        public bool SetName(string name)
        {
            // Android returns false when the adapter is not on, but here the name is always taken.
            Name = name;
            return true;
        }

        /// <summary>Finds the peers of setting PRITAREN_BT_PEERS (NAME=PORT;...): a FOUND broadcast for each, then DISCOVERY_FINISHED.</summary>
        public bool StartDiscovery()
        {
            if (!IsEnabled) return false;
            // No DISCOVERY_STARTED broadcast is sent, unlike Android.
            IsDiscovering = true;
            var peers = AndroidHost.Setting(AndroidHost.BluetoothPeersSetting, "").Split(';', StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Split('=')).Select(p => new BluetoothDevice(p[0].Trim(), int.Parse(p[1]))).ToList();
            Task.Run(async () =>
            {
                foreach (var peer in peers)
                {
                    await Task.Delay(100);
                    if (!IsDiscovering) return;
                    var found = new Intent(BluetoothDevice.ActionFound);
                    found.PutExtra(BluetoothDevice.ExtraDevice, peer);
                    AndroidHost.Broadcasts.Send(found);
                }
                await Task.Delay(100);
                CancelDiscovery();
            });
            return true;
        }

        public bool CancelDiscovery()
        {
            if (!IsDiscovering) return true;
            IsDiscovering = false;
            AndroidHost.Broadcasts.Send(new Intent(ActionDiscoveryFinished));
            return true;
        }

        /// <summary>Listens on this device's loopback port (setting PRITAREN_BT_PORT).</summary>
        public BluetoothServerSocket ListenUsingRfcommWithServiceRecord(string name, Java.Util.UUID uuid)
        {
            try
            {
                // The name and UUID are ignored here, whereas Android registers them as a service
                // record that connecting devices look up.
                var listener = new TcpListener(IPAddress.Loopback, int.Parse(AndroidHost.Setting(AndroidHost.BluetoothPortSetting, "0")));
                listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                listener.Start();
                return new BluetoothServerSocket(listener);
            }
            catch (SocketException e)
            {
                throw new Java.IO.IOException(e.Message);
            }
        }
    }

    public sealed class BluetoothDevice : Java.Lang.Object, Android.OS.IParcelable
    {
        public const string ActionFound = "android.bluetooth.device.action.FOUND";
        public const string ExtraDevice = "android.bluetooth.device.extra.DEVICE";

        internal BluetoothDevice(string name, int port)
        {
            Name = name;
            Port = port;
        }

        public string Name { get; }
        internal int Port { get; }

        /// <summary>
        /// The UUID is ignored, and Connect goes straight to the device's port, whereas Android
        /// uses the UUID to find the remote service.
        /// </summary>
        public BluetoothSocket CreateRfcommSocketToServiceRecord(Java.Util.UUID uuid) => new BluetoothSocket(this, null);
    }

    /// <summary>Accepts connections; each brings the name of the device that connects (its first line).</summary>
    public sealed class BluetoothServerSocket : Java.Lang.Object
    {
        private readonly TcpListener _listener;

        internal BluetoothServerSocket(TcpListener listener) { _listener = listener; }

        public BluetoothSocket Accept()
        {
            try
            {
                var client = _listener.AcceptTcpClient();
                var name = new StringBuilder();
                for (int b; (b = client.GetStream().ReadByte()) > 0 && b != '\n';) name.Append((char)b);
                return new BluetoothSocket(new BluetoothDevice(name.ToString(), 0), client);
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException)
            {
                throw new Java.IO.IOException(e.Message);
            }
        }

        public void Close() => _listener.Stop();
    }

    public sealed class BluetoothSocket : Java.Lang.Object
    {
        private TcpClient _client;

        internal BluetoothSocket(BluetoothDevice remote, TcpClient client)
        {
            RemoteDevice = remote;
            _client = client;
        }

        public BluetoothDevice RemoteDevice { get; }
        public Stream InputStream => new LinkStream(_client.GetStream());
        public Stream OutputStream => new LinkStream(_client.GetStream());

        /// <summary>Connects to the device's port and names this device to it.</summary>
        public void Connect()
        {
            try
            {
                _client = new TcpClient();
                _client.Connect(IPAddress.Loopback, RemoteDevice.Port);
                var name = Encoding.UTF8.GetBytes(BluetoothAdapter.DefaultAdapter.Name + "\n");
                _client.GetStream().Write(name, 0, name.Length);
            }
            catch (SocketException e)
            {
                throw new Java.IO.IOException("read failed, socket might closed or timeout: " + e.Message);
            }
        }

        public void Close() => _client?.Close();

        /// <summary>A closed link throws IOException, as an RFCOMM stream does (not a 0-byte read).</summary>
        private sealed class LinkStream : Stream
        {
            private readonly NetworkStream _inner;

            public LinkStream(NetworkStream inner) { _inner = inner; }

            public override int Read(byte[] buffer, int offset, int count)
            {
                try
                {
                    var read = _inner.Read(buffer, offset, count);
                    if (read == 0) throw new Java.IO.IOException("bt socket closed, read return: -1");
                    return read;
                }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException)
                {
                    throw new Java.IO.IOException(e.Message);
                }
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                try { _inner.Write(buffer, offset, count); }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException) { throw new Java.IO.IOException(e.Message); }
            }

            public override bool CanRead => true;
            public override bool CanSeek => false;
            public override bool CanWrite => true;
            public override long Length => throw new NotSupportedException();
            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
            public override void Flush() { }
            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();
        }
    }
}
