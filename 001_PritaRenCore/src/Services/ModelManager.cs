using System;
using System.Linq;
using MvvmCross.Platform;
using Newtonsoft.Json;
using PritaRen.Core.Models;

namespace PritaRen.Core.Services
{
    /// <summary>
    /// Keeps the list of models in the settings, which persist them, and makes one of them
    /// current. ModelActivated tells the listeners (the settings observer pushes the model to the
    /// CP) and is raised on the caller's thread, so a failed push reaches the caller.
    /// </summary>
    public class ModelManager
    {
        public event EventHandler ModelActivated;

        private static SystemSettings Settings => Mvx.Resolve<SystemSettings>();

        /// <summary>
        /// Model ids and model-match ids are bytes, so there is room for 256 models.
        /// </summary>
        public bool CanCreate()
        {
            return Settings.Models.Count <= byte.MaxValue;
        }

        /// <summary>
        /// The last model cannot be deleted. Deleting the current one activates another.
        /// </summary>
        public bool CanDelete(Model model)
        {
            return Settings.Models.Count > 1 && Settings.Models.Contains(model);
        }

        public bool ActivateModel(Model model)
        {
            var settings = Settings;
            if (!settings.Models.Contains(model)) return false;
            if (settings.CurrentModel == model) return true;

            settings.CurrentModel = model;
            ModelActivated?.Invoke(this, EventArgs.Empty);
            return true;
        }

        /// <summary>
        /// The model gets the lowest free id, a model-match id no other model has, and the last
        /// place in the list.
        /// </summary>
        public void AddNewModel(Model model, bool activate)
        {
            var models = Settings.Models;
            byte id = 0;
            while (models.Any(m => m.Id == id)) id++;
            model.Id = id;
            byte match = model.ModelMatch;
            while (models.Any(m => m.ModelMatch == match)) match++;
            model.ModelMatch = match;
            model.SortOrder = models.Count + 1;
            models.Add(model);

            if (activate)
            {
                ActivateModel(model);
            }
        }

        /// <summary>
        /// The copy is a deep one, through JSON, with a name of its own and no drive time. It has
        /// its own model-match id, so its receiver must be bound again, which the warning tells.
        /// </summary>
        public void Duplicate(Model model)
        {
            var copy = JsonConvert.DeserializeObject<Model>(JsonConvert.SerializeObject(model));
            var number = 2;
            while (Settings.Models.Any(m => m.Name == model.Name + " " + number)) number++;
            copy.Name = model.Name + " " + number;
            copy.DriveTime = TimeSpan.Zero;
            if (!copy.Warnings.Contains(EWarning.DuplicateModelMatch))
            {
                copy.Warnings.Add(EWarning.DuplicateModelMatch);
            }
            AddNewModel(copy, false);
        }

        /// <summary>
        /// Puts a fresh model with the factory defaults in the model's place. It keeps the
        /// model's id, name, place and model-match id, so the receiver stays bound to it.
        /// </summary>
        public void Reset(Model model)
        {
            var settings = Settings;
            var fresh = new Model().Init();
            fresh.Id = model.Id;
            fresh.Name = model.Name;
            fresh.SortOrder = model.SortOrder;
            fresh.ModelMatch = model.ModelMatch;
            settings.Models[settings.Models.IndexOf(model)] = fresh;

            if (settings.EditingModel == model)
            {
                settings.EditingModel = fresh;
            }
            if (settings.CurrentModel == model)
            {
                settings.CurrentModel = fresh;
                ModelActivated?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The models after it move up one place.
        /// </summary>
        public bool Delete(Model model)
        {
            if (!CanDelete(model)) return false;

            var settings = Settings;
            settings.Models.Remove(model);
            var place = 1;
            foreach (var m in settings.Models.OrderBy(m => m.SortOrder))
            {
                m.SortOrder = place++;
            }

            if (settings.CurrentModel == model)
            {
                return ActivateModel(settings.Models.First(m => m.SortOrder == 1));
            }
            return true;
        }

        /// <summary>
        /// Nothing may reach the CP from the settings while a backup replaces them.
        /// </summary>
        public void OnBeforeRestoreFromBackup()
        {
            if (Mvx.CanResolve<SettingsToCPObserver>())
            {
                Mvx.Resolve<SettingsToCPObserver>().Stop();
            }
        }

        /// <summary>
        /// Activates the restored current model and pushes it to the CP; false if that fails.
        /// </summary>
        public bool OnAfterRestoreFromBackup()
        {
            try
            {
                ModelActivated?.Invoke(this, EventArgs.Empty);
                if (Mvx.CanResolve<SettingsToCPObserver>())
                {
                    Mvx.Resolve<SettingsToCPObserver>().Start();
                }
            }
            catch (SettingsToCPObserverException)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the drive times and the settings before the app goes.
        /// </summary>
        public void OnAppShutdown()
        {
            Mvx.Resolve<TimerManager>().SaveDriveTimes();
            Settings.SaveChanges();
        }
    }
}
