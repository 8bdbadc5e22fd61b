/*
 * Generic base for fragments bound to a PritaRenViewModel. It tells the view model when the view
 * is showing (OnResume) and hiding (OnDestroyView). It also lets scroll-wheel trimmers scroll the
 * page. On resume it looks in MainView for a footer layout or a scroll view, and only if one is
 * found it subscribes to MonitorStatus.TrimmerClicked. Scroll-up and scroll-down trims then post a
 * 50-pixel scroll to the main thread. Scrolling stays off until MainView holds a layout with one
 * of those IDs. The class also offers a not-implemented dialog and version label helpers.
 */
using System;
using System.Reflection;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Java.Lang;
using MvvmCross.Droid.FullFragging.Fragments;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Views;

namespace PritaRen.UI.Fragments
{
    public abstract class PritaRenFragmentBase<TViewModel> : MvxFragment<TViewModel> where TViewModel : PritaRenViewModel
    {
        private ScrollableVerticalFooterLayout _scrollFooterLayout;
        private ScrollView _scrollLayout;
        private int _ID = new System.Random().Next(1, 32767);

        /// <summary>
        /// True once either scroll target has been found; until then every OnResume retries the
        /// lookup.
        /// </summary>
        private bool ScrollInitialized => _scrollFooterLayout != null || _scrollLayout != null;

        protected View MainView { get; set; }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // Derived fragments call this and then inflate their own view, so this null result is
            // not the view they return.
            return null;
        }

        public override void OnResume()
        {
            base.OnResume();
            ViewModel?.OnViewShowing();
            if (!ScrollInitialized)
            {
                GetScrollLayout();
                if (ScrollInitialized)
                {
                    // Removing before adding keeps a single subscription across repeated resumes.
                    ViewModel.MonitorStatus.TrimmerClicked -= HandleTrimmerClicked;
                    ViewModel.MonitorStatus.TrimmerClicked += HandleTrimmerClicked;
                }
            }
        }

        public override void OnPause()
        {
            base.OnPause();
        }

        public override void OnStart()
        {
            base.OnStart();
        }

        public override void OnStop()
        {
            base.OnStop();
        }

        private void GetScrollLayout()
        {
            // The footer layout wins; the ScrollView is only looked for when no footer exists.
            // With no MainView both stay null and the lookup repeats on the next resume.
            _scrollFooterLayout = MainView?.FindViewById<ScrollableVerticalFooterLayout>(Resource.Id.MainContainer);
            if (_scrollFooterLayout == null)
            {
                _scrollLayout = MainView?.FindViewById<ScrollView>(Resource.Id.MainScrollView);
            }
        }

        private void Scroll(int dx, int dy)
        {
            if (_scrollFooterLayout != null)
            {
                // The footer layout scrolls at once, while the ScrollView animates the same
                // offset.
                _scrollFooterLayout.ScrollBy(dx, dy);
                return;
            }
            if (_scrollLayout != null)
            {
                _scrollLayout.SmoothScrollBy(dx, dy);
                return;
            }
        }

        private void HandleTrimmerClicked(object sender, Core.Models.ClickEventArgs e)
        {
            // Only Trim clicks from the two scroll-wheel trimmers act; every other click is
            // ignored.
            if (e.ClickType == Core.Models.ClickType.Trim)
            {
                if (e.Trimmer == Core.Models.Trimmer.ScrollWheelScrollUp)
                {
                    // Posted to the application's SynchronizationContext so the view scroll runs
                    // on the main thread. ScrollWheelScrollUp maps to dy +50 and
                    // ScrollWheelScrollDown to dy -50.
                    Android.App.Application.SynchronizationContext.Post(_ =>
                    {
                        Scroll(0, +50);
                    }, null);
                }
                else if (e.Trimmer == Core.Models.Trimmer.ScrollWheelScrollDown)
                {
                    Android.App.Application.SynchronizationContext.Post(_ =>
                    {
                        Scroll(0, -50);
                    }, null);
                }
            }
        }
        public override void OnDestroyView()
        {
            // The view model is told the view is hiding before the scroll subscription is dropped.
            ViewModel.OnViewHiding();
            if (ScrollInitialized)
            {
                ViewModel.MonitorStatus.TrimmerClicked -= HandleTrimmerClicked;
                // Clearing both targets makes ScrollInitialized false, so the next OnResume
                // repeats the lookup and subscription for the new view.
                _scrollFooterLayout = null;
                _scrollLayout = null;
            }
            base.OnDestroyView();
        }

        protected void ShowNotYetImplementedDialog()
        {
            var dialog = new Dialogs.DialogYesNoFragment();
            dialog.Message = Resource.String.settings_mode_not_implemented;
            dialog.YesButtonText = Resource.String.button_1_ok;
            // The dialog is shown through this fragment's FragmentManager under the tag
            // "SettingsDialog".
            dialog.Show(FragmentManager, "SettingsDialog");
        }

        protected void ShowVersionNumber(View view)
        {
            var label = view.FindViewById<TextView>(Resource.Id.TvVersion);
            if (label != null)
            {
                Version version = Assembly.GetExecutingAssembly().GetName().Version;
                // The minor part is zero-padded to two digits, so version 3.5 shows as "3.05".
                string versionText = $"{version.Major}.{version.Minor:D2}";
                label.SetText(versionText, TextView.BufferType.Normal);
            }
        }

        protected void ShowVersionNumberEx(View view)
        {
            TextView label = view.FindViewById<TextView>(Resource.Id.TvVersion2);
            if (label != null)
            {
                Version version = Assembly.GetExecutingAssembly().GetName().Version;
                // Minor and build are both zero-padded, so version 3.5.7 shows as "3.05.07".
                string versionText = $"{version.Major}.{version.Minor:D2}.{version.Build:D2}";
                label.SetText(versionText, TextView.BufferType.Normal);
            }
        }
    }
}
