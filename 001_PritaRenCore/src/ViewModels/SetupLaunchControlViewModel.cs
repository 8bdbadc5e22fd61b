/*
 * While the view is shown, InputMonitor follows MonitorStatus.ThrottleInputPercent. OnViewShowing
 * subscribes to MonitorStatus.PropertyChanged and copies the current value at once, and
 * OnViewHiding unsubscribes. Any MonitorStatus property change causes a re-read, but InputMonitor
 * raises a notification only when the throttle value differs. The selected time and power values
 * and their min and max are plain stored ints with no link between them.
 */
using MvvmCross.Core.ViewModels;
using PritaRen.Core.Models;
using System.Runtime.CompilerServices;

namespace PritaRen.Core.ViewModels
{
    public class SetupLaunchControlViewModel : PritaRenViewModel
    {
        public SystemSettings Settings { get { return PritaRenViewModel.Settings; } }
        public Model CurrentModel { get { return Settings.CurrentModel; } }

        private int _inputMonitor;
        private int _selectedTime;
        private int _selectedTimeMin;
        private int _selectedTimeMax;
        private int _selectedPower;
        private int _selectedPowerMin;
        private int _selectedPowerMax;

        protected override void InitFromBundle(IMvxBundle jsosnParams)
        {
            base.InitFromBundle(jsosnParams);
        }

        public override void OnViewShowing()
        {
            base.OnViewShowing();
            // Each show must be paired with a hide. Two shows in a row add the handler twice, so
            // every update then runs twice.
            InitMonitorBinding();
            // Copies the current throttle value now, so the view does not wait for the next
            // monitor change.
            UpdateMonitorValues();
        }

        public override void OnViewHiding()
        {
            base.OnViewHiding();
            // Removes the handler added on show, so MonitorStatus keeps no reference to this view
            // model after hiding.
            MonitorStatus.PropertyChanged -= HandleMonitorStatusPropChanged;
        }

        private void InitMonitorBinding()
        {
            MonitorStatus.PropertyChanged += HandleMonitorStatusPropChanged;
        }

        /// <summary>
        /// e.PropertyName is not checked, so a change to any MonitorStatus property triggers a
        /// throttle re-read.
        /// </summary>
        private void HandleMonitorStatusPropChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            UpdateMonitorValues();
        }

        private void UpdateMonitorValues()
        {
            var throttleInput = MonitorStatus.ThrottleInputPercent;
            if (throttleInput != InputMonitor)
            {
                InputMonitor = throttleInput;               
            }
        }

        public int InputMonitor
        {
            get { return _inputMonitor; }
            set
            {
                // Among this class's setters, only this one raises a change notification, so only
                // InputMonitor pushes updates to a bound view.
                if (_inputMonitor == value) return;
                _inputMonitor = value;
                RaisePropertyChanged(() => InputMonitor);
            }
        }

        public int SelectedTime
        {
            get { return _selectedTime; }
            set
            {
                if (_selectedTime == value) return;
                _selectedTime = value;               
            }
        }

        /// <summary>
        /// Nothing ties SelectedTime to SelectedTimeMin or SelectedTimeMax. For example,
        /// SelectedTime 50 with SelectedTimeMax 30 is stored as is.
        /// </summary>
        public int SelectedTimeMin
        {
            get { return _selectedTimeMin; }
            set
            {
                if (_selectedTimeMin == value) return;
                _selectedTimeMin = value;               
            }
        }

        public int SelectedTimeMax
        {
            get { return _selectedTimeMax; }
            set
            {
                if (_selectedTimeMax == value) return;
                _selectedTimeMax = value;              
            }
        }

        public int SelectedPower
        {
            get { return _selectedPower; }
            set
            {
                if (_selectedPower == value) return;
                _selectedPower = value;              
            }
        }

        /// <summary>
        /// Like the time range, SelectedPower is not checked against SelectedPowerMin or
        /// SelectedPowerMax.
        /// </summary>
        public int SelectedPowerMin
        {
            get { return _selectedPowerMin; }
            set
            {
                if (_selectedPowerMin == value) return;
                _selectedPowerMin = value;               
            }
        }

        public int SelectedPowerMax
        {
            get { return _selectedPowerMax; }
            set
            {
                if (_selectedPowerMax == value) return;
                _selectedPowerMax = value;              
            }
        }        
    }
}
