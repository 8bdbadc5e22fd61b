#region Usings

using System;
using System.Linq;
using System.Runtime;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Util.Concurrent;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid;
using MvvmCross.Droid.Platform;
using MvvmCross.Droid.Shared;
using MvvmCross.Droid.Shared.Presenter;
using MvvmCross.Droid.Views;
using MvvmCross.Platform;
using PritaRen.Core;
using PritaRen.Core.Services;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Common;
using PritaRen.UI.Dialogs;
using static PritaRen.Core.ViewModels.SplashScreenViewModel;
using Object = Java.Lang.Object;

#endregion



namespace PritaRen.UI
{
    #region SplashScreenActivity

    /// <summary>
    /// NoHistory keeps this activity off the back stack, so leaving it finishes it; portrait is
    /// fixed for the splash layout.
    /// </summary>
    [Activity(MainLauncher = true, ScreenOrientation = ScreenOrientation.Portrait, NoHistory = true)]
    public class SplashScreenActivity : PritaRenActivityBase<SplashScreenViewModel>
  {
    #region Private Member Variables

    /// <summary>
    /// The supported model names
    /// </summary>
    static readonly string[] _SupportedModelNames = new[] { "UH1", "DX6R", "MOCK" };

    /// <summary>
    /// App Center secret passed to AppCenter.Start when crash reporting is set up in InitializeUI.
    /// </summary>
    public static readonly string _AppSecret =
      "YOUR-APP-CENTER-SECRET";

    /// <summary>
    /// Is the splash screen running?
    /// </summary>
    public static bool IsSplashStarted = false;

    /// <summary>
    /// Is this the first time the settings observer has run for this activity?
    /// </summary>
    bool _modelPushStarted;

    /// <summary>
    /// Drives the spinning wait UI and calls CompletionCheckHandler with a rotation count on each
    /// check.
    /// </summary>
    WaitUiHelper _waitHelper;

    /// <summary>
    /// The push thread
    /// </summary>
    Task _pushTask;

    /// <summary>
    /// Locker to keep the backend and push threads from stepping on each other
    /// </summary>
    object _locker = new object();

    /// <summary>
    /// Written by the push task inside _locker and read by the completion check under the same
    /// lock, so the check never sees a half-finished push.
    /// </summary>
    bool _pushSuccess;

    /// <summary>
    /// The flag indicates that the user slept the radio and woke it - used in the CP Update workaround.
    /// </summary>
    bool _deviceSleptThenWoken;

    /// <summary>
    /// The flag that indicates that the device just slept.  This is used in the CP update workaround to detect
    /// the device woken, that only matters the first time after going to sleep.
    /// </summary>
    bool _deviceSlept;

    #endregion

    #region Public Methods

    #region OnViewModelSet

    /// <summary>
    /// Called when [view model set].
    /// </summary>
    protected override void OnViewModelSet()
    {
      base.OnViewModelSet();
      SetContentView(Resource.Layout.SplashScreenLayout);
    }

    #endregion

    #region OnResume

    /// <summary>
    /// A resume that follows any earlier pause is treated as the device waking, which releases
    /// WaitForDeviceSleep.
    /// </summary>
    protected override void OnResume()
    {
      base.OnResume();
      if (_deviceSlept)
      {
        this._deviceSleptThenWoken = true;
      }
    }

    #endregion

    #region OnPause

    /// <summary>
    /// Any pause, including a screen turning off, counts as the device sleeping for the update
    /// workaround.
    /// </summary>
    protected override void OnPause()
    {
      base.OnPause();
      _deviceSlept = true;
    }

    #endregion

    #region OnCreate

    /// <summary>
    /// Called when [create].
    /// </summary>
    /// <param name="savedInstanceState">State of the saved instance.</param>
    protected override void OnCreate(Bundle savedInstanceState)
    {
      Console.WriteLine("======================================================================================");
      Console.WriteLine("Build.Model = " + Build.Model);

      IsSplashStarted = true;

      base.OnCreate(savedInstanceState);

      Console.WriteLine("SplashScreenActivity(): OnCreate");

      // Every completion check is routed back to this activity, so the wait helper must exist
      // before InitializeUI starts it.
      _waitHelper = new WaitUiHelper(this, null, CompletionCheckHandler);

      // Global Exception Handling
      AndroidEnvironment.UnhandledExceptionRaiser += UnhandledExceptionHandler;

      // The model string is upper-cased before the lookup, so a reported "dx6r" matches "DX6R";
      // any other value shows the unsupported dialog and skips UI and backend start-up.
      string hwModelString = Mvx.Resolve<ICPService>().HwModel.ToUpper();

      if (!_SupportedModelNames.Contains(hwModelString))
      {
        ShowMessageCloseApp(Resource.String.cp_not_supported);
        return;
      }

      // Do stuff
      InitializeUI();
      InitializeBackend();
    }

    #endregion

    #region Dispose

    protected override void Dispose(bool disposing)
    {
      // Unhook the static-lifetime exception event so the disposed activity is not kept alive or
      // called after disposal.
      AndroidEnvironment.UnhandledExceptionRaiser -= UnhandledExceptionHandler;

      base.Dispose(disposing);
    }

    #endregion
    #endregion

    #region Private Methods
    /// <summary>
    /// Completions the check thread for the spinning wait UI.  Timeouts, sees if ViewModel is done doing what we ask of it...
    /// </summary>
    void CompletionCheckHandler(int _countRotations)
    {
      // Factory mode wins over everything else once communications are up, even before the
      // 20-rotation grace period.
      if (this.ViewModel.IsCPInitialized && this.ViewModel.IsFactoryMode)
      {
        // Trying to factory mode
        ViewModel.EnterFactoryMode();
        _waitHelper.Stop();
        return;
      }

      // Nothing else is decided until at least 20 rotations have passed, giving the backend time
      // to initialize.
      if (_countRotations >= 20)
      {
        // _modelPushStarted guards against starting the firmware check and push more than once, as
        // this handler runs repeatedly.
        if (this.ViewModel.IsCPInitialized && !_modelPushStarted)
        {
          if (!this.ViewModel.IsCPPresent)
          {
            ShowMessageCloseApp(Resource.String.cp_not_supported);
            return;
          }

          // Communications is ready, start a settings observer and model push then wait for it to complete.
          _modelPushStarted = true;
          // Not awaited; the handler keeps running and later polls _pushTask, which stays null
          // unless the firmware is Good. A fault is shown and then reported as a crash.
          CheckFirmwareVersionAndUpdate().ContinueWith(t => RunOnUiThread(() =>
          {
            CrashUtils.GracefulClose(FragmentManager, Resource.String.firmware_update_unsuccessful, t.Exception.InnerException);
            _waitHelper.Stop();
          }), TaskContinuationOptions.OnlyOnFaulted);
        }
        else if (_pushTask != null && _pushTask.IsCompleted)
        {
          // Observer is ready, so wait for the push to be complete
          lock (_locker)
          {
            if (!_pushSuccess)
            {
              // We have a model push failure here - this is mostly an exception
              CrashUtils.GracefulClose(FragmentManager, Resource.String.msg_settings_observer_fail, new SettingsToCPObserverException("Splash Screen: Model Push Failed."));
              _waitHelper.Stop();
            }
            else
            {
              // Put this in here so the test in the ViewModel know that we attempted to start the observer - needed for test code reasons
              ViewModel.OnObserverStarted();

              // We are done and need to display the breathing PritaRen image
              _waitHelper.Stop();
              // False is passed here on the success path; the error dialogs pass true.
              ViewModel.CloseSplashScreen(false);
            }
          }
        }
      }
    }
    #endregion

    #region OnSaveInstanceState

    /// <summary>
    /// Handle data persistence for the activity (and fragment supervisory management)
    /// </summary>
    /// <param name="outState"></param>
    protected override void OnSaveInstanceState(Bundle outState)
    {
      base.OnSaveInstanceState(outState);
    }

    #endregion

    #region InitializeUI

    /// <summary>
    /// Initializes the U.i..
    /// </summary>
    void InitializeUI()
    {
      // Do whatever UI stuff needs to be done here.
      SetupCrashgReporting();
      UIVisibilityChangeHelper.SetDecorViewVisibility(this, false);
      _waitHelper.Start();
    }

    #endregion

    #region InitializeBackend

    /// <summary>
    /// Initializes the backend.
    /// </summary>
    void InitializeBackend()
    {
      // Do whatever background stuff needs to be done here, then YIELD the context so we can still show the screen updating during startup
      Task.Run(() => 
      {
        // Runs off the UI thread; the persistence service is registered before InitializeApp so
        // the view model can resolve it.
        Mvx.RegisterSingleton<IPersistenceService>(new PersistenceService(this));
        ViewModel.InitializeApp();
        Mvx.RegisterSingleton<TelemFileManager>(new TelemFileManager());
      });
    }
    #endregion

    #region SetupCrashgReporting

    /// <summary>
    /// Setups the crashg reporting.
    /// </summary>
    void SetupCrashgReporting()
    {
      AppCenter.Start(_AppSecret,
       typeof(Crashes));
    }
    #endregion

    #region CheckFirmwareVersionAndUpdate

    /// <summary>
    /// Checks the firmware version and update.
    /// </summary>
    async Task CheckFirmwareVersionAndUpdate()
    {
      /*
      *
      *  The three states and what they mean:
      * 
      *  State       Meaning         CP Action                       RP Action     UI Action
      *  0           OK              No action needed                None          None
      *  1           Needs Update    Show update dialog, do update   None          UI While Updating
      *  2           Not Supported   Show popup indicating bad CP    None          One modal Popup
      *  
      */

      switch (ViewModel.VersionIsSupported)
      {
        case VersionSupport.Good:
        {
          StartModelPush();
          break;
        }
        case VersionSupport.Mismatched:
        {
          // Firmware is flagged as available, but not programed or something when wrong with it...
          ShowMessageCloseApp(Resource.String.cp_not_supported);
          break;
        }
        case VersionSupport.Update:
        {
          if (ViewModel.IsCpUpdateWorkaroundNeeded)
          {
            // Workaround path: the update waits until the user sleeps and wakes the radio, then
            // pauses one more second before updating.
            await ShowWorkaroundUiAndWaitForSleep();
            await Task.Delay(1000);
          }
          await PerformNormalCpUpdate();
          break;
        }
      }

    }

    private async Task ShowWorkaroundUiAndWaitForSleep()
    {
      // Only a sleep and wake after the dialog below counts, not a pause earlier in the start.
      _deviceSlept = false;
      _deviceSleptThenWoken = false;
      var tv = FindViewById<TextView>(Resource.Id.verbose_status);

      RunOnUiThread(() =>
      {
        tv.SetText(Resources.GetString(Resource.String.updating_CP, ViewModel.RequiredFirmwareVersion),
          TextView.BufferType.Normal);
        tv.Visibility = ViewStates.Visible;
      });
      // Pause rather than stop, so the spinner can be restarted after the wake is detected.
      this._waitHelper.Pause();

      var dlg = new DialogYesNoFragment
      {
        Message = Resource.String.firmware_update_message,
        DialogButtonStyle = DialogYesNoButtonStyle.None,
        CenterAlignment = false,
        ExtraWide = true,

      };
      // An empty handler: dismissing this dialog does not close the app, unlike
      // ShowMessageCloseApp.
      dlg.Dismissed += args => { };
      dlg.Show(FragmentManager, "CPNotPresentDialog");

      await WaitForDeviceSleep();

      this._waitHelper.Start();
      dlg.Dismiss();
    }

    private async Task WaitForDeviceSleep()
    {
      // Polls every 100 ms with no timeout; it returns only after OnPause and then OnResume have
      // run.
      while (!this._deviceSleptThenWoken)
        await Task.Delay(100);
    }

    private async Task PerformNormalCpUpdate()
    {
      var tv = FindViewById<TextView>(Resource.Id.verbose_status);

      RunOnUiThread(() =>
      {
        tv.SetText(Resources.GetString(Resource.String.updating_CP, ViewModel.RequiredFirmwareVersion),
          TextView.BufferType.Normal);
        tv.Visibility = ViewStates.Visible;
      });

      int message;
      // Whichever way the update ends, the app is closed through a dialog; the workaround flag is
      // cleared on success and set on failure for the next launch.
      if (await ViewModel.FirmwareManager.UpdateCP())
      {
        ViewModel.SetCpUpdateWorkaroundFlag(false);
        message = Resource.String.firmware_update_sucessful;
      }
      else
      {
        ViewModel.SetCpUpdateWorkaroundFlag(true);
        message = Resource.String.firmware_update_unsuccessful;
      }

      ShowMessageCloseApp(message);
    }

    /// <summary>
    /// Shows the error modal if no CP is available.
    /// </summary>
    void ShowMessageCloseApp(int message)
    {
      // Stop the wait screen and show dialog indicating CP not supported.
      _waitHelper.Pause();

      var dlg = new DialogYesNoFragment
        {
          Message              = message,
          YesButtonText        = Resource.String.close,
          DialogButtonStyle    = DialogYesNoButtonStyle.SingleLarge,
        };

      // Closing the dialog is the only way out of this path: it stops the spinner and closes the
      // splash screen with true.
      dlg.Dismissed += (args =>
                {
                  _waitHelper.Stop();
                  ViewModel.CloseSplashScreen(true);
                });

      dlg.Show(FragmentManager, @"CPNotPresentDialog");
    }

    #endregion

    #region StartModelPush

    /// <summary>
    /// Starts to model push, and sets the flags to indicate the results.
    /// </summary>
    void StartModelPush()
    {
      // Reset before the task starts, so a push that has not finished or threw reads as a failure.
      _pushSuccess = false;
      _pushTask = Task.Run(() =>
                           {
                             // There may be a case where the thing may run long and the main thread survives, but this ensures the 
                             // main de-referencing thread will not hang out waiting for the thread to complete
                             lock (_locker)
                             {
                               // Holding _locker for the whole push keeps the completion check
                               // from reading _pushSuccess until the push has returned.
                               _pushSuccess = ViewModel.StartSettingsObserver();
                             }
                           });
    }

    #endregion

    #region UnhandledExceptionHandler

    void UnhandledExceptionHandler(object sender, RaiseThrowableEventArgs args)
    {
      var ex = args.Exception;
      Console.WriteLine($"========= Exception caught({Android.OS.Process.MyPid()}) : {ex.Message}");
      Console.WriteLine($"{ex.StackTrace}");
      // The attachment holds this process's console output read from logcat before the process is
      // killed, so the log is still available.
      ErrorAttachmentLog[] attachments = { ErrorAttachmentLog.AttachmentWithText(getCrashDescription(), "Log.txt") };
      Crashes.TrackError(ex, null, attachments);

      // Kill all activity
      if (PritaRenActivityManager.CurrentActivity != null)
      {
        Activity activity = PritaRenActivityManager.CurrentActivity;
        activity.FinishAffinity();
      }

      // Several exit calls in a row; whichever ends the process first, the later ones never run.
      System.Environment.Exit(10);
      Java.Lang.JavaSystem.Exit(10);

      // Killing the process also kills the log runtime, so can't get log.
      Android.OS.Process.KillProcess(Android.OS.Process.MyPid());

      System.Diagnostics.Process.GetCurrentProcess().Kill();
    }

    #endregion

    #region getCrashDescription
    public string getCrashDescription()
    {
      string description = "";
      try
      {
        // -d dumps the current log and returns; the filter keeps only mono-stdout at debug level
        // and silences every other tag.
        Java.Lang.Process proc = Java.Lang.Runtime.GetRuntime().Exec("logcat -d mono-stdout:D *:S");
        var log = new Java.IO.BufferedReader(new Java.IO.InputStreamReader(proc.InputStream));
        var builder = new Java.Lang.StringBuilder();
        string line = null;
        while ((line = log.ReadLine()) != null)
        {
          builder.Append(line);
          builder.Append(System.Environment.NewLine);
        }
        log.Close();
        description = builder.ToString();
      }
      catch (Java.IO.IOException e) { }
      // Returns an empty string if reading the log throws an IOException.
      return description;
    }
    #endregion
  }
  #endregion

  [Application]
  public class PritaRenApplication : Application
  {
    public PritaRenApplication(IntPtr handle, JniHandleOwnership transfer)
      : base(handle, transfer)
    {

    }
  }

  #region Setup

  public class Setup : MvxAndroidSetup
  {
    #region Ctor

    public Setup(Context applicationContext)
      : base(applicationContext)
    {
    }

    #endregion

    #region InitializeFirstChance

    protected override void InitializeFirstChance()
    {
      // Runs before MvvmCross's own first-chance setup; the App singleton registered here is the
      // one returned by CreateApp.
      Mvx.RegisterSingleton<IMessageService>(new MessageService());

      PritaRenApp.PritaRenAppSetup.InitializeFirstChance(ApplicationContext);

      Mvx.RegisterSingleton(() => new App());

      Mvx.RegisterSingleton<ILocalizedStringService>(new LocalizedStringService(ApplicationContext.Resources));
      Mvx.RegisterSingleton<IWarningManager>(new WarningManager(ApplicationContext.Resources));
      Mvx.RegisterSingleton<ICPBackgroundMonitor>(() => new CPBackgroundMonitor());
      Mvx.RegisterSingleton(() => new ModelFeatureStringService(ApplicationContext.Resources));
      Mvx.RegisterSingleton<ILogging>(() => new ConsoleLogger());

      base.InitializeFirstChance();
    }

    #endregion

    #region CreateApp

    protected override IMvxApplication CreateApp()
    {
      return Mvx.Resolve<App>();
    }

    #endregion

    #region Override protected CreateViewPresenter

    protected override IMvxAndroidViewPresenter CreateViewPresenter()
    {
      var presenter = new MvxFragmentsPresenter(AndroidViewAssemblies);
      // Registered so other code can resolve the same presenter instance that is returned to
      // MvvmCross.
      Mvx.RegisterSingleton<IMvxAndroidViewPresenter>(presenter);
      return presenter;
    }
    #endregion

    #region Override protected FillTargetFactories

    protected override void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
    {
      // This was to test that task scoped persistence exceptions were not being creted by Android binding issue.
      // The expression here is redundant as the base set's Register() overrides, but that was the point
      MvxRadioGroupSelectedIndexBinding.Register(registry);

      base.FillTargetFactories(registry);

    }
    #endregion

  }

  #endregion
}
