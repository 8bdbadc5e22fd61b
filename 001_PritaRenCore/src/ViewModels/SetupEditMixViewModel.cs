/*
 * Backs the mix editor. The mix being edited is taken from the mixes view model on each access,
 * and the helpers return names and ids of aux features and drive modes by index. Turning a drive
 * mode on or off for the mix updates its activation list and then pushes the whole mix to the CP.
 */
using System;
using MvvmCross.Platform;
using PritaRen.Core.Models;
using PritaRen.Core.Services;

namespace PritaRen.Core.ViewModels
{
    public class SetupEditMixViewModel : PritaRenViewModel
    {
        /// <summary>
        /// Read on every access, so it always follows the EditingMix the mixes view model currently
        /// holds.
        /// </summary>
        public Mix Mix { get { return Mvx.Resolve<SetupMixesViewModel>().EditingMix; } }

        public Model CurrentModel {	get	{ return PritaRenViewModel.Settings.CurrentModel; } }

        public int AuxFeatureCount { get { return CurrentModel.AuxFeaturesSetup.Count; } }

        public int DriveModeCount { get { return CurrentModel.DriveModes.Count; } }

        public void DeleteMix()
        {
            // The mix is deleted through the mixes view model, and then the screen navigates back.
            Mvx.Resolve<SetupMixesViewModel>().DeleteMix(Mix);
            Mvx.Resolve<IBackService>().GoBack();
        }

        public String GetAuxFeatureName(int i) { return CurrentModel.AuxFeaturesSetup[i].Name; }
        public String GetDriveModeName(int i) { return CurrentModel.DriveModes[i].Name; }
        public Byte GetDriveModeId(int i) { return CurrentModel.DriveModes[i].Id; }

        public void SetDriveModeEnabled (Byte driveModeId, Boolean enabled)
        {
            if (enabled)
            {
                // The check keeps each drive mode id in the list at most once.
                if (!Mix.ActivationDriveModes.Contains (driveModeId))
                {
                    Mix.ActivationDriveModes.Add (driveModeId);
                }
            }
            else
            {
                Mix.ActivationDriveModes.Remove (driveModeId);
            }
            // The mix is pushed after every call, even when the list did not change.
            Mvx.Resolve<SettingsToCPObserver>().PushMixToCP(Mix);
        }

        public Boolean GetDriveModeEnabled (Byte driveModeId)
        {
            return Mix.ActivationDriveModes.Contains (driveModeId);
        }
    }
}
