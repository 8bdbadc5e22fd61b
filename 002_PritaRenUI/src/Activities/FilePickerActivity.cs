/*
 * Lets the user browse local folders and pick a folder, one file or several files, then hands the
 * chosen paths to a callback. Callers use the static Show, which stores the callback in a static
 * field and starts the activity with the start folder, mode and none-entry flag as extras.
 * FindEntries lists each folder shown as FilePickerItem rows. Clicking a folder opens it, and
 * clicking a file toggles it in _selectedFiles, which is keyed by file name and cleared whenever
 * another folder is shown. Confirm turns the selection into a path array for the callback and
 * closes the screen; Cancel closes without calling it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Adapters;

namespace PritaRen.UI.Activities
{
    [Activity(ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class FilePickerActivity : PritaRenSimpleActivity
    {
        /// <summary>
        /// Extra keys shared by Show, which writes them, and OnCreate, which reads them.
        /// </summary>
        public static readonly string SEARCH_PATH_INTENT_LABEL = "SearchPath";
        public static readonly string MODE_INTENT_LABEL = "FilePickerMode";
        public static readonly string SELECTED_FILES_INTENT_LABEL = "SelectedFiles";
        public static readonly string HAS_NONE_INTENT_LABEL = "HasNoneOption";
        public enum Mode
        {
            DirectoriesOnly,
            SingleFile,
            MultipleFiles
        }
        private ImageButton _folderUpButton;
        private TextView _pathLabel;
        private Button _backButton;
        private Button _doAllButton;
        private Button _confirmButton;
        private ListView _fileList;

        private FilePickerAdapter _adapter;

        // Parameters
        private Mode _mode;
        private string _searchPath;
        private bool _displayNoneCommand;

        /// <summary>
        /// Selection in the shown folder, mapping file name to full path. ItemClick, the select-all
        /// button and ShowDirectory keep it in step with the rows' IsSelected.
        /// </summary>
        private Dictionary<string, string> _selectedFiles;
        /// <summary>
        /// Row picked most recently; SingleFile mode uses it to deselect the previous file when a
        /// new one is chosen.
        /// </summary>
        private FilePickerItem _lastSelected;
        /// <summary>
        /// Static, so it is shared by every instance, and each Show call replaces the callback set
        /// by the one before.
        /// </summary>
        private static Action<string[]> _action;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.file_picker_activity);
            string baseSearchPath = Intent.GetStringExtra(SEARCH_PATH_INTENT_LABEL);
            // A missing mode extra falls back to MultipleFiles, and a missing flag to no none
            // entry.
            _mode = (Mode)Intent.GetIntExtra(MODE_INTENT_LABEL, (int)Mode.MultipleFiles);
            _displayNoneCommand = Intent.GetBooleanExtra(HAS_NONE_INTENT_LABEL, false);

            // A null or empty start path opens the external storage root instead, as happens when
            // UpdaterActivity finds fewer than two storage roots.
            if (string.IsNullOrEmpty(baseSearchPath))
            {
                baseSearchPath = Android.OS.Environment.ExternalStorageDirectory.Path;
            }

            _selectedFiles = new Dictionary<string, string>();
            _lastSelected = null;

            FindControls();
            RegisterEventHandlers();
            ShowDirectory(baseSearchPath);
        }


        private void FindControls()
        {
            _folderUpButton = FindViewById<ImageButton>(Resource.Id.file_picker_folder_up);
            _pathLabel = FindViewById<TextView>(Resource.Id.file_picker_path);
            _backButton = FindViewById<Button>(Resource.Id.file_picker_cancel);
            _doAllButton = FindViewById<Button>(Resource.Id.file_picker_all);
            _confirmButton = FindViewById<Button>(Resource.Id.file_picker_confirm);
            _fileList = FindViewById<ListView>(Resource.Id.file_picker_list);

            // Select-all only applies when several files may be chosen, so it is hidden otherwise;
            // Invisible keeps its space in the layout.
            if (_mode == Mode.SingleFile || _mode == Mode.DirectoriesOnly)
            {
                _doAllButton.Visibility = ViewStates.Invisible;
            }

            // File modes start with nothing to confirm, while folder mode can confirm the shown
            // folder at once.
            if (_mode != Mode.DirectoriesOnly)
            {
                _confirmButton.Enabled = false;
            }
        }

        private void RegisterEventHandlers()
        {
            _backButton.Click += (s, e) =>
            {
                Finish();
            };

            _doAllButton.Click += (s, e) =>
            {
                // Marks every file row of the shown folder. Folders and the none entry are
                // skipped, and names already selected are not added twice.
                foreach (var fp in _adapter.Items)
                {
                    if (fp.IsFile)
                    {
                        fp.IsSelected = true;

                        if (!_selectedFiles.ContainsKey(fp.FileName))
                        {
                            _selectedFiles.Add(fp.FileName, fp.Path);
                        }
                    }
                }

                _confirmButton.Enabled = true;
            };

            _confirmButton.Click += (s, e) =>
            {
                List<string> filesList = new List<string>();
                // Paths are taken from the dictionary and any repeat is dropped, so each path
                // appears once.
                foreach (string selectedName in _selectedFiles.Keys)
                {
                    if (!filesList.Contains(_selectedFiles[selectedName]))
                    {
                        filesList.Add(_selectedFiles[selectedName]);
                    }
                }
                // In folder mode the current folder is returned; in file modes the callback
                // receives an empty array if nothing is selected. A cancel never calls it.
                if (_mode == Mode.DirectoriesOnly)
                {
                    filesList.Add(_searchPath);
                }
                // The callback runs before Finish is called. With no callback set, the array is
                // discarded.
                _action?.Invoke(filesList.ToArray());
                Finish();
            };

            _fileList.ItemClick += (object sender, Android.Widget.AdapterView.ItemClickEventArgs itemClickEventArg) =>
            {
                // Directories open on click in every mode and are never selected; in folder mode,
                // files are listed but ignore clicks.
                var item = _adapter.GetFilePickerItem(itemClickEventArg.Position);
                if (item == null) return;
                if (item.IsDirectory)
                {
                    ShowDirectory(item.Path);
                    return;
                }

                if (_mode == Mode.DirectoriesOnly)
                {
                    return;
                }

                item.IsSelected = !item.IsSelected;

                if (item.IsSelected)
                {
                    // In SingleFile mode, choosing a second file first drops the first: select
                    // a.txt, then b.txt, and only b.txt stays in _selectedFiles.
                    if (_mode == Mode.SingleFile && _lastSelected != null)
                    {
                        _lastSelected.IsSelected = false;
                        _selectedFiles.Remove(_lastSelected.FileName);
                    }
                    _lastSelected = item;
                    // Names are unique within a folder, and selections never span folders.
                    _selectedFiles.Add(item.FileName, item.Path);
                    _confirmButton.Enabled = true;
                }
                else
                {
                    // Clearing _lastSelected means a following SingleFile pick has no earlier row
                    // to deselect. In MultipleFiles mode, confirm stays enabled while other files
                    // remain; for example, deselecting b after picking a and b leaves one entry.
                    _lastSelected = null;
                    _selectedFiles.Remove(item.FileName);
                    _confirmButton.Enabled = _selectedFiles.Count > 0;
                }
            };

            _folderUpButton.Click += (s, e) =>
            {
                // GetParent returns null at the file-system root, where the button then does
                // nothing.
                var dirInfo = System.IO.Directory.GetParent(_searchPath);
                if (dirInfo != null)
                {
                    ShowDirectory(dirInfo.FullName);
                }
            };
        }

        // this is the methods used by the activities that want to show the file selector

        public static void Show(Activity activity, string searchPath, Mode mode, Action<string[]> action, bool DisplayNone = false)
        {
            // A delegate cannot be put in an Intent, so the callback goes into the static _action
            // while the three parameters travel as extras.
            Intent intentFilePicker = new Intent(activity, typeof(FilePickerActivity));
            intentFilePicker.PutExtra(SEARCH_PATH_INTENT_LABEL, searchPath);
            intentFilePicker.PutExtra(MODE_INTENT_LABEL, (int)mode);
            intentFilePicker.PutExtra(HAS_NONE_INTENT_LABEL, DisplayNone);
            _action = action;
            activity.StartActivity(intentFilePicker);
        }

        /// <summary>
        /// Lists the immediate subfolders, then the files, of pathToSearch as view models. Files
        /// are marked unavailable in folder mode, so they get the grey icon. When requested, a last
        /// row labelled with the PRESET_NONE_FILE string is added that is neither file nor folder.
        /// Errors from Directory, such as UnauthorizedAccessException, propagate to ShowDirectory.
        /// </summary>
        private List<FilePickerViewModel> FindEntries(string pathToSearch)
        {
            List<FilePickerViewModel> result = new List<FilePickerViewModel>();

            var directories = System.IO.Directory.GetDirectories(pathToSearch, "*", SearchOption.TopDirectoryOnly);
            var files = System.IO.Directory.GetFiles(pathToSearch, "*", SearchOption.TopDirectoryOnly);

            // check _mode
            bool filesIsAvailable = (_mode != Mode.DirectoriesOnly);

            foreach (var directory in directories)
            {
                result.Add(new FilePickerViewModel
                {
                    Filename = Path.GetFileName(directory),
                    Path = directory,
                    IsFile = false,
                    IsDirectory = true,
                    IsAvailable = true
                });
            }

            foreach (var file in files)
            {
                result.Add(new FilePickerViewModel
                {
                    Filename = Path.GetFileName(file),
                    Path = file,
                    IsFile = true,
                    IsDirectory = false,
                    IsAvailable = filesIsAvailable
                });
            }
            if (_displayNoneCommand)
            {
                // add a none selectable item at the end of the list
                result.Add(new FilePickerViewModel
                {
                    Filename = Resources.GetString(Resource.String.PRESET_NONE_FILE),
                    Path = "",
                    IsFile = false,
                    IsDirectory = false,
                    IsAvailable = true
                });
            }

            return result;
        }

        /// <summary>
        /// Entries are read before any field changes, so a failing folder leaves the label, adapter
        /// and _searchPath as they were. On success, the list gets a new adapter, and _searchPath
        /// becomes the folder used by confirm in folder mode and by the up button.
        /// </summary>
        private void ShowDirectory(string pathToSearch)
        {
            try
            {
                var entries = FindEntries(pathToSearch);

                _pathLabel.Text = pathToSearch;

                _adapter = new FilePickerAdapter(this, entries);
                _fileList.Adapter = _adapter;
                _fileList.Invalidate();

                _searchPath = pathToSearch;

                // Showing another folder drops every selection, so picks never span folders; in
                // folder mode confirm stays live.
                _selectedFiles.Clear();
                _confirmButton.Enabled = _mode == Mode.DirectoriesOnly;
            }
            catch (System.UnauthorizedAccessException e)
            {
                // The last readable folder stays shown; with none shown yet there is nothing to
                // pick from.
                Toast.MakeText(this, e.Message, ToastLength.Long).Show();
                // _adapter is null only when no folder has been shown yet, which here means the
                // start folder from OnCreate.
                if (_adapter == null)
                {
                    Finish();
                }
            }
        }
    }

    /// <summary>
    /// One row of the picker. It inflates file_picker_item without a parent, exposes it through
    /// GetView, and recolours the background and icon when IsSelected changes. Files and folders
    /// get red, white and grey icon variants for selected, unselected and unavailable; other rows
    /// hide the icon. Unavailable rows keep their look after construction, though IsSelected still
    /// stores the value.
    /// </summary>
    internal class FilePickerItem : RelativeLayout
    {
        // View references
        private View _view;
        private ImageView _icon;
        private TextView _label;

        // Colors

        private Android.Graphics.Color _layoutSelectedColor;
        private Android.Graphics.Color _layoutUnselectedColor;
        private Android.Graphics.Color _textSelectedColor;
        private Android.Graphics.Color _textUnselectedColor;

        // State

        private bool _selected;

        public bool IsFile { get; private set; }

        public bool IsDirectory { get; private set; }

        public string Path { get; private set; }

        readonly bool _iconIsDisplayable;
        readonly bool _available;

        readonly int _drawableSelected;
        readonly int _drawableUnavailable;
        readonly int _drawableUnselected;

        public string FileName { get; private set; }

        public bool IsSelected
        {
            get
            {
                return _selected;
            }

            set
            {
                _selected = value;

                if (_available)
                {
                    if (_selected)
                    {
                        _view.SetBackgroundColor(_layoutSelectedColor);
                        _label.SetTextColor(_textSelectedColor);

                        if (_iconIsDisplayable)
                        {
                            _icon.SetImageResource(_drawableSelected);
                        }
                    }
                    else
                    {
                        _view.SetBackgroundColor(_layoutUnselectedColor);
                        _label.SetTextColor(_textUnselectedColor);

                        if (_iconIsDisplayable)
                        {
                            _icon.SetImageResource(_drawableUnselected);
                        }
                    }
                }
            }
        }

        public View GetView()
        {
            return _view;
        }

        public Android.Graphics.Color GetColor(Android.Content.Context context, int colorID)
        {
            int rgb = ContextCompat.GetColor(context, colorID);
            return GetColor(rgb);
        }

        /// <summary>
        /// Keeps the red, green and blue channels and drops alpha, giving an opaque colour:
        /// 0x80FF0000 becomes 0xFFFF0000.
        /// </summary>
        public Android.Graphics.Color GetColor(int rgb)
        {
            int red = Android.Graphics.Color.GetRedComponent(rgb);
            int green = Android.Graphics.Color.GetGreenComponent(rgb);
            int blue = Android.Graphics.Color.GetBlueComponent(rgb);
            return Android.Graphics.Color.Rgb(red, green, blue);
        }


        public FilePickerItem(Activity context, FilePickerViewModel viewModel) : base(context)
        {
            LayoutInflater inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);

            _view = inflater.Inflate(Resource.Layout.file_picker_item, null, false);
            _icon = _view.FindViewById<ImageView>(Resource.Id.file_picker_item_icon);
            _label = _view.FindViewById<TextView>(Resource.Id.file_picker_item_filename);

            _layoutSelectedColor = GetColor(context, Resource.Color.FilePickerSelectedBackground);
            _layoutUnselectedColor = GetColor(context, Resource.Color.FilePickerNormalBackground);
            _textUnselectedColor = GetColor(context, Resource.Color.FilePickerTextColorNormal);
            // Both text colours come from the same resource, so selection changes only the
            // background and icon.
            _textSelectedColor = GetColor(context, Resource.Color.FilePickerTextColorNormal);

            Path = viewModel.Path;
            IsFile = viewModel.IsFile;
            IsDirectory = viewModel.IsDirectory;
            _available = viewModel.IsAvailable;
            _iconIsDisplayable = IsFile || IsDirectory;

            // Icon resources are chosen before the availability check below, which needs the grey
            // variant.
            if (IsFile)
            {
                _drawableSelected = Resource.Drawable.icon_file_red;
                _drawableUnavailable = Resource.Drawable.icon_file_grey;
                _drawableUnselected = Resource.Drawable.icon_file_white;

            }
            else
            {
                if (IsDirectory)
                {
                    _drawableSelected = Resource.Drawable.icon_folder_red;
                    _drawableUnavailable = Resource.Drawable.icon_folder_grey;
                    _drawableUnselected = Resource.Drawable.icon_folder_white;
                }
                else
                {
                    _icon.Visibility = ViewStates.Gone; // we don't show an icon
                }
            }

            if (!_available)
            {
                _icon.SetImageResource(_drawableUnavailable);
            }

            // Applies the unselected look to available rows, so every row starts unselected.
            IsSelected = false;

            _label.Text = viewModel.Filename;
            FileName = viewModel.Filename;
        }
    }
}
