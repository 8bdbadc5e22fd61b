using System;
using System.Collections.ObjectModel;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using PritaRen.Core.Models;
using PritaRen.Core.Services;

namespace PritaRen.Core.ViewModels
{
    /// <summary>
    /// The mixes of the current model. A mix's place in the list is its CP slot; the settings
    /// observer pushes the mixes when the list changes. The edit screen reads the mix being edited
    /// from this singleton.
    /// </summary>
    public class SetupMixesViewModel : PritaRenViewModel
    {
        /// <summary>
        /// The CP has 16 mix slots.
        /// </summary>
        private const int MAX_MIXES = 16;

        public ObservableCollection<Mix> Mixes { get { return PritaRenViewModel.Settings.CurrentModel.Mixes; } }

        public bool CanCreateMix { get { return Mixes.Count < MAX_MIXES; } }

        private Mix _editingMix;
        public Mix EditingMix
        {
            get { return _editingMix; }
            set
            {
                if (_editingMix == value)
                {
                    return;
                }
                _editingMix = value;
                RaisePropertyChanged(() => EditingMix);
            }
        }

        /// <summary>
        /// The view checks CanCreateMix and calls AddMix itself.
        /// </summary>
        public IMvxCommand AddNewMixCommand => new MvxCommand(() => AddNewMixClicked?.Invoke(this, EventArgs.Empty));
        public event EventHandler AddNewMixClicked;

        public Mix AddMix()
        {
            var mix = new Mix { Name = Mvx.Resolve<ILocalizedStringService>().DefaultMixName };
            Mixes.Add(mix);
            return mix;
        }

        /// <summary>
        /// Called by the view with the tapped mix; opens it in the edit screen.
        /// </summary>
        public void EditMixCommand(Mix mix)
        {
            EditingMix = mix;
            ShowViewModel<SetupEditMixViewModel>();
        }

        /// <summary>
        /// The mixes after the deleted one move down a slot. EditingMix stays, as the edit screen
        /// still unhooks from it while it closes.
        /// </summary>
        public void DeleteMix(Mix mix)
        {
            Mixes.Remove(mix);
        }
    }
}
