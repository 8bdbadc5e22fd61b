/*
 * Inflates the bound monitor layout and sets up its six slider views from the current model's
 * features. OnCreateView looks the sliders up in a fixed order and hands them, with a
 * FeatureEnumerator, to EnumerateFeatures. That method ties slider position i to feature index i.
 * Each slider whose feature is active gets a title and is shown, and every other slider is
 * collapsed.
 */
using Android.OS;
using Android.Util;
using Android.Views;
using MvvmCross.Binding.Droid.BindingContext;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Views;
using PritaRen.UI.Common;

namespace PritaRen.UI.Fragments
{
    [Android.Runtime.Register("pritaren.ui.fragments.DashboardMonitorFragment")]
    public class DashboardMonitorFragment : PritaRenFragmentBase<DashboardMonitorViewModel>
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = this.BindingInflate(Resource.Layout.fragment_dashboardmonitor, null);

            var featureSliders = GetSliders(view);
            // Built once per view creation from the model that is current at that moment, so the
            // titles follow that model until the view is created again.
            var featEnum = new FeatureEnumerator(this.Resources, this.ViewModel.CurrentModel, false);

            EnumerateFeatures(featureSliders, featEnum);

            return view;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
        }

        private static void EnumerateFeatures(MonitorSlider[] slider, FeatureEnumerator featEnum)
        {
            for (var i = 0; i < slider.Length; i++)
            {
                if (featEnum.IsFeatureActive(i))
                {
                    var sPort = featEnum.GetPortName(i);
                    var sFunc = featEnum.GetDescription(i);

                    // Joins the two strings as "description (port)"; a description "Foo" on port
                    // "P1" shows "Foo (P1)".
                    slider[i].Title = $"{sFunc} ({sPort})";
                    slider[i].Visibility = ViewStates.Visible;
                }
                else
                {
                    // Gone rather than Invisible, so an inactive slider takes no space in the
                    // layout.
                    slider[i].Visibility = ViewStates.Gone;
                }
            }
        }

        private MonitorSlider[] GetSliders(View view)
        {
            // Array order sets feature indices 0 to 5 for EnumerateFeatures; reordering these
            // entries changes which feature each slider shows.
            return new MonitorSlider[6]
            {
                view.FindViewById<MonitorSlider>(Resource.Id.topSliderAvc),
                view.FindViewById<MonitorSlider>(Resource.Id.topSliderTc),
                view.FindViewById<MonitorSlider>(Resource.Id.topSliderFtb),
                view.FindViewById<MonitorSlider>(Resource.Id.topSliderRtb),
                view.FindViewById<MonitorSlider>(Resource.Id.topSliderRear),
                view.FindViewById<MonitorSlider>(Resource.Id.topSliderDelay),
            };
        }
    }
}
