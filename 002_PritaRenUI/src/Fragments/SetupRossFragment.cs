/*
 * Inflates the bound fragment_setup_ross layout and returns it as the fragment's main view. All
 * content comes from bindings against SetupRossViewModel, no views are looked up in code, and
 * OnDestroyView only calls the base class.
 */
using Android.OS;
using Android.Views;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Shared.Attributes;
using PritaRen.Core.ViewModels;

namespace PritaRen.UI.Fragments
{
    [MvxFragmentAttribute(typeof(MainViewModel), Resource.Id.main_content, false)]
    public class SetupRossFragment : PritaRenFragmentBase<SetupRossViewModel>
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            MainView = this.BindingInflate(Resource.Layout.fragment_setup_ross, null);

            return MainView;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
        }
    }
}
