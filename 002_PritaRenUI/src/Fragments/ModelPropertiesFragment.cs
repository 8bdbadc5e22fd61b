/*
 * Edits one model's properties. It inflates the bound layout, shows the model's image and colour
 * swatch, and wires buttons that pick an image, pick a colour, export the model as JSON, send it
 * over Bluetooth, duplicate it, delete it or reset it. Most actions open a dialog and do their
 * work in its Dismissed handler. Delete, reset and duplicate go through ShowConfirmDialog, which
 * runs its callback only on Ok. A picked image is saved to the editing model and always passed to
 * the main activity, while a colour change updates the theme only when the edited model is the
 * current one.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Lang;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Shared.Attributes;
using MvvmCross.Platform;
using PritaRen.Core;
using PritaRen.Core.Services;
using PritaRen.UI.Common;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Dialogs;
using String = System.String;
using Uri = Android.Net.Uri;

namespace PritaRen.UI.Fragments
{
    [MvxFragmentAttribute(typeof(MainViewModel), Resource.Id.main_content, true)]
    public partial class ModelPropertiesFragment : PritaRenFragmentBase<ModelPropertiesViewModel>
    {
        private ImageView _image;
        private ImageView _color;
        private Button _imageButton;
        private Button _colorButton;
        private Button _deleteButton;
        private Button _dupButton;
        private Button _bluetoothButton;
        private Button _exportButton;
        private Button _resetButton;

        /// <summary>
        /// The image URI currently shown; passed to the image and export-notice dialogs and
        /// replaced when a new image is picked.
        /// </summary>
        private Uri _imageUri;
        /// <summary>
        /// Resolved on each view creation; export and OnActivityResult depend on it.
        /// </summary>
        private Storage _storage;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            MainView = this.BindingInflate(Resource.Layout.fragment_modelproperties, null);
            _storage = Mvx.Resolve<Storage>();

            // Views must be found before WireUIEvents, whose handlers and first UpdateColor call
            // use these fields.
            FindViews(MainView, container);
            WireUIEvents();

            // Shows the stored image path and keeps the URI the helper returns for later dialogs.
            _imageUri = ImageHelpers.SetImageFromUri(_image, ViewModel.EditingModel.ModelImagePath);
            return MainView;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
        }

        private void FindViews(View view, ViewGroup parentView)
        {
            _image = view.FindViewById<ImageView>(Resource.Id.colorImage);
            _color = view.FindViewById<ImageView>(Resource.Id.currentColor);
            _imageButton = view.FindViewById<Button>(Resource.Id.colorImagePathButton);
            _colorButton = view.FindViewById<Button>(Resource.Id.colorChooserButton);
            _exportButton = view.FindViewById<Button>(Resource.Id.btnExport);
            _dupButton = view.FindViewById<Button>(Resource.Id.btnDuplicate);
            _bluetoothButton = view.FindViewById<Button>(Resource.Id.btnBluetooth);
            _deleteButton = view.FindViewById<Button>(Resource.Id.btnDelete);
            _resetButton = view.FindViewById<Button>(Resource.Id.btnReset);
        }

        private void WireUIEvents()
        {
            WireColorButtonEvent();

            _imageButton.Click += (s, e) =>
            {
                ShowImageDialog();
            };

            _exportButton.Click += (s, e) =>
            {
                HandleExport();
            };

            _dupButton.Click += (s, e) =>
            {
                DuplicateModel();
            };

            _deleteButton.Click += (s, e) =>
            {
                DeleteModel();
            };

            _resetButton.Click += (s, e) =>
            {
                ResetModel();
            };

            _bluetoothButton.Click += (s, e) =>
            {
                BluetoothTransferModel();
            };
        }

        private void BluetoothTransferModel()
        {
            // The backup JSON is produced when the button is pressed and handed to the dialog in
            // sending mode.
            var dialog = new DialogBluetoothFragment(isReceiver: false, modelJson: ViewModel.GetEditingModelBackupJson());
            dialog.Show(FragmentManager, "BluetoothImportDialog");
        }

        private void HandleExport()
        {
            // Without a granted card folder the user is asked for one first; the export goes on
            // once it is picked.
            if (!_storage.HasSdPermissions())
            {
                // HandleExport is its own continuation, so the same method runs again and passes
                // this check once permission is in place; the picker's result comes back through
                // OnActivityResult.
                _storage.LaunchSdPermissionsDialog(FragmentManager, StartActivityForResult, HandleExport);
                return;
            }

            // Name with non-alphanumerics stripped plus a local timestamp, e.g. "My Car!" gives
            // "MyCar20240101_013000" plus the suffix, on a 24-hour clock.
            var fileName =
                Regex.Replace(ViewModel.EditingModel.Name, "[^A-Za-z0-9]", "") +
                DateTime.Now.ToString("yyyyMMdd_HHmmss") +
                Storage.MODEL_JSON_SUFFIX;

            // A null URI means nothing was written, and no notice is shown.
            var uri = _storage.WriteModelExportTextFile(fileName, ViewModel.GetEditingModelBackupJson());
            if (uri != null)
            {
                // Keeps the part between the first and second colon of the last path segment; a
                // segment "primary:Models/a.json" gives "Models/a.json", and one with no colon
                // gives null.
                var savedPath = uri.LastPathSegment.Split(':').Skip(1).FirstOrDefault();

                var message = "Model saved to SD card:" +
                               "\r\n" +
                               savedPath;

                var dialog_save = new DialogModelExportNoticeFragment()
                {
                    ImageUri = _imageUri,
                    Message = message
                };

                dialog_save.Show(FragmentManager, "ExportNoticeDialog");
            }
        }

        private void ShowImageDialog()
        {
            var dialogFragment = new DialogImageSelectFragment(_imageUri, ViewModel.EditingModel.Name);
            dialogFragment.Dismissed += result =>
            {
                switch (result.Result)
                {
                    case DialogResult.Ok:
                    {
                        // Ok with a picked image stores the URI, shows it, saves it as the model's
                        // image path and passes it to the main activity; Ok without an image
                        // changes nothing.
                        if (result.SelectedImageUri != null)
                        {
                            _imageUri = result.SelectedImageUri;
                            _image.SetImageURI(result.SelectedImageUri);
                            ViewModel.EditingModel.ModelImagePath = result.SelectedImageUri.ToString();
                            ((MainActivity)Activity).UpdateModelImage(ViewModel.EditingModel.ModelImagePath);

                            UIVisibilityChangeHelper.SetDecorViewVisibility(Activity, false);
                        }
                            break;
                    }
                    case DialogResult.Cancel:
                    {
                        break;
                    }
                }
            };
            dialogFragment.Show(FragmentManager, "ImageDialog");

        }

        public override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // Results other than Ok are ignored; otherwise Storage decides from the request code
            // what to do with the data.
            if(resultCode != Result.Ok)
            {
                return;
            }

            _storage.HandleActivityResult(requestCode, data);
        }

        private void WireColorButtonEvent()
        {
            // Paints the swatch once at wiring time so it matches the model before any click.
            UpdateColor();

            _colorButton.Click += (s, e) =>
            {
                var colorsDialog = new DialogColorsFragment(ViewModel.EditingModel.ModelColorHex);
                colorsDialog.Dismissed += result =>
                {
                    if (result.Result == DialogResult.Ok)
                    {
                        // The view model records the new colour first; the theme changes only when
                        // the edited model is the current one, and then the swatch is repainted
                        // from the model.
                        ViewModel.UpdateColor(result.ColorHex);
                        if (ViewModel.EditingModel == ViewModel.CurrentModel)
                        {
                            ((MainActivity)Activity).ChangeThemeColor(result.ColorHex);
                        }
                        UpdateColor();

                        UIVisibilityChangeHelper.SetDecorViewVisibility(Activity, false);

                    }
                };
                colorsDialog.Show(Activity.FragmentManager, "ColorsDialog");
            };
        }

        private void DeleteModel()
        {
            // When deletion is not allowed, only a notice with an Ok button is shown.
            if (ViewModel.CanDelete() == false)
            {
                var dialog_deleteProtect = new DialogYesNoFragment
                {
                    Message = Resource.String.deleteNotAllowed,
                    YesButtonText = Resource.String.ok
                };
                dialog_deleteProtect.Show(FragmentManager, "SettingsDialog");
            }
            else
            {
                ShowConfirmDialog(Resource.String.deleting, Resource.String.deleteModel, true, () =>
                {
                    // Checked before Delete runs; it decides both the wait dialog and the later
                    // theme update.
                    var isCurrent = ViewModel.CurrentModel == ViewModel.EditingModel;

                    var waitDialog = new DialogWaitFragment();
                    if (isCurrent)
                    {
                        waitDialog.Show(FragmentManager, "Waiter");
                    }

                    // Delete runs on a pool thread; the continuation goes back through
                    // RunOnUiThread before it touches dialogs or the activity.
                    var task = Task.Run(() =>
                    {
                        return ViewModel.Delete();
                    });

                    task.ContinueWith((t) =>
                    {
                        Activity.RunOnUiThread(() =>
                        {
                            if (isCurrent)
                            {
                                // A fault while deleting the current model goes to
                                // CrashUtils.GracefulClose with the generic flash-failure message
                                // and an exception carrying the task's error text.
                                if (task.IsFaulted)
                                {
                                    CrashUtils.GracefulClose(FragmentManager, Resource.String.genericFlashFailMessage, 
                                        new SettingsToCPObserverException($"Delete Model Faulted: {task.Exception}"));
                                }
                            }

                            if (isCurrent)
                            {
                                // After deleting the current model, the theme takes the colour of
                                // whichever model is current now.
                                waitDialog.Dismiss();
                                ((MainActivity)Activity).ChangeThemeColor(ViewModel.CurrentModel.ModelColorHex);
                            }
                            // Navigation back happens in every case, faulted or not.
                            Mvx.Resolve<IBackService>().GoBack();
                        });
                    });
                });
            }
        }

        private void ResetModel()
        {
            // After confirmation the theme switches to the default model colour, the calling
            // thread blocks for 300 ms, and then the view model resets the model.
            ShowConfirmDialog(Resource.String.resetting, Resource.String.resetModel, true, () =>
            {
                ((MainActivity) Activity).ChangeThemeColor(ThemeColorHelper.GetDefaultModelColorHex());
                Task.Delay(300).Wait();
                ViewModel.Reset();
            });
        }

        private void DuplicateModel()
        {
            // Duplicate reports success as a bool; either way a one-button notice follows, with
            // nothing to do on Ok.
            if (ViewModel.Duplicate())
            {
                ShowConfirmDialog(Resource.String.duplicating, Resource.String.ok, false, () =>
                {
                });
            }
            else
            {
                ShowConfirmDialog(Resource.String.noMoreSpaceForDup, Resource.String.ok, false, () => { });
            }
        }

        /// <summary>
        /// Shows stringId with a yes button labelled buttonId, and adds a back button only when
        /// confirmRequired is true. onConfirm runs only on Ok, and the decor view visibility is
        /// reset on every dismissal.
        /// </summary>
        private void ShowConfirmDialog(int stringId, int buttonId, bool confirmRequired, Action onConfirm)
        {
            var dialog_confirm = new DialogYesNoFragment
            {
                Message = stringId,
                YesButtonText = buttonId,
                NoButtonText = confirmRequired ? (int?)Resource.String.back : null
            };
            dialog_confirm.Dismissed += x =>
            {
                if (x.Result == DialogResult.Ok)
                {
                    onConfirm();
                }
                UIVisibilityChangeHelper.SetDecorViewVisibility(Activity, false);
            };
            dialog_confirm.Show(FragmentManager, "SettingsDialog");
        }

        private void UpdateColor()
        {
            // Color.ParseColor expects a hex string such as "#RRGGBB" and throws on a malformed
            // value.
            _color.SetBackgroundColor(Color.ParseColor(ViewModel.EditingModel.ModelColorHex));
        }
    }
}
