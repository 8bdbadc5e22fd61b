/*
 * Backs the setup page of the dashboard: all commands but the RF activity one open a screen
 * through ShowViewModel, and the current model and its aux feature list are read from Settings on
 * each access rather than stored. The four aux commands open the same SetupAuxViewModel and differ
 * only in the AuxFeatureNumber they pass, which tells that screen which feature to edit. The RF
 * activity command opens no screen; it raises RFActivityButtonClicked and leaves the response to
 * whoever subscribes.
 */
using MvvmCross.Core.ViewModels;
using PritaRen.Core.Models;
using System;
using System.Collections.Generic;

namespace PritaRen.Core.ViewModels
{
    public class DashboardSetupViewModel
        : PritaRenViewModel
    {		
        /// <summary>
        /// Read through Settings on each access, so the page reflects whichever model is current
        /// when the view reads it; no change is raised here when that model changes.
        /// </summary>
        public Model CurrentModel
        {
            get { return Settings.CurrentModel; }
        }

        /// <summary>
        /// Goes through Settings.CurrentModel each time, so after a model switch the list comes
        /// from the new model once the view reads it again.
        /// </summary>
        public IList<AuxFeatureSetup> AuxChannels
        {
            get
            {
                return Settings.CurrentModel.AuxFeaturesSetup;
            }
        }

        /// <summary>
        /// Each command getter builds a new MvxCommand on every read; the commands keep no state,
        /// so a view gets the same behaviour whichever instance it holds.
        /// </summary>
        public IMvxCommand SetupThrottleBrakeCommand
		{
			get
			{
                return new MvxCommand(() => ShowViewModel<SetupThrottleBrakeViewModel>());
			}
		}
        
        public IMvxCommand SetupSteeringCommand
		{
			get
			{
                return new MvxCommand(() => ShowViewModel<SetupSteeringViewModel>());
			}
		}

        /// <summary>
        /// AuxFeatureNumber is zero-based: Aux1 passes 0, Aux2 passes 1 and so on up to Aux4
        /// passing 3.
        /// </summary>
        public IMvxCommand SetupAux1Command
        {
            get
            {
                return new MvxCommand(() => ShowViewModel<SetupAuxViewModel>(new SetupAuxViewModelArgs() { AuxFeatureNumber = 0 }));
            }
        }                     
        public IMvxCommand SetupAux2Command
        {
            get
            {
                return new MvxCommand(() => ShowViewModel<SetupAuxViewModel>(new SetupAuxViewModelArgs() { AuxFeatureNumber = 1 }));
            }
        }                     
        public IMvxCommand SetupAux3Command
        {
            get
            {
                return new MvxCommand(() => ShowViewModel<SetupAuxViewModel>(new SetupAuxViewModelArgs() { AuxFeatureNumber = 2 }));
            }
        }                     
        public IMvxCommand SetupAux4Command
        {
            get
            {
                return new MvxCommand(() => ShowViewModel<SetupAuxViewModel>(new SetupAuxViewModelArgs() { AuxFeatureNumber = 3 }));
            }
        }

        /// <summary>
        /// Raised with this view model as sender and empty args; the null-conditional call means
        /// the command does nothing when no handler is attached.
        /// </summary>
        public event EventHandler RFActivityButtonClicked;

        public IMvxCommand ShowRFActivityCommand
        {
            get
            {
                return new MvxCommand(() => RFActivityButtonClicked?.Invoke(this, EventArgs.Empty));
            }
        }

        public IMvxCommand SetupTextGenCommand
        {
            get
            {
                return new MvxCommand(() => ShowViewModel<SetupTextGenViewModel>());
            }
        }

        public IMvxCommand SetupUpdaterCommand
        {
            get
            {
                return new MvxCommand(() => ShowViewModel<SetupUpdaterViewModel>());
            }
        }
        
        public IMvxCommand SetupAlertsCommand
        {
            get
            {
                return new MvxCommand(() => ShowViewModel<SetupAlertsViewModel>());
            }
        }

        public IMvxCommand SetupAvcCommand
        {
            get
            {
                return new MvxCommand(() => ShowViewModel<SetupAvcViewModel>());
            }
        }
        
        public IMvxCommand SetupBindingCommand
        {
            get
            {
                return new MvxCommand(() => ShowViewModel<SetupBindingViewModel>());
            }
        }

        public IMvxCommand SetupDriveModesCommand
        {
            get
            {
                return new MvxCommand(() => ShowViewModel<SetupDriveModesViewModel>());
            }
        }

        public IMvxCommand SetupMappingsCommand
        {
            get
            {
                return new MvxCommand(() => ShowViewModel<SetupMappingsViewModel>());
            }
        }

        public IMvxCommand SetupMixesCommand
        {
            get
            {
                return new MvxCommand(() => ShowViewModel<SetupMixesViewModel>());
            }
        }

        public IMvxCommand ShowModelMgmtCommand
        {
            get
            {
                // Opens model management directly with ShowViewModel, unlike
                // MainViewModel.ShowModelMgmtCommand, which goes through
                // ModelManagmentViewModel.ShowModelMgmt.
                return new MvxCommand(() => ShowViewModel<ModelManagmentViewModel>());
            }
        }

        public IMvxCommand SetupRossCommand
        {
            get
            {
                return new MvxCommand(() => ShowViewModel<SetupRossViewModel>());
            }
        }

        public IMvxCommand SetupTimersCommand
        {
            get
            {
                return new MvxCommand(() => ShowViewModel<SetupTimersViewModel>());
            }
        }     
          
        public IMvxCommand SetupTelemetryCommand
        {
            get
            {
                return new MvxCommand(() => ShowViewModel<SetupTelemetryViewModel>());
            }
        }     

        public IMvxCommand ShowSettingsCommand
        {
            get
            {
                return new MvxCommand(() => ShowViewModel<SettingsViewModel>());
            }
        }
    }
}
