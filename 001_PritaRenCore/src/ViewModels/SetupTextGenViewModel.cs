namespace PritaRen.Core.ViewModels
{
    /// <summary>
    /// Has no members of its own: the screen reads the text generator lines from MonitorStatus.
    /// </summary>
    public class SetupTextGenViewModel : PritaRenViewModel
    {
    }
}
