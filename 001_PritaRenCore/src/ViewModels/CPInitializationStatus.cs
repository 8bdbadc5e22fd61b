/*
 * Two enums: the CP initialization outcomes and the three setup modes.
 */
namespace PritaRen.Core.ViewModels
{
    public enum CPInitializationStatus
    {
        Initializing,
        NotPresent,
        VersionMismatch
    }

    public enum SetupMode
    {
        Reset, ModelSetup, CreateNew
    }
}
