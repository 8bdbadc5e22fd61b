/*
 * Holds editing state for the current model's audio events: the selected tab, plus the switch
 * report and telemetry warning being edited. Add and delete methods change the lists in
 * CurrentModel.AudioEventSettings directly. SetupEditReportViewModel and SetupEditWarningViewModel
 * resolve this type from the container and read EditingReport and EditingWarning, so those must be
 * set before those view models act. None of the setters here raise change notifications.
 */
using MvvmCross.Core.ViewModels;
using PritaRen.Core.Audio;
using PritaRen.Core.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PritaRen.Core.ViewModels
{
    public class SetupAudioEventsViewModel : PritaRenViewModel
    {        
        private int _currentTabIndex;
        private SwitchReport _editingReport;
        private TelemetryWarning _editingWarning;

        protected override void InitFromBundle(IMvxBundle parameters)
        {
            base.InitFromBundle(parameters);
        }

        public SystemSettings SystemSettings { get { return PritaRenViewModel.Settings; } }

        public int CurrentTabIndex
        {
            get { return _currentTabIndex; }
            set
            {
                // Assigning the current index again returns early.
                if (_currentTabIndex == value) return;
                _currentTabIndex = value;               
            }
        }

        public Model CurrentModel { get { return PritaRenViewModel.Settings.CurrentModel; } }
        /// <summary>
        /// Read through Settings.CurrentModel on every access, so add and delete act on whichever
        /// model is current at call time.
        /// </summary>
        public AudioEvents AudioEventSettings { get { return PritaRenViewModel.Settings.CurrentModel.AudioEventSettings; } }

        public SwitchReport EditingReport
        {
            get { return _editingReport; }
            set
            {
                // object.Equals is true when both are null and otherwise defers to the report's
                // own Equals, so reassigning an equal report does nothing.
                if (Equals(_editingReport, value)) return;
                _editingReport = value;              
            }
        }
        public bool CanCreateReport
        {
            get { return true; }
        }
        public SwitchReport AddReport()
        {
            SwitchReport item = new SwitchReport();
            
            // Each new report starts with exactly two IContent entries.
            item.Entries.Add(new IContent());
            item.Entries.Add(new IContent());
            
            // The report goes into the model's list at once, before any editing.
            AudioEventSettings.SwitchReports.Add(item);
            return item;
        }

        internal void DeleteReport(SwitchReport report)
        {
            // A report that is not in the list is ignored.
            if (AudioEventSettings.SwitchReports.Contains(report))
            {
                AudioEventSettings.SwitchReports.Remove(report);
            }
        }

        /// TELEMETRY WARNINGS
        public TelemetryWarning EditingWarning
        {
            get { return _editingWarning; }
            set
            {
                if (Equals(_editingWarning, value)) return;
                _editingWarning = value;               
            }
        }

        public bool CanCreateWarning
        {
            get { return true; }
        }
        public TelemetryWarning AddWarning()
        {
            TelemetryWarning item = new TelemetryWarning();
            // New warnings start enabled.
            item.Enable = true;
                        
            AudioEventSettings.TelemetryWarnings.Add(item);
            return item;
        }

        internal void DeleteWarning(TelemetryWarning warning)
        {
            // A warning that is not in the list is ignored.
            if (AudioEventSettings.TelemetryWarnings.Contains(warning))
            {
                AudioEventSettings.TelemetryWarnings.Remove(warning);
            }
        }

    }
}
