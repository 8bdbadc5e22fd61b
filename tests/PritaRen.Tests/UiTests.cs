using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Platform;
using PritaRen.Core;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using PritaRen.Core.ViewModels;
using PritaRen.UI;
using PritaRen.UI.Common;
using PritaRen.UI.Views;
using Xunit;

namespace PritaRen.Tests
{
    /// <summary>
    /// The app on the Android host stand-in, started as Android starts it, with its first model set
    /// up in the wizard on a telemetry receiver. Each test starts on the dashboard and ends there.
    /// </summary>
    public class UiTests : IClassFixture<UiTests.RunningApp>
    {
        public class RunningApp : IDisposable
        {
            private readonly string _data = Path.Combine(Path.GetTempPath(), "pritaren-ui-" + Guid.NewGuid().ToString("N"));

            public RunningApp()
            {
                AndroidHost.Settings[AndroidHost.DataDirSetting] = _data;
                StartOnTheWizardsReceiverPage();
                Input("tap \"Older receivers\"");
                Input("tap old_receiver_12");
                FinishTheWizard();
                Until(() => PritaRenActivityManager.CurrentActivity is MainActivity);
                // Only a shown pager takes input: the dashboard shows the one for its receiver once made.
                Until(() => AndroidHost.Screen().Contains("ViewPager #dashViewPager page=0\n"));
                // Once made, the dashboard also turns to its first page from a pool task
                // (DashboardFragment.SetPagerPage): the tests' own page choices come after it.
                Thread.Sleep(500);
                AndroidHost.WaitIdle();
            }

            public void Dispose()
            {
                StopApp();
                AndroidHost.Settings.Remove(AndroidHost.DataDirSetting);
                Directory.Delete(_data, true);
            }
        }

        public UiTests(RunningApp app)
        {
            // A test that failed half-way may have left its screen or a dialog open.
            for (var i = 0; i < 3 && ShownInFrame() != null; i++) Input("back");
        }

        private static MainActivity Main => (MainActivity)PritaRenActivityManager.CurrentActivity;

        private static SystemSettings Settings => Mvx.Resolve<SystemSettings>();

        private class PersistedListener : IListener<SettingsPersistedMessage>
        {
            public void MessageReceived(SettingsPersistedMessage theEvent) { }
        }

        [Fact]
        public async Task ListenersAddedOnAnotherThreadWhileTheAppPublishesLeaveThePublishWhole()
        {
            var messages = Mvx.Resolve<IMessageService>();
            var listeners = Enumerable.Range(0, 1000).Select(_ => new PersistedListener()).ToList();
            listeners.ForEach(messages.AddListener);
            var adding = Task.Run(() =>
            {
                foreach (var listener in Enumerable.Range(0, 1000).Select(_ => new PersistedListener()).ToList())
                    messages.AddListener(listener);
            });
            while (!adding.IsCompleted) messages.Publish(new SettingsPersistedMessage());
            await adding;
            GC.KeepAlive(listeners);
        }

        [Fact]
        public void SetupButtonShowsItsScreenInTheMainFrameAndBackReturnsToTheDashboard()
        {
            TapOnPage("dashViewPager 3", "row1_btn2");
            var screen = ShownInFrame();
            Assert.NotNull(screen);
            Assert.NotNull(OnUi(() => screen.FindViewById(Resource.Id.channelPropsExpo)));
            Assert.True(Mvx.Resolve<SetupThrottleBrakeViewModel>().IsShown);
            Input("back");
            Assert.Null(ShownInFrame());
        }

        [Fact]
        public void SliderMovedOnASetupScreenChangesTheModelThroughItsBinding()
        {
            TapOnPage("dashViewPager 3", "row1_btn2");
            var screen = ShownInFrame();
            var throttleBrake = Settings.CurrentModel.CurrentDriveMode.ThrottleBrake;
            var rate = throttleBrake.ThrottleRate - 10;
            OnUi(() => Descendants(screen).OfType<Slider>().Single(s => s.Label == "Throttle rate").CurrentValue = rate);
            Assert.Equal(rate, throttleBrake.ThrottleRate);
            Input("back");
        }

        [Fact]
        public void TheSliderHandleFollowsTheFingerAndStopsOnAStep()
        {
            TapOnPage("dashViewPager 3", "row1_btn2");
            var screen = ShownInFrame();
            var subtrim = OnUi(() => screen.FindViewById<Slider>(Resource.Id.subtrim));
            // The handle of -100..100 at 0 sits mid-track, as shown; a finger 2.75 steps to its right.
            Assert.Contains("Slider #subtrim CurrentValue=0 ", AndroidHost.Screen());
            var width = OnUi(() => subtrim.Width) - 2 * 59;
            int x = 59 + width / 2, to = x + (int)Math.Round(2.75 * width / 200);
            Input($"touch subtrim {x} 30 down");
            Input($"touch subtrim {to} 30 move");
            Assert.NotEqual(0f, OnUi(() => subtrim.CurrentValue));
            Input($"touch subtrim {to} 30 up");
            Assert.Equal(3f, OnUi(() => subtrim.CurrentValue));
            OnUi(() => subtrim.CurrentValue = 0);
            Input("back");
        }

        [Fact]
        public void AMaximumAboveItsMinimumIsTypedDigitByDigit()
        {
            TapOnPage("dashViewPager 3", "row3_btn_telem");
            Input("type et_rx_volt_min 5");
            // The first digit of 10, below the minimum for now.
            Input("type et_rx_volt_max 1");
            Assert.Contains("EditText #et_rx_volt_max \"1\"", AndroidHost.Screen());
            Input("type et_rx_volt_max 10");
            Assert.Contains("EditText #et_rx_volt_max \"10\"", AndroidHost.Screen());
            Input("type et_rx_volt_min 0");
            Input("type et_rx_volt_max 100");
            Input("back");
        }

        [Fact]
        public void J30TheCurveChosenInTheListIsTheGroupsCurveAndShowsItsPanel()
        {
            TapOnPage("dashViewPager 3", "row1_btn2");
            Input("choose curveType 2");
            Assert.Equal(ECurveType.Expo, Settings.CurrentModel.CurrentDriveMode.ThrottleBrake.CurveType);
            var screen = ShownInFrame();
            Assert.Equal(ViewStates.Visible, OnUi(() => screen.FindViewById(Resource.Id.expoCurveInput).Visibility));
            Assert.Equal(ViewStates.Gone, OnUi(() => screen.FindViewById(Resource.Id.linearCurveInput).Visibility));
            Input("back");
        }

        [Fact]
        public void J31TheAwsModeChosenIsTheSteeringsMode()
        {
            OnUi(() => Settings.CurrentModel.ElecAws = true);
            TapOnPage("dashViewPager 3", "\"Steering\"");
            Input("choose steering_spinner_mode 3");
            Assert.Equal(EAWSMode.MODE_REAR, Settings.CurrentModel.CurrentDriveMode.Steering.AwsMode);
            Input("back");
            OnUi(() => Settings.CurrentModel.ElecAws = false);
        }

        [Fact]
        public void J41ThePoleCountChosenIsTheModelsWhileTheMagnetIsChosen()
        {
            TapOnPage("dashViewPager 3", "row3_btn_telem");
            Input("choose spinner_pole_count 3");
            Assert.Equal(PoleCount.D_6, Settings.CurrentModel.PoleCount);
            Input("tap \"ESC\"");
            Assert.Equal(PoleCount.A_None, Settings.CurrentModel.PoleCount);
            // The list still shows "6", and choosing the magnet again stores it.
            Input("tap \"Magnet\"");
            Assert.Equal(PoleCount.D_6, Settings.CurrentModel.PoleCount);
            Input("back");
        }

        [Fact]
        public void J41TheRpmLabelsSayRpmUntilTheSwitchShowsSpeed()
        {
            TapOnPage("dashViewPager 3", "row3_btn_telem");
            Assert.Contains("#label_rpm_min \"RPM\"", AndroidHost.Screen());
            Input("check switch_rpm");
            Assert.DoesNotContain("#label_rpm_min \"RPM\"", AndroidHost.Screen());
            Input("check switch_rpm");
            Input("back");
        }

        [Fact]
        public void J30TheDeleteButtonDeletesTheCustomCurvesSelectedPoint()
        {
            TapOnPage("dashViewPager 3", "row1_btn2");
            Input("choose curveType 1");
            var points = Settings.CurrentModel.CurrentDriveMode.ThrottleBrake.CustomCurvePoints;
            var count = points.Count;
            // A tap between two points adds one there and selects it.
            Input("touch servoCustomGraph 900 24");
            Assert.Equal(count + 1, points.Count);
            Input("tap deleteCustomBtn");
            Assert.Equal(count, points.Count);
            Input("choose curveType 0");
            Input("back");
        }

        [Fact]
        public void TheWizardsReceiverChoiceGivesTheDashboardItsTelemetryPageAsSecondPage()
        {
            Assert.Equal(Receiver.SR4000T_Telemetry, Settings.CurrentModel.Receiver);
            // As PritaRenViewModel.ShowDashboardPage asks for a page while the dashboard is not shown.
            var request = new MvxViewModelRequest(typeof(DashboardViewModel), MvxBundle.FromObject(new DashboardViewModelArgs { Page = DashboardPageChangeAction.Telemetry }));
            OnUi(() => { Mvx.Resolve<IMvxViewPresenter>().Show(request); return 0; });
            Until(() => Mvx.Resolve<DashboardViewModel>().Pages[Main.FindViewById<ViewPager>(Resource.Id.dashViewPager).CurrentItem] is DashboardTelemetryViewModel);
        }

        [Fact]
        public void J9ChoosingADashboardPageMovesTheNavDotsAndHomeGoesBackToTheFirstPage()
        {
            Input("choose dashViewPager 3");
            var screen = AndroidHost.Screen();
            Assert.Contains("ViewPager #dashViewPager page=3", screen);
            Assert.Contains("ImageView #dotNavImg4 @nav_dot_selected", screen);
            Assert.Contains("ImageView #dotNavImg1 @nav_dot_unselected", screen);
            // The header's Home asks the shown dashboard for its first page (DashboardViewModel.ShowPage).
            Input("tap \"Home\"");
            Until(() => AndroidHost.Screen().Contains("ImageView #dotNavImg1 @nav_dot_selected"));
            Assert.Contains("ViewPager #dashViewPager page=0", AndroidHost.Screen());
        }

        [Fact]
        public void ConfirmingTheResetOnTheTimersScreenResetsTheModelDriveTime()
        {
            var modelTime = Mvx.Resolve<TimerService>().GetTimer(TimerManager.MODEL_ID);
            Until(() => modelTime.Value >= TimeSpan.FromSeconds(2));
            OnUi(() => Descendants(Main.Window.DecorView).OfType<Button>().First(b => b.Text == "Timers").PerformClick());
            AndroidHost.WaitIdle();
            Input("tap setup_timers_confirm_resetmodeltimer");
            Input("tap btn_dialog_ok");
            Assert.True(modelTime.Value < TimeSpan.FromSeconds(2));
            Assert.True(Settings.CurrentModel.DriveTime < TimeSpan.FromSeconds(2));
            Input("back");
        }

        /// <summary>
        /// Starts the app, on a first run, and goes on in the wizard to its second page, the receiver's.
        /// </summary>
        internal static void StartOnTheWizardsReceiverPage()
        {
            AndroidHost.Start(typeof(SplashScreenActivity).Assembly);
            Until(() => PritaRenActivityManager.CurrentActivity is ModelSetupActivity);
            Input("tap \"Start\"");
            Input("tap pf_forward_btn");
        }

        /// <summary>
        /// Goes on through the wizard's pages, as a user does, to its summary and taps Done there.
        /// </summary>
        internal static void FinishTheWizard()
        {
            while (!AndroidHost.Screen().Contains("Button #model_setup_done_btn_top")) Input("tap pf_forward_btn");
            Input("tap model_setup_done_btn_top");
        }

        /// <summary>
        /// Turns the dashboard's pager to a page and taps a view there in one turn of the UI thread:
        /// once made, the dashboard turns to its first page from a pool task, which may come late
        /// (DashboardFragment.SetPagerPage).
        /// </summary>
        internal static void TapOnPage(string pagerAndPage, string view)
        {
            Until(() => AndroidHost.Input("choose " + pagerAndPage) == null && AndroidHost.Input("tap " + view) == null);
            AndroidHost.WaitIdle();
        }

        internal static void Input(string line)
        {
            Assert.Null(AndroidHost.Input(line));
            AndroidHost.WaitIdle();
        }

        /// <summary>
        /// Ends the app's run. MainActivity.OnCreate sets up its tone player on a pool task, which
        /// registers it in whatever container is current: ended before that, the next run's
        /// MainActivity would find it there and leave its alert manager without a player.
        /// </summary>
        internal static void StopApp()
        {
            SpinWait.SpinUntil(() => !Mvx.CanResolve<IBackService>() || Mvx.CanResolve<TonePlayer>(), 20000);
            if (AndroidHost.Ended == null) OnUi(() => { PritaRenActivityManager.CurrentActivity.FinishAffinity(); return 0; });
            AndroidHost.WaitIdle();
            AndroidHost.Stop();
        }

        internal static void Until(Func<bool> condition)
        {
            for (var deadline = DateTime.UtcNow.AddSeconds(20); !OnUi(condition); Thread.Sleep(50))
                Assert.True(DateTime.UtcNow < deadline, "timed out on:\n" + AndroidHost.Screen());
        }

        /// <summary>
        /// The view of the screen shown in MainActivity's frame over the dashboard, or null.
        /// </summary>
        internal static View ShownInFrame() => OnUi(() =>
        {
            var frame = Main.FindViewById<FrameLayout>(Resource.Id.content_frame);
            var top = frame.GetChildAt(frame.ChildCount - 1);
            return top.Id == Resource.Id.DashboardSectionContainerFragment ? null : top;
        });

        private static List<View> Descendants(View view)
        {
            var all = new List<View> { view };
            for (var i = 0; view is ViewGroup group && i < group.ChildCount; i++) all.AddRange(Descendants(group.GetChildAt(i)));
            return all;
        }

        /// <summary>
        /// Runs on the app's UI thread, as the views must be used.
        /// </summary>
        internal static T OnUi<T>(Func<T> action)
        {
            T result = default;
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                Application.SynchronizationContext.Post(_ =>
                {
                    try { result = action(); }
                    catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                    finally { done.Set(); }
                }, null);
                Assert.True(done.Wait(10000), "the UI thread did not answer; the app: " + AndroidHost.Ended);
            }
            error?.Throw();
            return result;
        }
    }
}
