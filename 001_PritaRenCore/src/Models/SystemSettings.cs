using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Newtonsoft.Json;
using MvvmCross.Platform;
using PritaRen.Core.Services;
using System.Runtime.Serialization;
using MvvmCross.Core;

namespace PritaRen.Core.Models
{
    /// <summary>
    /// Holds the persisted user settings. Every property change saves the whole object under one
    /// storage key, except while loading, restoring or resetting, when saves are suppressed.
    /// </summary>
    public class SystemSettings : PropertyChangedRepeater
    {

        #region fields and constructor

        private const string _SETTINGS_KEY = "SETTINGS"; 
        private readonly string _USERNAME_DEFAULT;

        private IPersistenceService _storage;
        private bool _ignoreChanges;

        /// <summary>
        /// Creates a Settings object and validates it.
        /// </summary>
        public SystemSettings()
        {
            // Read once at construction, so a blank username later falls back to the default text
            // current at that time.
            _USERNAME_DEFAULT = Mvx.Resolve<ILocalizedStringService>().DefaultUsername;
            _storage = Mvx.Resolve<IPersistenceService>();
            
            // Loading runs before the change handler is attached, so property writes made during
            // the load never reach HandleSettingChanged.
            LoadSettings();

            PropertyChanged += HandleSettingChanged;
        }

        #endregion

        #region initialization and updating values

        /// <summary>
        /// Fills this instance from storage, falling back to factory defaults, and then saves once.
        /// That single save persists any values ValidateOnDeserialized filled in during the load.
        /// </summary>
        private void LoadSettings()
        {
            // Disable all events, because we don't need to save as we load
            _ignoreChanges = true;

            // Try to load Settings. If we have trouble, reset restore factory defaults
            if (!_storage.PopulateInto(_SETTINGS_KEY, this))
            {
                // Reset to factory defaults. SaveChanges will be called within
                SetFactoryDefaults();
            }

            // Re-enable all events
            _ignoreChanges = false;
            // and save any corrections as the settings were loaded
            SaveChanges();
        }

        /// <summary>
        /// This method must be called before restoring settings from a backup
        /// </summary>
        internal void BeginRestoreSettings()
        {
            // Disable all events, because we don't need to save as we load
            _ignoreChanges = true;

            // notify the ModelManager that we're about to restore
            Mvx.Resolve<ModelManager>().OnBeforeRestoreFromBackup();

            // take down the current timers
            Mvx.Resolve<TimerManager>().Shutdown();

            // clear out the models
            CurrentModel = null;
            Models.Clear();
        }

        /// <summary>
        /// This method must be called after restoring settings from a backup
        /// </summary>
        internal void EndRestoreSettings()
        {
            // validate the restored settings
            ValidateOnDeserialized();

            // if anything goes wrong...
            if (!Mvx.Resolve<ModelManager>().OnAfterRestoreFromBackup())
            {
                // ...throw an exception
                throw new SettingsToCPObserverException("Restore Settings: After Restore Failed");
            }

            // start the new timers
            Mvx.Resolve<TimerManager>().Startup();

            // Now restoration is done, re-enable all events
            _ignoreChanges = false;
        }

        /// <summary>
        /// Every property change, including the extra CurrentModelId notification raised when
        /// CurrentModel changes, triggers a full save unless _ignoreChanges is set.
        /// </summary>
        private void HandleSettingChanged(object sender, PropertyChangedEventArgs e)
        {
            SaveChanges();
        }
        
        /// <summary>
        /// Resets every setting in one pass with saves suppressed, then writes the result once
        /// instead of once per property.
        /// </summary>
        internal void SetFactoryDefaults()
        {
            // Disable all events, because we don't need to save as we load
            _ignoreChanges = true;

            // SerialNumber, UnitsMode, TotalDriveTime and the two workaround flags are not reset
            // here and keep their current values.
            SetDefaultFieldValues();

            // Re-enable all events
            _ignoreChanges = false;
            SaveChanges();
        }

        /// <summary>
        /// The username is cleared and the models emptied on purpose: validation then puts back the
        /// default username and a single fresh model, and makes that model current.
        /// </summary>
        private void SetDefaultFieldValues()
        {
            OobeCompleted = false;
            Username = null;
            Models.Clear();

            ValidateOnDeserialized();
        }

        /// <summary>
        /// This is the only path that writes to storage, and it does nothing while _ignoreChanges
        /// is true.
        /// </summary>
        internal void SaveChanges()
        {
            if (!_ignoreChanges)
            {
                _storage.SavePublicValues(_SETTINGS_KEY, this);
            }
        }

        /// <summary>
        /// Runs after JSON deserialization and is also called directly. It guarantees a non-blank
        /// username, at least one model and a non-null CurrentModel. It always clears EditingModel.
        /// </summary>
        [OnDeserialized]
        private void ValidateOnDeserialized(StreamingContext context = default(StreamingContext))
        {
            if (string.IsNullOrWhiteSpace(Username))
            {
                Username = _USERNAME_DEFAULT;
            }

            if (Models.Count == 0)
            {
                // An empty model list would leave CurrentModel unset, so a new default model is
                // added first.
                Models.Add(new Model().Init());
            }

            // CurrentModel is still null when the stored CurrentModelId matched no model in
            // Models, or when no id was stored.
            if (CurrentModel == null)
            {
                CurrentModel = Models.First();
            }

            EditingModel = null;
        }

        #endregion

        #region properties

        /// <summary>
        /// Set to true once the user has run through the Oobe (setup wizard)
        /// </summary>
        public bool OobeCompleted
        {
            get { return oobeCompleted; }
            set
            {
                // Unchanged values return early, so repeated assignments raise no notification and
                // cause no extra save.
                if (Equals(oobeCompleted, value))
                    return;
                oobeCompleted = value;
                OnPropertyChanged("OobeCompleted");
            }
        }

        /// <summary>
        /// The username string that appears at the beginning of the status line
        /// when a user logs onto the box
        /// </summary>
        public string Username
        {
            get { return username; }
            set
            {
                if (string.Equals(username, value, StringComparison.Ordinal))
                    return;
                username = value;
                OnPropertyChanged("Username");
            }
        }

        /// <summary>
        /// An informative string programmed into each Pro Box by the factory
        /// </summary>
        public string SerialNumber
        {
            get { return serialNumber; }
            set
            {
                if (string.Equals(serialNumber, value, StringComparison.Ordinal))
                    return;
                serialNumber = value;
                OnPropertyChanged("SerialNumber");
            }
        }


        /// <summary>
        /// The units used for tire pressures
        /// </summary>
        public Units UnitsMode
        {
            get { return unitsMode; }
            set
            {
                if (Equals(unitsMode, value))
                    return;
                unitsMode = value;
                OnPropertyChanged("UnitsMode");
            }
        }

        /// <summary>
        /// Used to force a one-time update of the control pads.
        /// </summary>
        public bool CpUpdateWorkaroundNeeded
        {
            get
            {
                return cpUpdateWorkaroundNeeded;
            }
            set
            {
                if (Equals(cpUpdateWorkaroundNeeded, value))
                    return;
                cpUpdateWorkaroundNeeded = value;
                OnPropertyChanged("CpUpdateWorkaroundNeeded");
            }
        }

        /// <summary>
        /// Persisted setting reflecting the state of Model id matching between the TPLMs and Control Pads.
        /// Set to true the first time Model id matching is successfully accomplished and
        /// then never resends model match requests to the TPLMs.
        /// </summary>
        public bool ModelMatchIdCheckDone
        {
            get { return modelMatchIdCheckDone; }
            set
            {
                if (Equals(modelMatchIdCheckDone, value))
                    return;
                modelMatchIdCheckDone = value;
                OnPropertyChanged("ModelMatchIdCheckDone");
            }
        }

        /// <summary>
        /// The collection of models the user has set up in their Pro Box
        /// </summary>
        public ObservableCollection<Model> Models
        {
            get {
                return models;
            }
            set
            {
                // Compares references only. Assigning a different collection with the same
                // contents still notifies and saves. Adding or removing items in place raises no
                // notification here.
                if (models == value)
                    return;
                models = value;
                OnPropertyChanged("Models");
            }
        }
        /// <summary>
        /// Starts non-null, so Clear and Count can be used before any load.
        /// </summary>
        private ObservableCollection<Model> models = new ObservableCollection<Model>();

        /// <summary>
        /// CurrentModel is a reference to the model the user has active.
        /// Setting this value automatically updates the CurrentModelId field.
        /// </summary>
        [JsonIgnore]
        public Model CurrentModel
        {
            get { return currentModel; }
            internal set
            {
                if (currentModel == value)
                    return;
                currentModel = value;
                // The id notification is raised as well so listeners see CurrentModelId change
                // along with the model it comes from.
                OnPropertyChanged("CurrentModelId");   // This syncs the Id next time we save
                OnPropertyChanged("CurrentModel");
            }
        }

        /// <summary>
        /// Set when the user enters editing mode for a given model. Should remain null otherwise.
        /// Used to re-establish the currently editing model when reloading the page after stopping
        /// and restarting.
        /// 
        /// Also used to force the edit page to reload itself.
        /// </summary>
        [JsonIgnore]
        public Model EditingModel
        {
            get { return editingModel; }
            internal set
            {
                if (editingModel == value)
                    return;
                editingModel = value;
                OnPropertyChanged("EditingModel");
            }
        }
        
        /// <summary>
        /// CurrentModelId represents the currently-active model and is
        /// used solely as a storage location for Json de/serialization.
        /// Setting this value automatically updates the CurrentModel field.
        /// </summary>
        public byte? CurrentModelId
        {
            // Derived from CurrentModel, so it has no backing field of its own.
            get { return CurrentModel == null ? default(byte?) : CurrentModel.Id; }
            set
            {
                if (Equals(CurrentModelId, value))
                    return;
                // Depends on Models already being filled when this is set. If no model has the id,
                // CurrentModel becomes null and validation later falls back to the first model.
                CurrentModel = value.HasValue ? Models.FirstOrDefault(m => m.Id == value)
                                                         : default(Model);
                OnPropertyChanged("CurrentModelId");
            }
        }

        /// <summary>
        /// Total accumulated drive time.
        /// </summary>
        public TimeSpan TotalDriveTime
        {
            get { return totalDriveTime; }
            set
            {
                if (Equals(totalDriveTime, value))
                    return;
                totalDriveTime = value;
                OnPropertyChanged("TotalDriveTime");
            }
        }

        #region Private Backing Fields

        private bool oobeCompleted;
        private string username;
        private string serialNumber;
        private Units unitsMode;
        private bool cpUpdateWorkaroundNeeded;
        private bool modelMatchIdCheckDone;
        private Model currentModel;
        private Model editingModel;
        private TimeSpan totalDriveTime;
        #endregion
        #endregion


    }

}
