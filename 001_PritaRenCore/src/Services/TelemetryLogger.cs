using System.ComponentModel;

namespace PritaRen.Core.Services
{
    /// <summary>
    /// Hands each raw telemetry packet to the telemetry-file writer. The packet is the sender of
    /// the notice, so a listener keeps the bytes it was told even when the next packet follows.
    /// </summary>
    public class TelemetryLogger : INotifyPropertyChanged
    {
        private static readonly TelemetryLogger _instance = new TelemetryLogger();
        private byte[] _currentPacket;

        public static TelemetryLogger GetInstance()
        {
            return _instance;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public byte[] CurrentPacket
        {
            get { return _currentPacket; }
            set
            {
                _currentPacket = value;
                PropertyChanged?.Invoke(value, new PropertyChangedEventArgs(nameof(CurrentPacket)));
            }
        }
    }
}
