/*
 * Implements back navigation by popping the top entry off the back stack of the fragment manager
 * given at construction.
 */
using Android.App;
using PritaRen.Core.Services;

namespace PritaRen.UI
{
    public class BackService : IBackService
    {
        private readonly FragmentManager _manager;

        public BackService(FragmentManager manager)
        {
            _manager = manager;
        }

        public void GoBack()
        {
            _manager.PopBackStack();
        }
    }
}
