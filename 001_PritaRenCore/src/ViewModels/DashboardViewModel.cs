/*
 * Runs the dashboard: it builds the list of page view models, tracks the current page and tells
 * the view when a page change is requested. InitFromBundle fills an initial list and takes an
 * optional DefaultPage from the navigation args while setting CurrentPage to Dashboard; acting on
 * DefaultPage is left to the view. Pages rebuilds the list on every read and adds the telemetry
 * page only when the current model supports telemetry. ShowPage, internal to the assembly, updates
 * CurrentPage and then raises PageChangeRequested.
 */
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using PritaRen.Core.Models;
using System;
using System.Collections.Generic;

namespace PritaRen.Core.ViewModels
{
    public class DashboardViewModelArgs
        : EventArgs
    {
        /// <summary>
        /// Defaults to Dashboard, so args built without a Page ask for the dashboard page.
        /// </summary>
        public DashboardPageChangeAction Page { get; set; } = DashboardPageChangeAction.Dashboard;
    }

    public class DashboardViewModel
        : PritaRenViewModel
    {		
        public SystemSettings SystemSettings
        {
            get { return Settings; }
        }

        protected override void InitFromBundle(IMvxBundle parameters)
        {
            // init our pages
            _dashboardPages = new List<MvxViewModel>()
            {
                Mvx.Resolve<DashboardHomeViewModel>(),
                Mvx.Resolve<DashboardMonitorViewModel>(),
                Mvx.Resolve<DashboardSetupViewModel>()
            };

            var incomingModel = parameters.Read<DashboardViewModelArgs>();
            // Only args that are read override DefaultPage; otherwise it stays null.
            if(incomingModel != null)
            {
                DefaultPage = incomingModel.Page;
            }
            // Set to Dashboard whatever DefaultPage is; the Equals check means nothing is raised
            // if _currentPage already holds Dashboard.
            CurrentPage = DashboardPageChangeAction.Dashboard;
        }

        private List<MvxViewModel> _dashboardPages;
        public List<MvxViewModel> Pages
        {
            get
            {
                // Rebuilt and resolved again on every read, and no change is raised for Pages, so
                // a switch in SupportsTelemetry shows only when the view reads Pages again. With
                // telemetry the order is Home, Telemetry, Monitor, Setup; without it, Home,
                // Monitor, Setup, so index 1 names a different page in each case.
                if(Settings.CurrentModel.SupportsTelemetry)
                {
                    _dashboardPages = new List<MvxViewModel>()
                    {
                        Mvx.Resolve<DashboardHomeViewModel>(),
                        Mvx.Resolve<DashboardTelemetryViewModel>(),
                        Mvx.Resolve<DashboardMonitorViewModel>(),
                        Mvx.Resolve<DashboardSetupViewModel>()
                    };
                }
                else
                {
                    _dashboardPages = new List<MvxViewModel>()
                    {
                        Mvx.Resolve<DashboardHomeViewModel>(),
                        Mvx.Resolve<DashboardMonitorViewModel>(),
                        Mvx.Resolve<DashboardSetupViewModel>()
                    };
                }

                return _dashboardPages;
            }
        }

        private DashboardPageChangeAction? _defaultPage;
        public DashboardPageChangeAction? DefaultPage
        {
            get
            {
                return _defaultPage;
            }
            set
            {
                if(Equals(_defaultPage, value))
                {
                    return;
                }
                _defaultPage = value;
                RaisePropertyChanged(() => DefaultPage);
            }
        }

        private DashboardPageChangeAction _currentPage;
        public DashboardPageChangeAction CurrentPage
        {
            get
            {
                return _currentPage;
            }
            set
            {
                if (Equals(_currentPage, value))
                {
                    return;
                }
                _currentPage = value;
                RaisePropertyChanged(() => CurrentPage);
            }
        }


        /// <summary>
        /// CurrentPage is set before the event so handlers see the new page; the event fires even
        /// for the current page, when the CurrentPage notification does not.
        /// </summary>
        internal void ShowPage(DashboardPageChangeAction page)
        {
            CurrentPage = page;
            PageChangeRequested?.Invoke(this, new DashboardViewModelArgs() { Page = page });
        }

        public event EventHandler<DashboardViewModelArgs> PageChangeRequested;

        public bool SupportsTelemetry
        {
            get
            {
                return Settings.CurrentModel.SupportsTelemetry;
            }
        }

        public bool ReceiverSupportsTelemetry
        {
            get
            {
                return Settings.CurrentModel.ReceiverSupportsTelemetry;
            }
        }

        public bool HasExternalTelemetryModule
        {
            get
            {
                return Settings.CurrentModel.HasExternalTelemetryModule;
            }
        }
    }
}
