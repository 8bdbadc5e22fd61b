using Newtonsoft.Json;
using MvvmCross.Platform;

namespace PritaRen.Core
{
    /// <summary>
    /// Signature for handlers that receive app lifecycle changes described by
    /// AppStateChangedEventArgs.
    /// </summary>
    public delegate void AppStateChangedEventHandler(object sender, AppStateChangedEventArgs e);
} // end of namespace PritaRen.Core




namespace PritaRen.Core
{
    public enum AppStateEventType
    {
        Start,
        Resume,
        Paused,
        Stop,
        Destroy,
        /// <summary>
        /// Comes in addition to the standard lifecycle stages and marks the user choosing to leave
        /// the app.
        /// </summary>
        UserLeaveHint
    };

} // end of namespace PritaRen.Core
