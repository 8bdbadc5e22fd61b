namespace PritaRen.Core.Services
{
    /// <summary>
    /// Life cycle: Initialize, then Process repeated at each audit interval, then Release, which
    /// runs Process one final time. IsTriggered never overlaps a running Process, so an
    /// implementation does not have to lock against it.
    /// </summary>
    public interface IAlert
    {
        /// <summary>
        /// Allows for alerts to collect any system data on the onset
        /// of the alert.  For example, the TimerAlert will review the SGX to get the list of current timer values
        /// on start-up.
        /// 
        /// You can also subscribe to values here or during Process.  The AirDataMonitor
        /// chooses to subscribe in Process but it isn't required.
        /// </summary>
        void Initialize();

        /// <summary>
        /// This frees up the resources the alert system may be using.
        /// For example, the idle timer will unsubscribe from the TxVoltage values
        /// and timer updates so it stops asking for data.  The AirDataMonitor
        /// frees up the AdcSubscriptionService that allows for it to get continuous broadcast
        /// values.
        /// 
        /// When you release an alert, we will fire it a final time to ensure it
        /// cleans up its state.  For example, the TimerAlert will stop an audio playing that
        /// is still playing when the user switches off timers.
        /// </summary>
        void Release();

        /// <summary>
        /// This is where the actual work of comparing and firing an alert will occur.
        /// Alert Management will call this method based on it's auditing intervals.  For
        /// example, the AirDataMonitor may be called quite frequently as it is the system
        /// assuring RPM / Temperature / etc. don't go beyond a certain point.  The idle timer
        /// is called and performs its check down to the seconds.
        /// 
        /// The decision to fire an alert is assumed in this call.
        ///
        /// This method is is also called during the release of an IAlert. See
        /// the notes in Release.
        /// </summary>
        void Process();

        /// <summary>
        /// Query if the Alert is triggered or not.  This allows Alert Management to
        /// know what to do with it.
        /// </summary>
        /// <returns>True if triggered, false otherwise.  Note, you can be assured this method is
        /// never called while Process is occurring.</returns>
        bool IsTriggered();
    }
}
