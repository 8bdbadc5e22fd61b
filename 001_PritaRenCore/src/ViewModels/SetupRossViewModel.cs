using PritaRen.Core.Models;

namespace PritaRen.Core.ViewModels
{
    public class SetupRossViewModel : PritaRenViewModel
    {
        /// <summary>
        /// The ROSS servo's group of the current drive mode, read on every access.
        /// </summary>
        public ChannelGroup Values
        {
            get { return PritaRenViewModel.Settings.CurrentModel.CurrentDriveMode.Ross; }
        }
    }
}
