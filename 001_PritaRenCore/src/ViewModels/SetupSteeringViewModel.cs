using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using MvvmCross.Core.ViewModels;
using PritaRen.Core.Models;

namespace PritaRen.Core.ViewModels
{
    /// <summary>
    /// Steering of the current drive mode, over the steering servo and the model's second
    /// steering servo or rear steering servo when it has one.
    /// </summary>
    public class SetupSteeringViewModel : ChannelGroupCurvesViewModel<SteeringSettings>
    {
        public Model CurrentModel
        {
            get { return PritaRenViewModel.Settings.CurrentModel; }
        }

        protected override void InitFromBundle(IMvxBundle parameters)
        {
            UpdateValuesOnDriveModeChanged();

            // Aux channel n is the servo after throttle plus n; 0 means the servo is not fitted.
            var auxChannels = new[]
            {
                CurrentModel.GasDualServoSteering ? CurrentModel.GasDualSteeringServoAuxChannel : 0,
                CurrentModel.ElecAws ? CurrentModel.ElecAwsRearServoAuxChannel : 0
            };
            Channels = new ObservableCollection<Channel>(new[] { CurrentModel.Channels[Model.STEERING_CHANNEL] }
                .Concat(auxChannels.Where(c => c > 0).Select(c => CurrentModel.Channels[c + 1])));

            base.InitFromBundle(parameters);
        }

        protected override void UpdateValuesOnDriveModeChanged()
        {
            Values = CurrentModel.CurrentDriveMode.Steering;
        }

        protected override void SetAllDriveModesValues(PropertyInfo propInfo, object value)
        {
            foreach (var driveMode in CurrentModel.DriveModes)
            {
                // The instance being edited is skipped, so only other drive modes get the value.
                if (driveMode.Steering != Values)
                {
                    propInfo.SetValue(driveMode.Steering, value);
                }
            }
        }
    }
}
