/*
 * Edits one aux feature of the current drive mode, chosen by the number passed in navigation,
 * together with its single aux channel. The base channel-group class works on Values. This class
 * tells it which object to edit and which properties are shared across drive modes. It also
 * defines how a shared property is copied into the matching feature of every other drive mode.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using MvvmCross.Core.ViewModels;
using PritaRen.Core.Models;

namespace PritaRen.Core.ViewModels
{
    public class SetupAuxViewModelArgs
    {
        public int AuxFeatureNumber {get;set;}
    }

    public class SetupAuxViewModel : ChannelGroupViewModel<AuxSettings>
    {
        private int _auxFeatureNum;

        // <View properties>
        public Model CurrentModel
        {
            get { return PritaRenViewModel.Settings.CurrentModel; }
        }

        public int ChannelIndex
        {
            // Always 0 because Channels holds just the one aux channel.
            get { return 0; }
        }
        // </View properties>

        protected override void InitFromBundle(IMvxBundle parameters)
        {
            // The feature number must be read first, since UpdateProperties uses it to index
            // AuxFeatures and AuxChannels.
            _auxFeatureNum = parameters.Read<SetupAuxViewModelArgs>().AuxFeatureNumber;
            UpdateProperties();
            
            // These three property names are the ones treated as shared across drive modes; they
            // are set before the base initialization runs.
            SharedDriveModeProperties = new[] { "InputOtfButton", "TrimmerType", "TrimmerMomentaryOption" };
                
            base.InitFromBundle(parameters);
        }

        // Override base class and are notified when update must occur
        protected override void UpdateValuesOnDriveModeChanged()
        {
            Values = PritaRenViewModel.Settings.CurrentModel.CurrentDriveMode.AuxFeatures[_auxFeatureNum];
        }
    
        private void UpdateProperties()
        {
            UpdateValuesOnDriveModeChanged();

            Channels = new ObservableCollection<Channel>
            {
                CurrentModel.AuxChannels[_auxFeatureNum]
            };
        }

        protected override void SetAllDriveModesValues(PropertyInfo propInfo, object value)
        {
            foreach (var driveMode in PritaRenViewModel.Settings.CurrentModel.DriveModes)
            {
                // Other drive modes are matched by AuxChannelNumber, not by position; Single
                // throws if a mode has no such feature or has more than one. Skipping Values
                // leaves the source object untouched.
                var target = driveMode.AuxFeatures.Single(f => f.AuxChannelNumber == Values.AuxChannelNumber);
                if (target != Values)
                {
                    propInfo.SetValue (target, value);
                }
            }
        }
    }
}
