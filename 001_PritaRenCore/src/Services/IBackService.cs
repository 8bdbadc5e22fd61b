namespace PritaRen.Core.Services
{
    /// <summary>
    /// Lets view models request back navigation without holding a reference to the page.
    /// </summary>
    public interface IBackService
    {
        /// <summary>
        /// A mechanism for ViewModels to call a "back" action that the
        /// backpage can respond to.
        /// </summary>
        void GoBack();
    }
}
