namespace PritaRen.Core.ViewModels
{
    /// <summary>
    /// Has no members of its own: the screen picks the firmware file and updates the CP itself.
    /// </summary>
    public class UpdaterViewModel : PritaRenViewModel
    {
    }
}
