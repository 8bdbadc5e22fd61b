/*
 * Edits the AVC settings of the current drive mode and keeps every property whose name ends in
 * OtfButton the same across all drive modes. On initialization it loads Values from the current
 * drive mode and listens to its changes. Each matching change is read by reflection and written
 * into the Avc settings of every other drive mode.
 */
using System.ComponentModel;
using System.Reflection;
using MvvmCross.Core.ViewModels;
using PritaRen.Core.Models;

namespace PritaRen.Core.ViewModels
{
    public class SetupAvcViewModel : PritaRenViewModel
    {
        // <View commands and properties>

        AvcSettings _values;

        protected override void InitFromBundle(IMvxBundle parameters)
        {  
            // Values must be loaded first, since the next step subscribes to its PropertyChanged
            // event.
            UpdateDriveModeProperties();

            // Monitor for drive mode changes on Values
            Values.PropertyChanged += HandleValuesChanged;

            base.InitFromBundle(parameters);
        }
        
        public AvcSettings Values 
        {
            get { return _values; }
            set
            {
                // Assigning the same object again raises no notification.
                if (_values == value) return;
                _values = value;
                RaisePropertyChanged("Values");
            }
        }


        private void UpdateDriveModeProperties()
        {
            Values = PritaRenViewModel.Settings.CurrentModel.CurrentDriveMode.Avc;

        }

        private void HandleValuesChanged(object sender, PropertyChangedEventArgs e)
        {
            // test for single drivemode : copy not required
            if (PritaRenViewModel.Settings.CurrentModel.DriveModes.Count == 1) return;
            // test for drive mode shared property : 
            if (e.PropertyName.EndsWith ("OtfButton"))
            {
                // The event's property name is looked up with GetRuntimeProperty, so it must name
                // a public property of the runtime settings type.
                CopyProperty (e.PropertyName);
            }
        }

        private void CopyProperty (string propertyName)
        {
            var propInfo = Values.GetType ().GetRuntimeProperty (propertyName);
            var value = propInfo.GetValue (Values);
            SetAllDriveModesValues (propInfo, value);
        }

        private void SetAllDriveModesValues(PropertyInfo propInfo, object value)
        {
            foreach (var driveMode in PritaRenViewModel.Settings.CurrentModel.DriveModes)
            {
                var target = driveMode.Avc;
                // The source object is skipped so it is not set again with its own value.
                if (target != Values)
                {
                    propInfo.SetValue (target, value);
                }
            }
        }
    }
}
