/*
 * Drives the running app through its screens to check the model list, the model's properties page,
 * the file and folder pickers, settings backup and restore, the serial-number notice and sending
 * models over Bluetooth. Each test sends text commands with Input and reads the screen dump from
 * AndroidHost.Screen. It checks the outcome against SystemSettings resolved from Mvx, or against
 * files under the app's data folder. The class fixture is shared by the tests in this class, so
 * the constructor brings the app back to the dashboard before each test. Tests that change host
 * settings, Bluetooth or the model list undo the change in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Widget;
using MvvmCross.Platform;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using PritaRen.Core.ViewModels;
using PritaRen.UI;
using PritaRen.UI.Activities;
using PritaRen.UI.Common;
using PritaRen.UI.Views;
using Xunit;
using static PritaRen.Tests.UiTests;

namespace PritaRen.Tests
{
    /// <summary>
    /// The model list, the model's properties page and the settings' backup: files on the card,
    /// Bluetooth and the list after changes. Each test starts on the dashboard with no card
    /// folder granted, and ends there.
    /// </summary>
    public class ModelFileTests : IClassFixture<RunningApp>
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test. It presses
        /// back while ShownInFrame returns something, at most three times, so a screen left open by
        /// an earlier test does not carry over and a stuck screen cannot loop forever. Deleting the
        /// stored URI grants gives the test no card folder granted, and a missing file is not an
        /// error.
        /// </summary>
        public ModelFileTests(RunningApp app)
        {
            for (var i = 0; i < 3 && ShownInFrame() != null; i++) Input("back");
            File.Delete(Path.Combine(Data, "uri_permissions.json"));
        }

        /// <summary>
        /// The card folders the tests pick, such as "sdcard1", are folders under this data folder,
        /// so the tests check exports and backups there directly.
        /// </summary>
        private static string Data => AndroidHost.Settings[AndroidHost.DataDirSetting];

        private static SystemSettings Settings => Mvx.Resolve<SystemSettings>();

        /// <summary>
        /// Each read takes a new dump; the tests match lines of the form #id "text", with a suffix
        /// such as "(disabled)" or "(gone)" where the dump shows one.
        /// </summary>
        private static string Screen => AndroidHost.Screen();

        private static void ShowModels()
        {
            // The lambda returns 0 only to fit OnUi's value-returning form; WaitIdle is called
            // before the next step reads the screen.
            OnUi(() => { Mvx.Resolve<DashboardSetupViewModel>().ShowModelMgmtCommand.Execute(); return 0; });
            AndroidHost.WaitIdle();
        }

        /// <summary>
        /// Gives this copy's Bluetooth a free loopback port to listen on.
        /// </summary>
        private static int ListenOnAFreeBluetoothPort()
        {
            // Port 0 lets the OS choose a free port, which is read back from the bound endpoint.
            // The listener is stopped so that the port is free for the app to use.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // Stored under the host's Bluetooth port setting; every test that calls this removes
            // the setting again in its finally block.
            AndroidHost.Settings[AndroidHost.BluetoothPortSetting] = port.ToString();
            return port;
        }

        private static void ShowSettings()
        {
            OnUi(() => { Mvx.Resolve<DashboardSetupViewModel>().ShowSettingsCommand.Execute(); return 0; });
            AndroidHost.WaitIdle();
        }

        /// <summary>
        /// The list's rows, read on the UI thread.
        /// </summary>
        private static List<ModelView> Rows()
        {
            // Each child of the models list is cast to ModelView, so a child of any other type
            // throws InvalidCastException.
            var list = PritaRenActivityManager.CurrentActivity.FindViewById<LinearLayout>(Resource.Id.modelsList);
            return Enumerable.Range(0, list.ChildCount).Select(i => (ModelView)list.GetChildAt(i)).ToList();
        }

        private static void Edit(Model model)
        {
            // Single throws when no row, or more than one row, holds that model, which fails the
            // test on a list that lost or doubled it.
            OnUi(() => Rows().Single(r => r.Model == model).FindViewById<Button>(Resource.Id.editButton).PerformClick());
            AndroidHost.WaitIdle();
        }

        [Fact]
        public void J26J27ExportAsksForTheCardFirstAndImportAddsBothExportsAndReportsABrokenFile()
        {
            var count = Settings.Models.Count;
            ShowModels();
            Edit(Settings.CurrentModel);
            // The first export has no card folder granted, so it asks for one; after sdcard1 is
            // picked the model is saved there.
            Input("tap btnExport");
            Assert.Contains("Allow access to the SD card", Screen);
            Input("tap btn_dialog_ok");
            Input("pick sdcard1");
            Assert.Contains("Model saved to SD card", Screen);
            Input("tap btn_dialog_ok");
            // The file name carries the second.
            Thread.Sleep(1100);
            // The second export saves without asking again, because the grant from the first
            // export is kept.
            Input("tap btnExport");
            Assert.Contains("Model saved to SD card", Screen);
            Input("tap btn_dialog_ok");
            Input("back");
            var exports = Path.Combine(Data, "sdcard1", "model_exports");
            // One file for each export; if both had the same name there would be only one file
            // here.
            Assert.Equal(2, Directory.GetFiles(exports).Length);
            // A third file that is not valid JSON, to check that the import reports it and still
            // takes the good files.
            File.WriteAllText(Path.Combine(exports, "Broken.mjson"), "{not json");

            Input("tap \"Import from SD card\"");
            Assert.Contains("#dialogFilePickerTitleTextView \"Select model files to import\"", Screen);
            Assert.Contains("#DialogOkCancelButtonOk \"Import\"", Screen);
            Assert.Contains("#unselected_file_base_bg \"Select\"", Screen);
            // Three taps, one for each file in the folder: the two exports and the broken file.
            for (var i = 0; i < 3; i++) Input("tap unselected_file_base_bg");
            Input("tap DialogOkCancelButtonOk");
            // The error for the broken file is shown, yet the count has grown by two, so the good
            // files were imported anyway.
            Assert.Contains("The model could not be received.", Screen);
            Assert.Equal(count + 2, Settings.Models.Count);
            Input("tap btn_dialog_ok");
            // The list on screen has a row for each model, including the imported ones.
            Assert.Equal(count + 2, OnUi(Rows).Count);
            Input("back");
        }

        /// <summary>
        /// Taps the file picker's row of that name.
        /// </summary>
        private static void ChooseFile(string name) => Input("choose file_picker_list " +
            Screen.Split('\n').Where(l => l.Contains("#file_picker_item_filename ")).ToList().FindIndex(l => l.EndsWith("\"" + name + "\"")));

        [Fact]
        public void TheUpdatersFilePickerDropsTheSelectionOfAFolderLeftByFolderUp()
        {
            // A folder holding one firmware file, so the picker can enter the folder and select
            // the file inside it.
            var sub = Path.Combine(Data, "sdcard1", "firmware");
            Directory.CreateDirectory(sub);
            File.WriteAllText(Path.Combine(sub, "firmware.sax"), "SAX 2.4.0\n");
            OnUi(() => { Mvx.Resolve<DashboardSetupViewModel>().SetupUpdaterCommand.Execute(); return 0; });
            AndroidHost.WaitIdle();
            Input("tap cp_updatebutton");
            Until(() => Screen.StartsWith("== FilePickerActivity"));
            ChooseFile("firmware");
            ChooseFile("firmware.sax");
            // The line ends right after "OK", with no "(disabled)" suffix, so the selected file
            // has enabled the confirm button.
            Assert.Contains("#file_picker_confirm \"OK\"\n", Screen);
            Input("tap file_picker_folder_up");
            // Going up leaves the folder that held the selection; the selection is dropped and
            // confirm is disabled again.
            Assert.Contains("#file_picker_confirm \"OK\" (disabled)", Screen);
            Input("tap file_picker_cancel");
            Until(() => Screen.StartsWith("== MainActivity"));
            Input("back");
        }

        [Fact]
        public void TheFolderPickerReturnsTheFolderOpened()
        {
            var start = Path.Combine(Data, "sdcard1", "folders");
            Directory.CreateDirectory(Path.Combine(start, "sub"));
            string[] picked = null;
            // The picker is opened directly at the start folder in directories-only mode; the
            // callback stores the paths it returns.
            OnUi(() => { FilePickerActivity.Show(PritaRenActivityManager.CurrentActivity, start, FilePickerActivity.Mode.DirectoriesOnly, paths => picked = paths); return 0; });
            Until(() => Screen.StartsWith("== FilePickerActivity"));
            ChooseFile("sub");
            Input("tap file_picker_confirm");
            // The result is the folder that was opened, "sub", not the start folder the picker was
            // shown with.
            Assert.Equal(new[] { Path.Combine(start, "sub") }, picked);
            Until(() => Screen.StartsWith("== MainActivity"));
        }

        [Fact]
        public void J46J47RestoreAsksForTheCardFirstAndTheBackupInThePickedFolderUndoesALaterChange()
        {
            var name = Settings.Username;
            ShowSettings();
            // Restore first asks for card access. Picking "sdcard", which holds no backup, shows
            // the restore dialog with no file selected.
            Input("tap \"Restore settings\"");
            Input("tap btn_dialog_ok");
            Input("pick sdcard");
            Assert.Contains("#DialogOkCancelButtonOk \"Restore settings\"", Screen);
            Assert.DoesNotContain("#selected_file_label", Screen);
            Input("tap DialogOkCancelButtonCancel");

            // The backup is written into a pritaren_backups folder under the picked card; exactly
            // one file is expected there.
            Input("tap \"Back up settings\"");
            Input("pick sdcard1");
            Assert.Contains("Settings backed up.", Screen);
            Assert.Single(Directory.GetFiles(Path.Combine(Data, "sdcard1", "pritaren_backups")));
            Input("tap btn_dialog_ok");
            // The user name is changed after the backup, so a restore that works brings the old
            // name back.
            OnUi(() => Settings.Username = "Changed");
            // The current activity is kept so the wait below can tell when a different
            // MainActivity instance has replaced it after the restore.
            var main = PritaRenActivityManager.CurrentActivity;
            Input("tap \"Restore settings\"");
            Input("tap unselected_file_base_bg");
            Input("tap DialogOkCancelButtonOk");
            Until(() => PritaRenActivityManager.CurrentActivity is MainActivity shown && shown != main);
            Assert.Equal(name, Settings.Username);
        }

        [Fact]
        public void J45TheSerialNumberTappedTwiceIsShownAgain()
        {
            var serial = Settings.SerialNumber;
            ShowSettings();
            // Two taps in a row, so that two notices overlap and the test can check the value is
            // still shown once both have ended.
            Input("tap fragment_settings_text_serial_number_value");
            Input("tap fragment_settings_text_serial_number_value");
            // Each tap's notice shows for three seconds.
            Thread.Sleep(3500);
            // The screen must show the serial number itself again, not the notice text.
            Until(() => Screen.Contains("#fragment_settings_text_serial_number_value \"" + serial + "\""));
            Assert.Equal(serial, Settings.SerialNumber);
        }

        [Fact]
        public void J45TheSettingsLeftWhileTheCopyNoticeShowsKeepTheSerialNumber()
        {
            var serial = Settings.SerialNumber;
            ShowSettings();
            Input("tap fragment_settings_text_serial_number_value");
            // Leaves the settings page while the notice from the tap is still showing.
            Input("back");
            // The notice shows for three seconds.
            Thread.Sleep(3500);
            AndroidHost.WaitIdle();
            // Ended stays null: the app did not end when the notice ran out after its page had
            // gone.
            Assert.Null(AndroidHost.Ended);
            Assert.Equal(serial, Settings.SerialNumber);
        }

        [Fact]
        public void J23J24BackOnTheListItShowsTheDuplicateAndNoLongerTheDeletedCurrentModel()
        {
            var current = Settings.CurrentModel;
            ShowModels();
            Edit(current);
            Input("tap btnDuplicate");
            Input("tap btn_dialog_ok");
            Input("back");
            // After the duplicate, the list has a row for every model, and the new model, which is
            // last in Settings.Models, has a row.
            Assert.Equal(Settings.Models.Count, OnUi(Rows).Count);
            Assert.Contains(OnUi(Rows), r => r.Model == Settings.Models.Last());

            Edit(current);
            Input("tap btnDelete");
            Input("tap btn_dialog_ok");
            // Polled until the list has caught up with the delete: the row count matches and no
            // row holds the deleted model.
            Until(() => Rows().Count == Settings.Models.Count && Rows().All(r => r.Model != current));
            // Exactly one row is marked equipped, and it holds the model that became current after
            // its predecessor was deleted.
            Assert.True(OnUi(Rows).Single(r => r.IsEquipped).Model == Settings.CurrentModel);
            Input("back");
        }

        [Fact]
        public void J18AfterNoRoomForAnotherModelTheListsButtonsStillWork()
        {
            ShowModels();
            // Blank models top the list up to 256; Enumerable.Range throws if the list already
            // holds more than that.
            var extra = Enumerable.Range(0, 256 - Settings.Models.Count).Select(_ => new Model()).ToList();
            OnUi(() => { extra.ForEach(Settings.Models.Add); return 0; });
            try
            {
                // A full list makes "New model" show the no-room message, and the import button
                // must still react after that.
                Input("tap \"New model\"");
                Assert.Contains("No room for another model.", Screen);
                Input("tap btn_dialog_ok");
                Input("tap \"Import from SD card\"");
                Assert.Contains("Allow access to the SD card", Screen);
                Input("tap btn_dialog_ok");
                // No folder picked.
                Input("back");
            }
            finally
            {
                // The extras are removed even if an assertion fails, so later tests in the shared
                // app see the original list.
                OnUi(() => { extra.ForEach(m => Settings.Models.Remove(m)); return 0; });
            }
            Input("back");
        }

        [Fact]
        public void J24TheLastModelIsKeptAndTheMessageSaysSo()
        {
            // Deletes every model except the current one through ModelManager. All stops at the
            // first Delete that returns false.
            OnUi(() => Settings.Models.Where(m => m != Settings.CurrentModel).ToList().All(Mvx.Resolve<ModelManager>().Delete));
            ShowModels();
            Edit(Settings.CurrentModel);
            Input("tap btnDelete");
            // The delete is refused with a message, and the single model stays in the list.
            Assert.Contains("The last model cannot be deleted.", Screen);
            Input("tap btn_dialog_ok");
            Assert.Single(Settings.Models);
            // Two backs: one leaves the properties page, the other leaves the list.
            Input("back");
            Input("back");
        }

        [Fact]
        public void J19TheWizardSummaryListsTheOutputsOfTheReceiverChosen()
        {
            ShowModels();
            Input("tap \"New model\"");
            Until(() => PritaRenActivityManager.CurrentActivity is ModelSetupActivity);
            Input("tap pf_forward_btn");
            Input("tap \"Older receivers\"");
            // Chooses one of the older receivers; the summary page should list that receiver's
            // outputs.
            Input("tap old_receiver_02");
            // Moves forward while the summary page is still gone, at most 30 times, so a wizard
            // that never reaches it fails the test instead of hanging.
            for (var i = 0; i < 30 && Screen.Contains("#model_setup_page27 (gone)"); i++) Input("tap pf_forward_btn");
            var rows = OnUi(() => PritaRenActivityManager.CurrentActivity.FindViewById<MappingsView>(Resource.Id.mappings_view).ChildCount);
            // The chosen receiver gives two output rows in the summary's mappings view.
            Assert.Equal(2, rows);
            Input("tap model_setup_done_btn_top");
            Until(() => PritaRenActivityManager.CurrentActivity is MainActivity);
        }

        [Fact]
        public async Task J28J29AModelSentByAnotherCopyOfTheAppArrivesAndBothDialogsEndComplete()
        {
            var port = ListenOnAFreeBluetoothPort();
            // A new temp folder holds the sender copy's data, so it starts as a fresh install and
            // runs its first-run wizard.
            var sender = Path.Combine(Path.GetTempPath(), "pritaren-bt-" + Guid.NewGuid().ToString("N"));
            var count = Settings.Models.Count;
            try
            {
                ShowModels();
                Input("tap \"Receive by Bluetooth\"");
                // The sender walks its first-run wizard, as a user does, then sends its model.
                var wizard = new[] { "tap \"Start\"" }.Concat(Enumerable.Repeat("tap pf_forward_btn", 13)).Append("tap model_setup_done_btn_top").Select(i => ("== ModelSetupActivity", i));
                // Runs a second copy of the app through StartTests.RunStart. The peers setting
                // points it at this copy's Bluetooth port. Each pair is a screen text to wait for
                // and the input to send once it shows. The script edits a model and sends it, then
                // quits after "Transfer complete". Task.Run lets this test drive the receiving
                // side at the same time.
                var sent = Task.Run(() => StartTests.RunStart(sender, new Dictionary<string, string> { [AndroidHost.BluetoothPeersSetting] = "PritaRen Rx=" + port },
                    wizard.Concat(new[] { ("== MainActivity", "choose dashViewPagerNoTel 2"),
                    ("dashViewPagerNoTel page=2", "tap \"Models\""), ("#editButton", "tap editButton"), ("#btnBluetooth", "tap btnBluetooth"),
                    ("#select_device", "tap select_device"), ("Tap Send", "tap BluetoothDialogMainButton"), ("\"Transfer complete\"", "quit") }).ToArray()));
                // The receiving dialog waits for the sender; accepting starts the transfer and
                // ends with "Transfer complete".
                Until(() => Screen.Contains("\"Incoming model\""));
                Input("tap BluetoothDialogMainButton");
                Assert.Contains("#BluetoothDialogHeaderTextView \"Transfer complete\"", Screen);
                Input("tap DialogOkCancelButtonOk");
                Assert.Equal(count + 1, Settings.Models.Count);
                // Code 0 from the sender copy shows that its script ran through to "quit".
                Assert.Equal(0, (await sent).Code);
            }
            finally
            {
                // Removes the port setting and deletes the sender's data folder whether or not the
                // test passed.
                AndroidHost.Settings.Remove(AndroidHost.BluetoothPortSetting);
                if (Directory.Exists(sender)) Directory.Delete(sender, true);
            }
            Input("back");
        }

        [Fact]
        public void J29AfterThePeersLinkDropsTheReceiverTakesTheNextOne()
        {
            var port = ListenOnAFreeBluetoothPort();
            try
            {
                ShowModels();
                Input("tap \"Receive by Bluetooth\"");
                // A sender connects and goes away before sending, then another one connects.
                for (var i = 0; i < 2; i++)
                {
                    Until(() => Screen.Contains("#BluetoothDialogHeaderTextView \"Searching\""));
                    using (var peer = new TcpClient())
                    {
                        peer.Connect(IPAddress.Loopback, port);
                        peer.GetStream().Write(System.Text.Encoding.ASCII.GetBytes("PritaRen Tx\n"));
                        Until(() => Screen.Contains("#BluetoothDialogHeaderTextView \"Connected\""));
                    }
                }
                Input("tap DialogOkCancelButtonCancel");
            }
            finally
            {
                AndroidHost.Settings.Remove(AndroidHost.BluetoothPortSetting);
            }
            Input("back");
        }

        [Fact]
        public void J28WithBluetoothTurnedOffTheSendDialogTurnsItOnAndListsTheReceiver()
        {
            // Port 1 names a receiver peer for the send dialog to list.
            AndroidHost.Settings[AndroidHost.BluetoothPeersSetting] = "PritaRen Rx=1";
            try
            {
                // As the RF dialog turns it off.
                Utils.SetBluetoothEnable(false);
                ShowModels();
                Edit(Settings.CurrentModel);
                Input("tap btnBluetooth");
                Until(() => Screen.Contains("#select_device"));
                Input("tap DialogOkCancelButtonCancel");
            }
            finally
            {
                AndroidHost.Settings.Remove(AndroidHost.BluetoothPeersSetting);
                Utils.SetBluetoothEnable(true);
            }
            Input("back");
            Input("back");
        }
    }
}
