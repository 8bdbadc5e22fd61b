/*
 * Groups switch reports and telemetry warnings into two observable collections. The constructor
 * creates both collections, so they start empty rather than null. The class also offers a deep
 * Copy and two filters that return only the enabled entries. Replacing a whole collection raises a
 * property notification, while item additions and removals are reported by the collection itself.
 */
using PritaRen.Core.Models;
using PritaRen.Core.Utils;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace PritaRen.Core.Audio
{
    public class AudioEvents : PropertyChangedRepeater
    {
        private ObservableCollection<SwitchReport> _SwitchReports;
        public ObservableCollection<SwitchReport> SwitchReports
        {
            get
            {
                return _SwitchReports;
            }
            set
            {                
                if (object.Equals(_SwitchReports, value))
                    return;

                _SwitchReports = value;

                NotifyPropertyChanged();
            }
        }

        private ObservableCollection<TelemetryWarning> _TelemetryWarnings;
        public ObservableCollection<TelemetryWarning> TelemetryWarnings
        {
            get
            {
                return _TelemetryWarnings;
            }
            set
            {
                if (object.Equals(_TelemetryWarnings, value))
                    return;

                _TelemetryWarnings = value;

                NotifyPropertyChanged();
            }
        }


        public AudioEvents()
        {
            if (SwitchReports == null)
            {
                SwitchReports = new ObservableCollection<SwitchReport>();
            }
            if (TelemetryWarnings == null)
            {
                TelemetryWarnings = new ObservableCollection<TelemetryWarning>();
            }
        }

        public AudioEvents Copy()
        {
            var copy = new AudioEvents();

            // Every element goes through its own Copy, so the result shares no items with this
            // instance.
            foreach (var aud in SwitchReports)
            {
                copy.SwitchReports.Add(aud.Copy());
            }

            foreach (var tw in TelemetryWarnings)
            {
                copy.TelemetryWarnings.Add(tw.Copy());
            }
            return copy;
        }

        /// <summary>
        /// Returns a new list holding the same object references, in collection order. Editing a
        /// returned item changes the stored one, but adding to or removing from the list does not
        /// change SwitchReports.
        /// </summary>
        public List<SwitchReport> EnabledReports()
        {
            List<SwitchReport> result = new List<SwitchReport>();
            foreach (var aud in SwitchReports)
            {
                if (aud.Enable)
                    result.Add(aud);
            }
                
            return result;
        }

        public List<TelemetryWarning> EnabledWarnings()
        {
            List<TelemetryWarning> result = new List<TelemetryWarning>();
            foreach (var tw in TelemetryWarnings)
            {
                if (tw.Enable)
                    result.Add(tw);
            }
            return result;
        }
    }
}
