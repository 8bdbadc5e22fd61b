/*
 * Manages the current model's drive modes: adding them with an order number and a numbered name,
 * removing and refreshing them through the drive mode manager, and limiting how many may exist.
 * The limit depends on the kind of control that switches modes on the fly. The add button only
 * raises an event; AddDriveMode does the work when the view calls it.
 */
using System;
using System.Collections.ObjectModel;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using PritaRen.Core.Models;
using PritaRen.Core.Services;

namespace PritaRen.Core.ViewModels
{
    public class SetupDriveModesViewModel : PritaRenViewModel
    {
        private readonly ICPService _cp = Mvx.Resolve<ICPService>();
        /// <summary>
        /// Mode limits per switching control, applied in CanAddDriveMode.
        /// </summary>
        private static readonly int _MAX_DRIVE_MODES_TRIMMER = 5;
        private static readonly int _MAX_DRIVE_MODES_SWITCH = 3;
        private static readonly int _MAX_DRIVE_MODES_BUTTON = 2;
         
        public SystemSettings Settings { get { return PritaRenViewModel.Settings; } }
        
        public ObservableCollection<DriveMode> DriveModes { get { return Settings.CurrentModel.DriveModes; } }

        public IMvxCommand AddNewModeCommand
        {
            get { return new MvxCommand(() => this.AddNewModeClicked?.Invoke(this, EventArgs.Empty)); }
        }
        public event EventHandler AddNewModeClicked;

        public DriveMode AddDriveMode()
        {            
            var mode = Settings.CurrentModel.CreateDriveMode();
            // Count is read before the Add, so with two existing modes the new one gets SortOrder
            // 3 and its base name with " 3" appended.
            mode.SortOrder = DriveModes.Count + 1;
            mode.Name = mode.Name + " " + (DriveModes.Count+1);
            DriveModes.Add(mode);

            // Validation runs after the new mode is in the list, so the check covers it too.
            Settings.CurrentModel.ValidateAuxFeatureAcrossDriveModes();

            return mode;
        }

        public void RemoveDriveMode(DriveMode mode)
        {
            Mvx.Resolve<DriveModeManager>().Remove(mode);
        }

        public void ForceDriveModeRefresh(bool colorsOnly = false)
        {
            // The flag is inverted: the default call passes true and a colours-only call passes
            // false.
            Mvx.Resolve<DriveModeManager>().RefreshDriveModeTable(!colorsOnly);
        }

        public bool CanAddDriveMode()
        {
            Trimmer buttonType = Settings.CurrentModel.DriveModeOtfButton;
            // An ISwitchNorm control allows at most 3 modes, so adding stops once the count
            // reaches 3; buttons allow 2 and every other control allows 5.
            if (buttonType == Trimmer.ISwitchNorm)
            {
                return DriveModes.Count < _MAX_DRIVE_MODES_SWITCH;
            }
            else if (TrimmerHelper.IsButton(buttonType))
            {
                return DriveModes.Count < _MAX_DRIVE_MODES_BUTTON;
            }
            return DriveModes.Count < _MAX_DRIVE_MODES_TRIMMER;
        }

        public void ClearDriveModeButton(Trimmer otfButton)
        {
            // Locks on the service, as the binding calls do, so this toggle write does not
            // interleave with other CP calls made under the same lock.
            lock (_cp)
            {
                _cp.SetDigitalToggle(otfButton, false);  
            }
        }
    }
}
