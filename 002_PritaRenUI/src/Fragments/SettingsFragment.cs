/*
 * Settings screen that shows version and debug data and offers backup, restore and recalibration,
 * which the view model triggers through events. The serial number view copies its text to the
 * clipboard on tap. A long press opens a registration URL read from the config.props asset. A
 * backup takes a folder chosen in the system picker, and the result comes back through
 * OnActivityResult. A restore checks SD permissions first and then reads a file chosen in an
 * import dialog. Event handlers are attached in OnCreateView and removed in OnDestroyView.
 */
using System;
using System.Text;
using System.IO;
using System.Threading.Tasks;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Shared.Attributes;
using MvvmCross.Platform;
using PritaRen.Core.Services;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Common;
using PritaRen.UI.Dialogs;
using Android.Content;
using Android.Net;
using Android.App;

namespace PritaRen.UI.Fragments
{
    [MvxFragment(typeof(MainViewModel), Resource.Id.content_frame, false)]
    [Register("pritaren.ui.fragments.SettingsFragment")]
    public partial class SettingsFragment : PritaRenFragmentBase<SettingsViewModel>
    {
        /// <summary>
        /// Request code for the backup folder picker, matched in OnActivityResult.
        /// </summary>
        private static readonly int INTENT_SAVE_REQUEST_CODE = 624;
        /// <summary>
        /// Property key inside config.props that holds the registration URL template.
        /// </summary>
        private static readonly string _REG_URL_KEY = "registration_url";
        private static readonly string _CONFIG_FILE = "config.props";

        private Storage _storage;

        private Typeface _typeFace;

        private TextView _serialNoView;

        /// <summary>
        /// The view model events are wired before inflation, and Storage is resolved here because
        /// the backup and restore handlers need it.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            WireViewModelEvents();
            _storage = Mvx.Resolve<Storage>();

            MainView = this.BindingInflate(Resource.Layout.settings, null);
            _typeFace = Typeface.CreateFromAsset(container.Context.Assets, "Fonts/AndaleMono.ttf");

            _serialNoView = MainView.FindViewById<TextView>(Resource.Id.fragment_settings_text_serial_number_value);

            ShowVersionNumberEx(MainView);
            DisplayDebugInfo(MainView);
            StyleFonts(MainView);
            WireSerialNumberEvents(MainView);

            return MainView;
        }

        private void WireSerialNumberEvents(View view)
        {
            // Marking the long press handled stops it from also counting as a click, which would
            // copy the text.
            _serialNoView.LongClick += (s,e)=>
            {                
                OpenUrl(_serialNoView.Text);
                e.Handled = true;
            };
            _serialNoView.Click += (s, e) =>
            {                
                // While the notice shows, the serial number is already on the clipboard.
                if (_serialNoView.Text != Resources.GetString(Resource.String.copied_to_clipboard))
                    CopyToClipboard(_serialNoView.Text);
            };
        }
        
        /// <summary>
        /// Puts the serial number on the clipboard and shows the "copied" notice in its place.
        /// OneShot puts the number back after 3000 ms.
        /// </summary>
        private void CopyToClipboard(string serialNo)
        {
            ClipboardManager clipboard = (ClipboardManager)Activity.GetSystemService(Context.ClipboardService);
            ClipData clip = ClipData.NewPlainText("SerialNumber",serialNo);            
            clipboard.PrimaryClip = clip;

            _serialNoView.SetText(Resource.String.copied_to_clipboard);

            new OneShot().Execute(() =>
            {
                // The screen may have been left in the meantime: then the serial number goes back
                // into the settings the view was bound to.
                if (Activity == null)
                    ViewModel.Settings.SerialNumber = serialNo;
                else
                    Activity.RunOnUiThread(() =>
                    {
                        _serialNoView.SetText(serialNo, TextView.BufferType.Normal);
                    });
            },3000);
        }

        /// <summary>
        /// Loads config.props from the app assets as Java properties and takes registration_url
        /// from it. Every "#0" in the URL becomes the serial number; for example, "…?sn=#0" with
        /// serial "A12" gives "…?sn=A12". If the file can't be read or the key is missing, url
        /// stays null, the error is only written to the console, and no activity starts.
        /// </summary>
        private void OpenUrl(string serialNo)
        {
            var context = Activity;

            string url = null;            
            try
            {
                Stream stm = context.Resources.Assets.Open(_CONFIG_FILE);
                Java.Util.Properties prop = new Java.Util.Properties();                
                prop.Load(stm);
                System.Console.WriteLine(prop);

                url = prop.GetProperty(_REG_URL_KEY);                   
            }
            catch(Exception e)
            {
                System.Console.WriteLine("ERROR: Unable to load config.properties file: {0}",e.Message);
            }
            
            if(url != null)
            {
                url = url.Replace("#0",serialNo);
                var uri = Android.Net.Uri.Parse(url);            
                Intent intent = new Intent(Intent.ActionView,uri);
                this.StartActivity(intent);                
            }
        }

        private void StyleFonts(View view)
        {
            view.FindViewById<TextView>(Resource.Id.fragment_settings_text_serial_number_value).SetTypeface(_typeFace, TypefaceStyle.Normal);
            view.FindViewById<TextView>(Resource.Id.model_name_value).SetTypeface(_typeFace, TypefaceStyle.Normal);
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
        }

        private void DisplayDebugInfo(View view)
        {
            TextView txtDebugInfo = view.FindViewById<TextView>(Resource.Id.txtDebugInfo);
            ICPService service = Mvx.Resolve<ICPService>();
            VersionData data = service.GetVersionData();
            StringBuilder sb = new StringBuilder();
            // Minor and build are padded to two digits, so 3, 4 and 12 show as "3.04.12".
            sb.AppendLine(string.Format("SG3 Library Version: {0}.{1:D2}.{2:D2}", data.SG3Major, data.SG3Minor, data.SG3Build));
            sb.AppendLine(string.Format("Product Code: {0}", data.ProductCode));
            sb.AppendLine(string.Format("Firmware Version: {0}.{1:D2}.{2:D2}", data.FirmwareMajor, data.FirmwareMinor, data.FirmwareBuild));
            sb.AppendLine("RF PID: " + data.RFPID);

            txtDebugInfo.Text = sb.ToString();
        }

        private void WireViewModelEvents()
        {
            // Removing first means a repeated OnCreateView leaves exactly one subscription per
            // event.
            ClearViewModelEvents();

            ViewModel.RecalibrateClicked += HandleRecalibrateClicked;
            ViewModel.BackupClicked += HandleBackupClicked;
            ViewModel.RestoreClicked += HandleRestoreClicked;
        }
        
        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // Detaches the handlers so the view model no longer calls into this fragment after its
            // view is gone.
            ClearViewModelEvents();
        }

        private void ClearViewModelEvents()
        {
            ViewModel.RecalibrateClicked -= HandleRecalibrateClicked;
            ViewModel.BackupClicked -= HandleBackupClicked;
            ViewModel.RestoreClicked -= HandleRestoreClicked;
        }

        private void HandleRestoreClicked(object sender, EventArgs e)
        {
            // Without SD access, the permission dialog opens and this same handler runs again once
            // access is granted.
            if (!_storage.HasSdPermissions())
            {
                _storage.LaunchSdPermissionsDialog(FragmentManager, StartActivityForResult, () => HandleRestoreClicked(sender, e));
                return;
            }

            var systemFiles = _storage.ListAllSystemBackups();
            var dlg = new DialogFileImportFragment(Resource.String.restore_settings, Resource.String.select_file, Resource.String.CANCEL,false,systemFiles);
            dlg.Dismissed += RestoreSelectedFile;
            dlg.Show(FragmentManager, "ImportModelDialog");
        }

        private void RestoreSelectedFile(DialogFileImportFragmentEventArgs args)
        {
            // A cancelled dialog or an empty selection does nothing. Only the first selected file
            // is restored.
            if (args.Result != DialogResult.Ok || args.SelectedModelUris.Count == 0)            
                return;

            Android.Net.Uri selected = args.SelectedModelUris[0];
            var data = _storage.ReadTextFile(selected);
            
            // A failure in the restore closes the app through CrashUtils, with the restore failure
            // message.
            Activity.RunOnUiThread(() =>
            {
                try
                {
                    ViewModel.RestoreBackupFromJson(data);
                }
                catch (Exception e)
                {
                    CrashUtils.GracefulClose(FragmentManager, Resource.String.RESTORE_SETTINGS_FAILURE, e);
                }
            });
        }

        /// <summary>
        /// Opens the system folder picker, which returns to OnActivityResult with code 624.
        /// </summary>
        private void HandleBackupClicked(object sender, EventArgs e)
        {
            Intent intent = new Intent("android.intent.action.OPEN_DOCUMENT_TREE");
            this.StartActivityForResult(intent, INTENT_SAVE_REQUEST_CODE);
        }

        public override void OnActivityResult(int requestCode,[GeneratedEnum] Result resultCode, Intent data)
        {
            // Storage gets the first chance to handle any result. A backup is written only when
            // the result is Ok, has data, wasn't handled by Storage and carries code 624; any
            // other case goes to the base class.
            if(resultCode == Result.Ok && data != null && !_storage.HandleActivityResult(requestCode,data) && requestCode == INTENT_SAVE_REQUEST_CODE)
            {        
                HandleBackupSettings(data.Data);
            }
            else
            {
                base.OnActivityResult(requestCode,resultCode,data);
            }
        }

        private void HandleBackupSettings(Android.Net.Uri data)
        {            
            // The name is built from the local time with "hh" as the 12-hour hour, followed by the
            // backup suffix.
            string fileName = DateTime.Now.ToString("yyyy-MM-dd-hh-mm-ss") + Storage.SYSTEM_BACKUP_SUFFIX;
            string json = ViewModel.GetBackupAsJson();

            // The picked folder's grant is kept, so the restore lists the backup afterwards.
            _storage.SavePermissions(data);
            _storage.WriteSystemBackupTextFile(fileName,json,data);
            InformUserDialog(Resource.String.BACKUP_GLOBAL_OK);
        }

        private void InformUserDialog(int messageId)
        {
            // A null NoButtonText leaves only the OK button, so the dialog just informs.
            var dialog = new DialogYesNoFragment
            {
                NoButtonText = null,
                YesButtonText = Resource.String.OK,
                Message = messageId
            };

            dialog.Show(FragmentManager, "OkDialog");
        }

        private void HandleRecalibrateClicked(object sender, EventArgs e)
        {
            var dialog = new DialogCalibrateFragment();
            dialog.Show(FragmentManager, "DialogCalibrate");
        }

        /// <summary>
        /// Waits timeoutMs and then runs the action once, or does nothing if the action is null.
        /// The caller doesn't wait, since Execute is async void.
        /// </summary>
        private class OneShot
        {
            public async void Execute(Action action, int timeoutMs)
            {
                await Task.Delay(timeoutMs);

                if(action != null)
                {
                    action();
                }
            }
        }
    }
}
