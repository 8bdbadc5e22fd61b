/*
 * Base for pages that edit a group of up to three channels: it feeds live output and input
 * percentages from MonitorStatus into bindable properties. When the model has several drive modes,
 * it also pushes edits of selected Values properties to every drive mode through subclass hooks.
 * InitFromBundle must run first so the DriveModeManager is available. OnViewShowing then caches
 * the channels' servo numbers and subscribes to monitor, Values and drive-mode events, and
 * OnViewHiding removes those subscriptions. Subclasses supply how values are reloaded when another
 * drive mode becomes active and how one property value is written into all drive modes.
 */
using MvvmCross.Platform;
using MvvmCross.Core.ViewModels;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace PritaRen.Core.ViewModels
{
    /// <summary>
    /// Narrows Values to TModel by casting the base field, so the getter throws
    /// InvalidCastException if a different PropertyChangedRepeater type was stored.
    /// </summary>
    public abstract class ChannelGroupViewModel<TModel> : ChannelGroupViewModel where TModel: PropertyChangedRepeater
    {
        public new TModel Values
        {
            get { return (TModel)base.Values; }

            set
            {
                if (Equals(Values, value))
                {
                    return;
                }
                base.Values = value;
                RaisePropertyChanged(() => Values);
            }
        }
    }



    public abstract class ChannelGroupViewModel : PritaRenViewModel
    {
        private DriveModeManager _dmMgr;

        protected override void InitFromBundle(IMvxBundle parameters)
        {
            base.InitFromBundle(parameters);
            // The manager is resolved here, and both OnViewShowing and OnViewHiding use it, so
            // they need this bundle initialisation to have run first.
            _dmMgr = Mvx.Resolve<DriveModeManager>();
        }

        /// <summary>
        /// Values is unhooked before the subclass reloads it, because the reload may replace the
        /// Values object and the handler must end up on the new one. Unhooking also keeps the
        /// reload's own property changes from being copied to every drive mode.
        /// </summary>
        private void HandleDriveModeActivated(object sender, EventArgs e)
        {
            UnwireValuesPropertyChangedEvents();
            UpdateValuesOnDriveModeChanged();
            WireValuesPropertyChangedEvents();
            
        }

        protected abstract void UpdateValuesOnDriveModeChanged();
        protected abstract void SetAllDriveModesValues(PropertyInfo propInfo, object value);
        

        #region IView methods
        /// <summary>
        /// Values must already be set, since wiring its PropertyChanged event dereferences it. The
        /// monitor values are pulled once at the end so the view shows current readings before the
        /// first status change arrives.
        /// </summary>
        public override void OnViewShowing()
        {
            base.OnViewShowing();
            InitMonitorBinding();
            WireValuesPropertyChangedEvents();
            _dmMgr.DriveModeActivated += HandleDriveModeActivated;
            UpdateMonitorValues();
        }


        private void WireValuesPropertyChangedEvents()
        {
            Values.PropertyChanged += HandleValuesChanged;
        }

        /// <summary>
        /// Every subscription made in OnViewShowing is removed here, so a hidden singleton view
        /// model stops reacting to monitor, drive-mode and Values events.
        /// </summary>
        public override void OnViewHiding()
        {
            base.OnViewHiding();
            _dmMgr.DriveModeActivated -= HandleDriveModeActivated;
            MonitorStatus.PropertyChanged -= HandleMonitorStatusPropChanged;
            UnwireValuesPropertyChangedEvents();
        }

        private void UnwireValuesPropertyChangedEvents()
        {
            Values.PropertyChanged -= HandleValuesChanged;
        }
        #endregion


        private PropertyChangedRepeater _values;
        public PropertyChangedRepeater Values
        {
            get { return _values; }
            set
            {
                if (_values == value)
                {
                    return;
                }
                _values = value;
                RaisePropertyChanged(() => Values);
            }
        }

        private ObservableCollection<Channel> _channels;
        public ObservableCollection<Channel> Channels
        {
            get { return _channels; }
            // Setting the collection also raises the three derived channel properties, because
            // they are computed from it and have no fields of their own.
            set
            {
                if (_channels == value)
                {
                    return;
                }
                _channels = value;
                RaisePropertyChanged(() => FirstChannel);
                RaisePropertyChanged(() => SecondChannel);
                RaisePropertyChanged(() => ThirdChannel);
                RaisePropertyChanged(() => Channels);
            }
        }

        /// <summary>
        /// These throw if Channels is still null. With fewer channels the missing ones are null;
        /// for example, two channels give a null ThirdChannel.
        /// </summary>
        public Channel FirstChannel => Channels.FirstOrDefault();

        public Channel SecondChannel => Channels.Skip(1).FirstOrDefault();

        public Channel ThirdChannel => Channels.Skip(2).FirstOrDefault();

        #region Monitor properties
        /// <summary>
        /// Servo numbers are cached when the view is shown, so replacing Channels while shown does
        /// not change which monitor values are read.
        /// </summary>
        private int? _firstChannelNum;
        private int? _secondChannelNum;
        private int? _thirdChannelNum;

        private int _firstOutputMonitor;
        public int FirstOutputMonitor
        {
            get { return _firstOutputMonitor; }
            set
            {
                if (Equals(_firstOutputMonitor, value))
                {
                    return;
                }
                _firstOutputMonitor = value;
                RaisePropertyChanged(() => FirstOutputMonitor);
            }
        }

        private int _secondOutputMonitor;
        public int SecondOutputMonitor
        {
            get { return _secondOutputMonitor; }
            set
            {
                if (Equals(_secondOutputMonitor, value))
                {
                    return;
                }
                _secondOutputMonitor = value;
                RaisePropertyChanged(() => SecondOutputMonitor);
            }
        }

        private int _thirdOutputMonitor;
        public int ThirdOutputMonitor
        {
            get { return _thirdOutputMonitor; }
            set
            {
                if (Equals(_thirdOutputMonitor, value))
                {
                    return;
                }
                _thirdOutputMonitor = value;
                RaisePropertyChanged(() => ThirdOutputMonitor);
            }
        }

        private int _inputMonitor;
        public int InputMonitor
        {
            get { return _inputMonitor; }
            set
            {
                if (Equals(_inputMonitor, value))
                {
                    return;
                }
                _inputMonitor = value;
                RaisePropertyChanged(() => InputMonitor);
            }
        }


        private void InitMonitorBinding()
        {
            _firstChannelNum = FirstChannel?.ServoNumber;
            _secondChannelNum = SecondChannel?.ServoNumber;
            _thirdChannelNum = ThirdChannel?.ServoNumber;
            MonitorStatus.PropertyChanged += HandleMonitorStatusPropChanged;
        }

        private void HandleMonitorStatusPropChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateMonitorValues();
        }

        /// <summary>
        /// Uses the cached servo numbers, so a first channel on servo 2 makes FirstOutputMonitor
        /// take PercentM2. When there is no first channel, the steering comparison fails and the
        /// throttle input is used.
        /// </summary>
        private void UpdateMonitorValues()
        {
            var firstMonitorValue = GetServoValue(_firstChannelNum);
            if (firstMonitorValue != FirstOutputMonitor)
            {
                FirstOutputMonitor = firstMonitorValue;
            }

            var secondMonitorValue = GetServoValue(_secondChannelNum);
            if (secondMonitorValue != SecondOutputMonitor)
            {
                SecondOutputMonitor = secondMonitorValue;
            }

            var thirdMonitorValue = GetServoValue(_thirdChannelNum);
            if (thirdMonitorValue != ThirdOutputMonitor)
            {
                ThirdOutputMonitor = thirdMonitorValue;
            }

            // input monitor depends on whether throttle or steering
            var inputValue = FirstChannel?.ServoNumber == Model.STEERING_CHANNEL ? MonitorStatus.SteeringInputPercent : MonitorStatus.ThrottleInputPercent;
            if (inputValue != InputMonitor)
            {
                InputMonitor = inputValue;
            }
        }

        /// <summary>
        /// Maps servo numbers 0 to 5 to the matching MonitorStatus percentages; null, from a
        /// missing channel, or any other number yields 0.
        /// </summary>
        private int GetServoValue(int? servoNumber)
        {
            switch (servoNumber)
            {
                case 0: return MonitorStatus.PercentM0;
                case 1: return MonitorStatus.PercentM1;
                case 2: return MonitorStatus.PercentM2;
                case 3: return MonitorStatus.PercentM3;
                case 4: return MonitorStatus.PercentM4;
                case 5: return MonitorStatus.PercentM5;
            }

            return 0;
        }
        #endregion


        #region Drive Mode shared values handling
        /// <summary>
        /// These are the names of Values properties whose edits are copied to every drive mode;
        /// when null, only OtfButton properties are shared.
        /// </summary>
        private string[] _sharedDriveModeProperties;
        protected string[] SharedDriveModeProperties
        {
            get { return _sharedDriveModeProperties; }
            set
            {
                if (Equals(_sharedDriveModeProperties, value))
                {
                    return;
                }
                _sharedDriveModeProperties = value;
                RaisePropertyChanged(() => SharedDriveModeProperties);
            }
        }

        /// <summary>
        /// With a single drive mode there is nothing to mirror. Any property whose name ends in
        /// OtfButton is always copied, and other properties only when they are listed in
        /// SharedDriveModeProperties.
        /// </summary>
        protected void HandleValuesChanged(object sender, PropertyChangedEventArgs e)
        {
            if (Settings.CurrentModel.DriveModes.Count == 1)
                return;

            if (e.PropertyName.EndsWith("OtfButton"))
            {
                CopyProperty(e.PropertyName);
            }
            else if (SharedDriveModeProperties != null && SharedDriveModeProperties.Contains(e.PropertyName))
            {
                CopyProperty(e.PropertyName);
            }
        }

        /// <summary>
        /// Looks the property up on the runtime type of Values, so subclass-specific properties are
        /// found, and hands its current value to the subclass to write into each drive mode.
        /// </summary>
        private void CopyProperty(string propertyName)
        {
            var propInfo = Values.GetType().GetRuntimeProperty(propertyName);
            var value = propInfo.GetValue(Values);
            SetAllDriveModesValues(propInfo, value);
        }

        #endregion
    }


}
