namespace PritaRen.Core.ViewModels
{
    /// <summary>
    /// Has no members of its own: the screen reads the CP version and opens the updater itself.
    /// </summary>
    public class SetupUpdaterViewModel : PritaRenViewModel
    {
    }
}
