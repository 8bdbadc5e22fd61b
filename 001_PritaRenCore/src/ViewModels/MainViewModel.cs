/*
 * Acts as the root view model: starting it shows the dashboard, and its commands open drive modes
 * and model management. Settings is exposed as an instance property for binding.
 */
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using PritaRen.Core.Models;

namespace PritaRen.Core.ViewModels
{
    public class MainViewModel
        : PritaRenViewModel
    {
        public override void Start()
        {
            base.Start();
            ShowViewModel<DashboardViewModel>();
        }

        public override void OnViewShowing()
        {
            base.OnViewShowing();
        }

        public override void OnViewHiding()
        {
            base.OnViewHiding();
        }

        /// <summary>
        /// Exposes the static PritaRenViewModel.Settings so views can bind to it as an instance
        /// property.
        /// </summary>
        public SystemSettings Settings
        {
            get { return PritaRenViewModel.Settings; }
        }

        public IMvxCommand ShowDriveModesCommand
		{
			get
			{
                return new MvxCommand(() => ShowViewModel<SetupDriveModesViewModel>());
			}
		}

        public IMvxCommand ShowModelMgmtCommand
        {
            get
            {
                // Goes through ModelManagmentViewModel.ShowModelMgmt with this view model;
                // ShowModelMgmtDirectlyCommand skips that helper and opens the screen with plain
                // ShowViewModel, and being internal it is reachable only from this assembly.
                return new MvxCommand(() => ModelManagmentViewModel.ShowModelMgmt(this));
            }
        }

        internal IMvxCommand ShowModelMgmtDirectlyCommand
        {
            get
            {
                return new MvxCommand(() => ShowViewModel<ModelManagmentViewModel>());
            }
        }
    }
}
