namespace PritaRen.Core.Services
{
    /// <summary>
    /// Initialize runs before subscriptions are made; it returns the service used for early queries
    /// such as the center report, and StartMonitoring then starts the thread.
    /// </summary>
    public interface ICPBackgroundMonitor
    {
        /// <summary>
        /// Property to query if the service is already running.
        /// </summary>
        bool IsRunning { get; }

        /// <summary>
        /// Returns a postion for the Background Thread to start at.
        /// Does not effect the start, stop or relative use in AlertManager.
        /// Should be used for subscription checks such as getting
        /// CenterReport as Initialize is before subscription.
        /// </summary>
        /// <returns></returns>
        ICPService Initialize();

        /// <summary>
        /// Starts the thread.
        /// </summary>
        void StartMonitoring();
    }
}
