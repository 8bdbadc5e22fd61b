/*
 * Hosts the dashboard ViewPager with the view model's pages and a row of dot indicators. The
 * layout holds two pagers, and SetupViewPagerAndIndicators picks one by SupportsTelemetry and
 * sizes the dot array to match. It must run before the adapter is set. Page changes come from a
 * one-shot DefaultPage at creation and from PageChangeRequested events. Both are mapped to an
 * index and applied on the UI thread, and each page selection repaints the dots.
 */
using Android.OS;
using Android.Support.V4.View;
using MvvmCross.Binding.Droid.BindingContext;
using PritaRen.Core.Models;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Views;
using Android.Views;
using Android.Widget;
using MvvmCross.Droid.Shared.Attributes;
using System.Threading.Tasks;

namespace PritaRen.UI.Fragments
{
    [MvxFragment(typeof(MainViewModel), Resource.Id.DashboardSectionContainerFragment, false)]
    [Android.Runtime.Register("pritaren.ui.fragments.DashboardFragment")]
    public class DashboardFragment : PritaRenFragmentBase<DashboardViewModel>
    {
        private ViewPager _pager;
        private ImageView[] _indicators;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            View view = this.BindingInflate(Resource.Layout.fragment_dashboard, null);
            SetupViewPagerAndIndicators(view);
            // _pager is only assigned by SetupViewPagerAndIndicators, so that call has to come
            // first.
            _pager.Adapter = new MvxPagerFragmentAdapter(Activity, ChildFragmentManager, ViewModel.Pages);
            _pager.PageSelected += OnPageSelected;
            // With the limit equal to the page count, every page fragment stays alive instead of
            // being rebuilt as the user swipes away.
            _pager.OffscreenPageLimit = ViewModel.Pages.Count;
            if (ViewModel.DefaultPage != null)
            {
                SetPagerPage(ViewModel.DefaultPage.Value);
                // Cleared after use so a later OnCreateView does not jump back to the same page.
                ViewModel.DefaultPage = null;
            }

            // Removing before adding keeps a single subscription if the view is created again.
            ViewModel.PageChangeRequested -= HandlePageChangeRequest;
            ViewModel.PageChangeRequested += HandlePageChangeRequest;
            return view;
        }

        private int PageActionToIndex(DashboardPageChangeAction page)
        {
            switch (page)
            {
                case DashboardPageChangeAction.Dashboard: return 0;
                // The telemetry page comes right after the home page (DashboardViewModel.Pages).
                case DashboardPageChangeAction.Telemetry: return 1;
            }
            // Any other action falls back to the first page.
            return 0;
        }

        private void SetPagerPage(DashboardPageChangeAction page)
        {
            int fragmentIndex = PageActionToIndex(page);
            // Hopping to a worker and back queues the page change on the UI thread instead of
            // running it inline, so it happens after the current UI work.
            Task.Run(() =>
            {
                Activity.RunOnUiThread(() =>
                {
                    _pager.SetCurrentItem(fragmentIndex, true);
                });
            });
        }

        private void SetupViewPagerAndIndicators(View view)
        {
            // Four dots with telemetry, three without; the first three dot views are always used.
            _indicators = new ImageView[ViewModel.SupportsTelemetry ? 4 : 3];
            _indicators[0] = view.FindViewById<ImageView>(Resource.Id.dotNavImg1);
            _indicators[1]= view.FindViewById<ImageView>(Resource.Id.dotNavImg2);
            _indicators[2]= view.FindViewById<ImageView>(Resource.Id.dotNavImg3);
            ImageView dot4 = view.FindViewById<ImageView>(Resource.Id.dotNavImg4);
            if (ViewModel.SupportsTelemetry)
            {
                _indicators[3] = dot4;
                _pager = view.FindViewById<ViewPager>(Resource.Id.dashViewPager);
                _pager.Visibility = ViewStates.Visible;
                view.FindViewById<ViewPager>(Resource.Id.dashViewPagerNoTel).Visibility = ViewStates.Gone;
            }
            else
            {
                // Without telemetry the fourth dot is hidden and left out of the array, so
                // OnPageSelected only walks three dots.
                dot4.Visibility = ViewStates.Gone;
                _pager = view.FindViewById<ViewPager>(Resource.Id.dashViewPagerNoTel);
                view.FindViewById<ViewPager>(Resource.Id.dashViewPager).Visibility = ViewStates.Gone;
            }
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // Unsubscribes so a view model that outlives this view stops calling into it.
            ViewModel.PageChangeRequested -= HandlePageChangeRequest;
        }

        private void HandlePageChangeRequest(object sender, DashboardViewModelArgs args)
        {
            SetPagerPage(args.Page);
        }

        private void OnPageSelected(object sender, ViewPager.PageSelectedEventArgs e)
        {
            for (int i=0; i < _indicators.Length; i++)
            {
                // For example, Position 1 paints the second dot selected and every other dot
                // unselected.
                _indicators[i].SetImageResource(e.Position == i ? Resource.Drawable.nav_dot_selected : Resource.Drawable.nav_dot_unselected);
            }
        }
    }
}
