/*
 * Common base for the app's view models. It shares one static SystemSettings, resolves
 * MonitorStatus lazily from the container, tracks whether its view is shown through OnViewShowing
 * and OnViewHiding, and offers navigation commands. Dashboard navigation reuses the dashboard when
 * it is already shown instead of opening it again.
 */
using MvvmCross.Platform;
using MvvmCross.Core.ViewModels;
using PritaRen.Core.Models;
using PritaRen.Core.Services;

namespace PritaRen.Core.ViewModels
{
    public abstract class PritaRenViewModel : MvxViewModel
    {
        /// <summary>
        /// Because this is static, every view model sees the same settings object once any code
        /// assigns it.
        /// </summary>
        protected static SystemSettings Settings { get; set; }
        
        private MonitorStatus _monitor;
        public MonitorStatus MonitorStatus
        {
            get
            {
                if (_monitor == null)
                {
                    _monitor = Mvx.Resolve<MonitorStatus>();
                }
                return _monitor;
            }
        }

        private bool _isShown;
        public bool IsShown
        {
            get { return _isShown; }
            private set
            {
                if (Equals(_isShown, value))
                {
                    return;
                }
                _isShown = value;
                // ShowDashboardHomeCommand is raised together with IsShown so bindings re-read it
                // when visibility changes.
                RaisePropertyChanged(() => ShowDashboardHomeCommand);
                RaisePropertyChanged(() => IsShown);
            }
        }

        /// <summary>
        /// Each get of these command properties builds a new command object.
        /// </summary>
        public IMvxCommand ShowSplashScreenCommand => new MvxCommand(() => ShowViewModel<SplashScreenViewModel>());
        public IMvxCommand ShowDashboardHomeCommand => new MvxCommand(() => ShowDashboardHome());

        /// <summary>
        /// Goes back first, then shows the dashboard page; if the dashboard is shown at that point,
        /// ShowDashboardPage switches its page instead of navigating.
        /// </summary>
        public void ShowDashboardHome()
        {
            Mvx.Resolve<IBackService>().GoBack();
            ShowDashboardPage(DashboardPageChangeAction.Dashboard);
        }

        public IMvxCommand ShowModelSetupCommand => new MvxCommand(ShowModelSetup);
        public IMvxCommand GoBackCommand => new MvxCommand(() => Mvx.Resolve<IBackService>().GoBack());


        public virtual void OnViewShowing()
        {
            IsShown = true;
        }

        public virtual void OnViewHiding()
        {
            IsShown = false;
        }

        protected void ShowDashboardPage(DashboardPageChangeAction page)
        {
            // None means no page change, so nothing is shown.
            if (page == DashboardPageChangeAction.None) return;

            var dashboard = Mvx.Resolve<DashboardViewModel>();
            if (dashboard.IsShown)
            {
                dashboard.ShowPage(page);
            }
            else
            {
                ShowViewModel<DashboardViewModel>(new DashboardViewModelArgs { Page = page });
            }
        }

        private void ShowModelSetup()
        {
            // Closes the resolved MainViewModel, which the singleton locator makes the same
            // instance its view uses, before opening model setup.
            this.Close(Mvx.Resolve<MainViewModel>());
            ShowViewModel<ModelSetupViewModel>(new ModelSetupViewModelArgs { SetupMode = SetupMode.ModelSetup });
        }
    }
}
