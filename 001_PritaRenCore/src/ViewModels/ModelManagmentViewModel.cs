/*
 * Lists the models held in the shared system settings and turns user actions into model-manager
 * calls and screen changes. The three button commands only raise events for the view to handle.
 * ActivateModel, EditModel, CreateNewModel and ImportModel each check or reset state in the shared
 * settings before acting or navigating. ShowModelMgmt is a static entry that looks at which
 * screens are showing and then does nothing, goes back, or opens this screen.
 */
using System;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using System.Collections.ObjectModel;
using Newtonsoft.Json;

namespace PritaRen.Core.ViewModels
{
    public class ModelManagmentViewModel : PritaRenViewModel
    {
        private ModelManager _manager;
        private IWarningManager _warningManager;
		
        public ModelManagmentViewModel()
        {
            _manager = Mvx.Resolve<ModelManager>();
            _warningManager = Mvx.Resolve<IWarningManager>();
        }

        public SystemSettings Settings { get { return PritaRenViewModel.Settings; } }
        /// <summary>
        /// Returns the collection that lives in the shared settings, so additions made by the
        /// manager show up here without a copy.
        /// </summary>
        public ObservableCollection<Model> Models { get { return Settings.Models; } }

        public IMvxCommand CreateNewModelCommand
        {
            // Each read builds a new command, and running it only raises CreateNewModelClicked;
            // the actual work is left to whoever subscribes.
            get { return new MvxCommand(() => this.CreateNewModelClicked?.Invoke(this, EventArgs.Empty)); }
        }
        public event EventHandler CreateNewModelClicked;

        public IMvxCommand ImportFromSDCommand
        {
            get { return new MvxCommand(() => this.ImportFromSDClicked?.Invoke(this, EventArgs.Empty)); }
        }
        public event EventHandler ImportFromSDClicked;

        public IMvxCommand ReceiveByBluetoothCommand
        {
            get { return new MvxCommand(() => this.ReceiveByBluetoothClicked?.Invoke(this, EventArgs.Empty)); }
        }
        public event EventHandler ReceiveByBluetoothClicked;

        public bool ActivateModel(Model model)
        {
            // Clears any model left in edit state before the manager switches the active model.
            Settings.EditingModel = null;
            return _manager.ActivateModel(model);
        }

        public void EditModel(Model model)
        {
            // The chosen model is passed on only through the shared EditingModel, so it must be
            // set before the properties screen is opened.
            Settings.EditingModel = model;
            ShowViewModel<ModelPropertiesViewModel>();
        }

        public string GetWarningDescription(EWarning warning)
        {
            return _warningManager.GetWarningDescription(warning);       
        }

        public bool CreateNewModel()
        {
            // Returns false without navigating when the manager refuses a new model.
            if (!_manager.CanCreate())
            {
                return false;
            }

            Close(Mvx.Resolve<MainViewModel>());
            ShowViewModel<ModelSetupViewModel>(new ModelSetupViewModelArgs{SetupMode = SetupMode.CreateNew});
            return true;
        }

        public static void ShowModelMgmt(MainViewModel callingModel)
        {
            // If this screen is already open, nothing happens; if the properties screen is open,
            // one step back is taken instead of opening a second management screen.
            if (Mvx.Resolve<ModelManagmentViewModel>().IsShown)
            {
                return;
            }
            if (Mvx.Resolve<ModelPropertiesViewModel>().IsShown)
            {
                callingModel.GoBackCommand.Execute();
                return;
            }

            callingModel.ShowModelMgmtDirectlyCommand.Execute();
        }

        public bool ImportModel(string modelJson)
        {
            if (!_manager.CanCreate())
            {
                return false;
            }

            Model model = new Model();
            try
            {
                // The JSON is applied onto a fresh Model, so fields missing from the JSON keep
                // Model's defaults; a parse error or a failure in AddNewModel is caught and
                // returned as false.
                JsonConvert.PopulateObject(modelJson, model);
                _manager.AddNewModel(model, true);
            }
            catch
            {
                return false;
            }

            return true;
        }
    }
}
