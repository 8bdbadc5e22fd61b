/*
 * Runs a CP firmware update from a file the user picks. OnCreate opens FilePickerActivity in
 * SingleFile mode with PerformUpdate as its callback. PerformUpdate starts a wait indicator and
 * hands the path to IFirmwareManager on a thread-pool thread. The outcome is shown as a toast on
 * the UI thread, and the activity closes. If the picker returns without a selection, the next
 * OnResume closes the activity. The static UpdateIsLocked lets only one update run at a time
 * across instances.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Java.IO;
using PritaRen.Core.Services;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace PritaRen.UI.Activities
{
    [Activity(ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class UpdaterActivity : PritaRenActivityBase<UpdaterViewModel>
    {
        /// <summary>
        /// Set after the first resume, so only a resume that follows the picker can close the
        /// activity.
        /// </summary>
        private bool _initialStartupDone;
        /// <summary>
        /// Set by PerformUpdate, which the picker calls before it finishes, so it is true by the
        /// time this activity resumes after a real selection.
        /// </summary>
        private bool _importStarted;
        private WaitUiHelper _waitHelper;
        private static bool UpdateIsLocked { get; set; }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            SetContentView(Resource.Layout.updater_view);
        }

        protected override void OnResume()
        {
            base.OnResume();
			// We finish when we come back from the file picker activity.
			// However, the first time we resume, the file picker activity has not been started yet.
			if (_initialStartupDone && !_importStarted)
			{
                _waitHelper.Stop();
                Finish();
            }
            _initialStartupDone = true;
            
        }
        protected override void OnPause()
        {
            base.OnPause();
        }
        protected override void OnCreate(Bundle savedInstanceState)
        {
			base.OnCreate(savedInstanceState);

			_waitHelper = new WaitUiHelper(
										this,
										null,
										_countRotations => CompletionCheckHandler(_countRotations));
											
            InitiateProcess();
        }

        protected override void OnDestroy()
        {
            _waitHelper.Stop();
            base.OnDestroy();
        }

        void CompletionCheckHandler(int _countRotations)
        {

        }


        private void InitiateProcess()
        {
            var storageDirectories = getStorageDirectories(this);
            var searchPath = string.Empty;
            // Starts at the second storage root when there is one; for example, roots /a and /b
            // give "/b/". Otherwise the empty path makes the picker open the external storage
            // root.
            if (storageDirectories.Count > 1)
            {
                searchPath = storageDirectories[1].ToString() + @"/";
            }
            FilePickerActivity.Show(this, searchPath, FilePickerActivity.Mode.SingleFile, PerformUpdate, false);
        }

        private void PerformUpdate(string[] selectedFileList)
        {
            // cancel action:
            if (selectedFileList == null)
            {
                return;
            }
            // Without a path nothing starts, and _importStarted stays false, so the following
            // OnResume closes the activity.
            if (selectedFileList.Count() == 0)
            {
                return;
            }
            // While another update holds the lock, a new selection is ignored.
            if (!UpdateIsLocked)
            {
                UpdateIsLocked = true;
                
                _importStarted = true;
                _waitHelper.Start();
                string filepath = selectedFileList[0];
                var tv = FindViewById<TextView>(Resource.Id.updatertext);
                RunOnUiThread(() =>
                {
                    tv.SetText(Resources.GetString(Resource.String.UPDATER_UPDATING, filepath), TextView.BufferType.Normal);
                    tv.Visibility = Android.Views.ViewStates.Visible;
                }
                );

                List<string> localList = new List<string>();
                localList.Add(filepath);
                // The path is copied into a new list handed to the worker, which runs off the UI
                // thread while the wait indicator shows.
                ThreadPool.QueueUserWorkItem((o) => PerformCPUpdateTaskAsync(localList));
            }
        }

        private void DoCpUpdateSuccess()
        {
            Thread.Sleep(1000);
            // The lock is released only in these result paths and the empty-list path, each just
            // before the activity closes.
            UpdateIsLocked = false;
            Toast.MakeText(this, "CP Update Successful", ToastLength.Long).Show();
            Finish();
        }

        private void DoCpUpdateFail()
        {
            UpdateIsLocked = false;
            Toast.MakeText(this, "CP Update Failed!", ToastLength.Long).Show();
            Finish();
        }

        private async void PerformCPUpdateTaskAsync(List<string> selectedFileList)
        {
            if (selectedFileList.Count == 0)
            {
                UpdateIsLocked = false;
                this.Finish();
                return;
            }
            IFirmwareManager manager = MvvmCross.Platform.Mvx.Resolve<IFirmwareManager>();
            if (manager == null)
            {
                // Toast and Finish touch the UI, so results are marshalled to the UI thread; a
                // null manager is reported as a failed update.
                RunOnUiThread(DoCpUpdateFail);
                return;
            }
            string CpPath = selectedFileList[0];
            System.Console.WriteLine("Updating CP using " + CpPath);
            if (await manager.UpdateCPFromFile(CpPath))
            {
                Thread.Sleep(1000);
                RunOnUiThread(DoCpUpdateSuccess);
            }
            else
            {
                RunOnUiThread(DoCpUpdateFail);
            }
        }

        public static List<string> getStorageDirectories(Context pContext)
        {
            List<string> all_dir = new List<string>();
            Java.IO.File[] files = Android.Support.V4.Content.ContextCompat.GetExternalFilesDirs(pContext, null);
            for (int i = 0; i < files.Length; i++)
            {
                if (files[i] != null)
                {
                    //now clean-up the path to remove "/Android/data/<com.app.name>/files"
                    String path = files[i].AbsolutePath;
                    // Drops the per-app suffix from each volume path, so
                    // /mnt/x/Android/data/pkg/files becomes /mnt/x. Null entries and paths without
                    // /Android/data/ are skipped.
                    int idx = path.IndexOf("/Android/data/");
                    if (idx >= 0 && idx <= path.Length)
                    {
                        all_dir.Add(path.Substring(0, idx));
                    }
                }
            }
            return all_dir.ToList();
        }
    }
}
