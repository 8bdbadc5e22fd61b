using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using MvvmCross.Core.ViewModels;
using PritaRen.Core.Models;

namespace PritaRen.Core.ViewModels
{
    /// <summary>
    /// Throttle and brake of the current drive mode, over the throttle servo and the model's front
    /// motor and brake servos when it has them.
    /// </summary>
    public class SetupThrottleBrakeViewModel : ChannelGroupCurvesViewModel<ThrottleBrakeSettings>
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
                CurrentModel.DualElecMotors ? CurrentModel.DualFrontMotorAuxChannel : 0,
                CurrentModel.IndependentBrake ? CurrentModel.IndependentBrakeAuxChannel : 0
            };
            Channels = new ObservableCollection<Channel>(new[] { CurrentModel.Channels[Model.THROTTLE_CHANNEL] }
                .Concat(auxChannels.Where(c => c > 0).Select(c => CurrentModel.Channels[c + 1])));

            base.InitFromBundle(parameters);
        }

        protected override void UpdateValuesOnDriveModeChanged()
        {
            Values = CurrentModel.CurrentDriveMode.ThrottleBrake;
        }

        protected override void SetAllDriveModesValues(PropertyInfo propInfo, object value)
        {
            foreach (var driveMode in CurrentModel.DriveModes)
            {
                // The instance being edited is skipped, so only other drive modes get the value.
                if (driveMode.ThrottleBrake != Values)
                {
                    propInfo.SetValue(driveMode.ThrottleBrake, value);
                }
            }
        }
    }
}
