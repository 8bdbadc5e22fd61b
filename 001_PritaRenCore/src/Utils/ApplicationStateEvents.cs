/*
 * Declares the app lifecycle event kinds and the handler delegate that receives
 * AppStateChangedEventArgs.
 */
namespace PritaRen.Core.Utils
{
    public delegate void AppStateChangedEventHandler(object sender, AppStateChangedEventArgs e);

    public enum AppStateEventType
    {
        Created,
        Started,
        Resumed,
        Paused,
        Stopped,
        Destroyed,
        UserLeaveHint,
    }
}
