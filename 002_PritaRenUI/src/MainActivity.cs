/*
 * Hosts the main landscape screen, whose content frame shows fragments and whose theme follows the
 * current model's color. OnCreate registers back navigation and storage with the container, starts
 * screen on/off monitoring, and sets up the tone player and battery service on a background task.
 * OnStart and OnStop attach and detach the drive-mode header updates, the tone player and the
 * service's wake state. Theme changes go through UpdateUIForNewTheme, which hides the content,
 * recolors accent views after short delays and shows it again.
 */
using System;
using System.Threading.Tasks;

using Android.App;
using Android.Widget;
using Android.OS;
using Android.Views;
using Android.Content;
using Android.Content.PM;
using Microsoft.AppCenter.Crashes;

using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Platform.Droid.Platform;
using MvvmCross.Platform;

using PritaRen.Core;
using PritaRen.Core.Services;
using PritaRen.Core.Models;
using PritaRen.Core.Constants.PritaRen;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Views;
using PritaRen.UI.Fragments;
using PritaRen.UI.Common;

using static PritaRen.Core.Constants.PritaRen.SoundConstants;

using ACR = PritaRen.UI.Resource;

namespace PritaRen.UI
{
    [Activity(ScreenOrientation = ScreenOrientation.Landscape)]
    public class MainActivity : PritaRenActivityBase<PritaRen.Core.ViewModels.MainViewModel>
    {
        /// <summary>
        /// Set once the layout exists; until then theme changes only apply the theme, because the
        /// first one, from OnViewModelSet, comes before SetContentView.
        /// </summary>
        bool _viewIsLoaded = false;

        FrameLayout _contentView;
        DriveModeManager _dmManager;
        AlertManager _alertManager;
        TonePlayer _tonePlayer;
        ScreenEventReceiver _screenReceiver;
        ICPService _cpService;

#region Lifecycle Events

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            // The theme is set before SetContentView so the inflated views take its attributes.
            LoadAndSetTheme();
            SetContentView(Resource.Layout.mainContent);
            UpdateDriveModeUiInHeader();
            _viewIsLoaded = true;
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            System.Console.WriteLine("MainActivity(): OnCreate");

            UIVisibilityChangeHelper.SetDecorViewVisibility(this, true);

            // Back navigation pops this activity's fragment manager, matching the back stack
            // entries added in OnFragmentChanging.
            Mvx.RegisterSingleton<IBackService>(new BackService(FragmentManager));

            _contentView = FindViewById<FrameLayout>(Resource.Id.content_frame);
            _dmManager = Mvx.Resolve<DriveModeManager>();
            _alertManager = Mvx.Resolve<AlertManager>();
            _cpService = Mvx.Resolve<ICPService>();

            UpdateModelImage(ViewModel.Settings.CurrentModel.ModelImagePath);
            
            if (ViewModel != null)
            {
                // If OnViewModelSet has already run, _viewIsLoaded is true, so this second theme
                // call also runs the recoloring path.
                LoadAndSetTheme();
                
            }

            Mvx.RegisterSingleton(new Storage(this));
            SetupScreenStateMonitoring();

            // Alert setup runs on a background task so OnCreate does not wait for it; _tonePlayer
            // stays null until it finishes.
            Task.Factory.StartNew(() =>
            {
                InitializeAlertResources(this);
            });
        }

        private void SetupScreenStateMonitoring()
        {
            _screenReceiver = new ScreenEventReceiver();

            IntentFilter filter = new IntentFilter(Intent.ActionScreenOn);
            filter.AddAction(Intent.ActionScreenOff);
            RegisterReceiver(_screenReceiver, filter);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            System.Console.WriteLine("MainActivity(): OnDestroy");
            UnregisterReceiver(_screenReceiver);
            Mvx.Resolve<ModelManager>().OnAppShutdown();
        }

        public override void OnWindowFocusChanged(bool hasFocus)
        {
            base.OnWindowFocusChanged(hasFocus);
            // Runs on every focus change, gained or lost, passing false where OnCreate passes
            // true.
            UIVisibilityChangeHelper.SetDecorViewVisibility(this, false);
        }

        protected override void OnStart()
        {
            base.OnStart();
            System.Console.WriteLine("MainActivity(): OnStart");
            // Removing before adding keeps repeated starts from subscribing the handler twice.
            _dmManager.DriveModeUiUpdate -= HandleDriveModeModified;
            _dmManager.DriveModeUiUpdate += HandleDriveModeModified;
            // Null-conditional for the same reason as in OnStop; the first start is made by
            // InitializeAlertResources.
            _tonePlayer?.OnStart();

            _cpService.WakeUp();
        }

        protected override void OnStop()
        {
            base.OnStop();
            System.Console.WriteLine("MainActivity(): OnStop");
            _dmManager.DriveModeUiUpdate -= HandleDriveModeModified;
            // _tonePlayer is assigned by the background task started in OnCreate, so it can still
            // be null if the activity stops first.
            _tonePlayer?.OnStop();

            _cpService.Sleep();
        }

        /// <summary>
        /// Every theme set is routed through UpdateUIForNewTheme, which calls base.SetTheme and so
        /// avoids recursing into this override.
        /// </summary>
        public override void SetTheme(int resid)
        {
            UpdateUIForNewTheme(resid);
        }

        public void UpdateModelVoiceIfNeeded() { }

        #endregion

        #region private methods

        void InitializeAlertResources(Android.Content.Context context)
        {
            // The first activity creates the tone player, registers it and hands it to the alert
            // manager; a later activity reuses the registered one and points its context at
            // itself.
            if (!Mvx.CanResolve<TonePlayer>())
            {
                _tonePlayer = new TonePlayer(this);
                Mvx.RegisterSingleton(_tonePlayer);
                _alertManager.SetNotificationService(_tonePlayer);
            }
            else
            {
                _tonePlayer = Mvx.Resolve<TonePlayer>();
                _tonePlayer.ResetContext(this);
            }
            _tonePlayer.OnStart();

            // The battery receiver is registered once per process, on the application context, so
            // it outlives this activity, and never unregistered here.
            if(!Mvx.CanResolve<BatteryService>())
            {
                BatteryService battery = new BatteryService();
                Mvx.RegisterSingleton(battery);

                IntentFilter iFilter = new IntentFilter(Intent.ActionBatteryChanged);
                context.ApplicationContext.RegisterReceiver(battery, iFilter);
            }

            MacroUtils.InitializeSensorDictionary();

            UpdateModelVoiceIfNeeded();
        }

        private void LoadAndSetTheme()
        {
            string modelColorHex = ViewModel.Settings.CurrentModel.ModelColorHex;
            var themeId = ThemeColorHelper.GetResourceId(Resource.Style.ColorPrimary, modelColorHex);
            SetTheme(themeId);
        }

        #endregion

        #region Event handlers

        private void HandleDriveModeModified(object sender, EventArgs args)
        {
            // Drive-mode updates may be raised off the UI thread, so the header is updated through
            // RunOnUiThread.
            RunOnUiThread(UpdateDriveModeUiInHeader);
        }

        #endregion

        #region Drive Mode Data Update Methods
        private void UpdateDriveModeUiInHeader()
        {
            var driveModeFlag = FindViewById<ImageView>(Resource.Id.imPritaRen);
            var driveModeTitle = FindViewById<TextView>(Resource.Id.tvDriveMode);

            PritaRen.Core.Models.DriveMode driveMode = ViewModel.Settings.CurrentModel.CurrentDriveMode;

            // ParseColor throws on a malformed hex string, so FlagColorHex must hold a valid
            // color.
            var flagColor = Android.Graphics.Color.ParseColor(driveMode.FlagColorHex);

            driveModeFlag.SetColorFilter(flagColor);
            driveModeTitle.Text = "  " + driveMode.Name;
        }

        void UpdateUIForNewTheme(int resid)
        {
            base.SetTheme(resid);

            if (_viewIsLoaded)
            {
                // Content stays hidden while colors change, about 300 ms of sleeps plus UI queue
                // time, so stale colors are not seen.
                View content = FindViewById(Resource.Id.content_frame);
                content.Visibility = ViewStates.Gone;

                // The sleeps run on a pool thread, so the UI thread stays free while the theme
                // settles; view changes are posted back with RunOnUiThread.
                Task.Run(() => 
                {
                    // Small delay to allow theme to load completely
                    Java.Lang.Thread.Sleep(200);
                    Android.Graphics.Color accentColor = this.GetPrimaryAccentColor();

                    RunOnUiThread(() =>
                    {
                        
                        UpdateColorsOfChildren((ViewGroup)content, accentColor);
                        // These labels are found on the whole activity and must exist in the
                        // current layout, since a missing one would be null here.
                        FindViewById<TextView>(Resource.Id.trimmerLabel).SetTextColor(accentColor);
                        FindViewById<TextView>(Resource.Id.stymieLabel).SetTextColor(accentColor);
                    });
                    
                    // Small delay to allow theme to load completely
                    Java.Lang.Thread.Sleep(100);

                    RunOnUiThread(() =>
                    {
                        content.Visibility = ViewStates.Visible;
                    });
                    
                });

                
            }
        }

        /// <summary>
        /// Depth-first walk: only views with the checkBox or carColorImage ids get the accent
        /// background, and a matching ViewGroup is recolored but not searched further.
        /// </summary>
        void UpdateColorsOfChildren(ViewGroup group, Android.Graphics.Color accentColor)
        {
            for(var i = 0; i < group.ChildCount; i++)
            {
                var child = group.GetChildAt(i);
                if(child.Id == Resource.Id.checkBox || child.Id == Resource.Id.carColorImage)
                {
                    child.SetBackgroundColor(accentColor);
                }
                else if(child is ViewGroup)
                {
                    UpdateColorsOfChildren((ViewGroup)child, accentColor);
                }
            }
        }

        internal void UpdateModelImage(string modelImagePath)
        {
            var imageView = FindViewById<ImageView>(Resource.Id.idIvCarImage);
            ImageHelpers.SetImageFromUri(imageView, modelImagePath);
        }

#endregion

        public override void OnFragmentChanging(MvvmCross.Droid.Shared.Caching.IMvxCachedFragmentInfo fragmentInfo, FragmentTransaction transaction)
        {
            base.OnFragmentChanging(fragmentInfo, transaction);
            // Only non-dashboard transactions are recorded, so BackService can pop back from those
            // screens while the dashboard is never an entry to pop.
            if(fragmentInfo.ViewModelType != typeof(PritaRen.Core.ViewModels.DashboardViewModel))
            {
                transaction.AddToBackStack(null);
            }
        }

        internal void ChangeThemeColor(string modelColorHex)
        {
            // Same style lookup as LoadAndSetTheme, but for a given color and applied through
            // UpdateUIForNewTheme directly.
            int themeId = ThemeColorHelper.GetResourceId(Resource.Style.ColorPrimary, modelColorHex);
            UpdateUIForNewTheme(themeId);
        }
    }
}
