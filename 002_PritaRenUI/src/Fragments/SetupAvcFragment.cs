/*
 * Hosts the AVC setup screen in the main view model's content frame. All of its behaviour comes
 * from the data bindings in the inflated layout; the fragment adds no handlers or state of its
 * own.
 */
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.FullFragging.Fragments;
using MvvmCross.Droid.Shared.Attributes;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Common;
using PritaRen.UI.Views;

namespace PritaRen.UI.Fragments
{
    [MvxFragment(typeof(MainViewModel), Resource.Id.content_frame)]
    [Android.Runtime.Register("pritaren.ui.fragments.SetupAvcFragment")]
    public class SetupAvcFragment : PritaRenFragmentBase<SetupAvcViewModel>
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // Inflated with no parent; the result is kept in MainView and returned as the
            // fragment's root view.
            MainView = this.BindingInflate(Resource.Layout.fragment_setup_avc, null);
            
            return MainView;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
        }
    }
}
