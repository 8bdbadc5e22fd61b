/*
 * Acts on Settings.EditingModel through a ModelManager resolved once in the constructor: delete,
 * reset, duplicate, recolour and JSON backup. Reset is the one action that navigates, closing
 * MainViewModel and opening the setup wizard in Reset mode.
 */
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Newtonsoft.Json;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using System.Threading.Tasks;

namespace PritaRen.Core.ViewModels
{
    public class ModelPropertiesViewModel
        : PritaRenViewModel
    {
        public ModelPropertiesViewModel()
        {
            _manager = Mvx.Resolve<ModelManager>();
        }

        private ModelManager _manager;
        
        public Model EditingModel
        {
            get 
            {
                return Settings.EditingModel;
            }
        }

        public Model CurrentModel
        {
            get 
            {
                return Settings.CurrentModel;
            }
        }

        public bool CanDelete()
        {
            return _manager.CanDelete(EditingModel);
        }

        public bool Delete()
        {
            return _manager.Delete(EditingModel);
        }

        public void Reset()
        {
            _manager.Reset(EditingModel);
            // Wait blocks the calling thread for 300 ms between the reset and the navigation.
            Task.Delay(300).Wait();
            Close(Mvx.Resolve<MainViewModel>());
            Mvx.Resolve<ModelSetupViewModel>();
            // In Reset mode the wizard edits Settings.EditingModel in place, so this must still be
            // the model just reset.
            ShowViewModel<ModelSetupViewModel>(new ModelSetupViewModelArgs() { SetupMode = SetupMode.Reset});
        }

        public bool Duplicate()
        {
            // Returns false without copying when the manager refuses a new model.
            if (!_manager.CanCreate())
            {
                return false;
            }
            _manager.Duplicate(EditingModel);
            return true;
        }
        
        public void UpdateColor(string colorHex)
        {
            EditingModel.ModelColorHex = colorHex;
        }

        public string GetEditingModelBackupJson()
        {
            return JsonConvert.SerializeObject(EditingModel);
        }
    }
}
