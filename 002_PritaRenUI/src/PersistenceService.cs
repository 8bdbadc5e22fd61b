using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;

using Newtonsoft.Json;
using System.Timers;
using PritaRen.Core.Services;

namespace PritaRen.UI
{
    /// <summary>
    /// Writes settings as JSON into private shared preferences, batching saves into a 5-second
    /// window.
    /// </summary>
    public class PersistenceService : IPersistenceService
    {
        static readonly string PREFS_FILENAME = "settings";
        const int SAVING_INTERVAL = 5000; //milliseconds

        private readonly Activity _activity;
        private readonly ISharedPreferences _prefs;
        private readonly Timer _timer = new Timer(SAVING_INTERVAL);
        private readonly object _lockObj = new object();
        private readonly Queue<KeyValuePair<string, object>> _queue = new Queue<KeyValuePair<string, object>>();
        private ISharedPreferencesEditor _prefsEditor;
        private readonly IMessageService _messageSvc;

        public PersistenceService(Activity activity)
        {
            this._activity = activity;
            this._prefs = activity.GetSharedPreferences(PREFS_FILENAME, FileCreationMode.Private);
            this._messageSvc = MvvmCross.Platform.Mvx.Resolve<IMessageService>();
            this._timer.Elapsed += SaveAllPendingChanges;
        }

        /// <summary>
        /// Populates the specified target using data from disk that was previously saved with a given key.
        /// </summary>
        /// <param name="key">The key of the data to search for.</param>
        /// <param name="target">The target to populate using json deserialization (should be immediately serializable).</param>
        public bool PopulateInto(string key, object target)
        {
            // Shares the lock with the save timer, so a read never overlaps a pending commit.
            lock (_lockObj)
            {
                string json = _prefs.GetString(key, null);
                bool hadData = !string.IsNullOrWhiteSpace(json);
                if (hadData)
                {
                    try
                    {
                        JsonConvert.PopulateObject(json, target);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("Unable to restore " + key + " from storage: " + e.Message);
                        // Unreadable JSON counts as no data, so the caller keeps its defaults; the
                        // target may already be partly filled.
                        hadData = false;
                    }
                }

                return hadData;
            }
        }

        /// <summary>
        /// Saves all public properties of the source object in a non-blocking
        /// manner. 
        /// </summary>
        public void SavePublicValues(string key, object source)
        {
            lock (_lockObj)
            {
                // The object itself is queued and is serialized only when the timer fires, so
                // later changes to it are saved too.
                _queue.Enqueue(new KeyValuePair<string, object>(key, source));
                // Restarting the timer pushes the save back, so a steady stream of changes delays
                // writing until 5 s of quiet.
                _timer.Stop();
                _timer.Start();   // spawn a delayed job to catch changes grouped into this window
            }
        }

        /// <summary>
        /// Runs on a timer thread, not the UI thread.
        /// </summary>
        private void SaveAllPendingChanges(object sender, ElapsedEventArgs e)
        {
            lock (_lockObj)
            {
                while (_queue.Count > 0)
                {
                    var changedItem = _queue.Dequeue();

                    // Only process the last occurence of any change key
                    if (!_queue.Any(x => x.Key == changedItem.Key))
                    {
                        var json = JsonConvert.SerializeObject(changedItem.Value);
                        SetString(changedItem.Key, json);
                    }
                }

                // The message is published even if nothing was written.
                SaveChanges();
                _messageSvc.Publish<SettingsPersistedMessage>(new SettingsPersistedMessage()
                                                              { });
                _timer.Stop();
            }
        }

        private void SaveChanges()
        {
            if (_prefsEditor != null)
                _prefsEditor.Commit();
            _prefsEditor = null;
        }

        private void SetString(string key, string value)
        {
            // always use the same editor until it's committed
            _prefsEditor = _prefsEditor ?? _prefs.Edit();
            _prefsEditor.PutString(key, value);
        }
    }
}
