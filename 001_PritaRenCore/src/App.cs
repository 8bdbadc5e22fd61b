using MvvmCross.Platform;
using MvvmCross.Platform.IoC;
using MvvmCross.Core.ViewModels;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using PritaRen.Core.ViewModels;

namespace PritaRen.Core
{
    /// <summary>
    /// Sets the splash screen as the start view model and registers shared settings and managers as
    /// singletons.
    /// </summary>
    public class App : MvxApplication
    {
        public App()
        {
            // register the appstart object
            Mvx.RegisterSingleton<IMvxAppStart>(() => new MvxAppStart<SplashScreenViewModel>());

            // register settings and all managers so they'll be singletons
            Mvx.RegisterSingleton(() => new SystemSettings());
            Mvx.RegisterSingleton(() => new MonitorStatus());
            Mvx.RegisterSingleton(() => new ModelManager());
            Mvx.RegisterSingleton(() => new DriveModeManager());
            Mvx.RegisterSingleton(() => new TrimmerManager());
            // The timer service and manager receive this App instance, so they are built with
            // access to the application object.
            Mvx.RegisterSingleton(() => new TimerService(this));
            Mvx.RegisterSingleton(() => new TimerManager(this));
            Mvx.RegisterSingleton(() => new AlertManager());
            
            // Every type ending in ViewModel becomes a lazy singleton, so each screen reuses one
            // view model instance and its state.
            this.CreatableTypes()
                .EndingWith("ViewModel")
                .AsTypes()
                .RegisterAsLazySingleton();
        }

        public event AppStateChangedEventHandler AppStateChanged;

        /// <summary>
        /// The sender must implement IMvxView or the cast throws; a view model that is not a
        /// PritaRenViewModel is passed on as null.
        /// </summary>
        public void NotifyAppStateChanged(object sender, AppStateEventType eventType)
        {
            var vm = ((MvvmCross.Core.Views.IMvxView)sender).ViewModel;
            AppStateChanged?.Invoke(sender, new AppStateChangedEventArgs(eventType, vm as PritaRenViewModel));
        }

        /// <summary>
        /// Swaps in a locator that resolves view models from the container, so navigation returns
        /// the registered singletons.
        /// </summary>
        protected override IMvxViewModelLocator CreateDefaultViewModelLocator()
        {
            return new SingletonViewModelLocator();
        }

    }
}
