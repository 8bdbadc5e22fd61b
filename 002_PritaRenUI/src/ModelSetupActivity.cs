/*
 * Runs a landscape, multi-page model setup wizard whose page index is held by the view model. The
 * activity shows the page that matches ModelSetupViewModel.CurrentPage and redraws whenever the
 * view model raises CurrentPageChanged. OnViewModelSet builds the screen once in a fixed order:
 * theme, default aux names, layout, old-receiver list, page list, then scroll views. It shows the
 * first page by calling the page-change handler directly. View model events and trimmer clicks are
 * subscribed in OnStart and removed in OnStop, so they are handled only while the activity is
 * started. Trimmer clicks scroll the current page, and exit, blank-text and completion failures
 * are shown through dialogs.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using PritaRen.Core;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Common;
using PritaRen.UI.Dialogs;
using PritaRen.UI.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace PritaRen.UI
{
    [Activity(ScreenOrientation = ScreenOrientation.Landscape)]
    public class ModelSetupActivity : PritaRenActivityBase<ModelSetupViewModel>
    {
        /// <summary>
        /// Indexed by CurrentPage: the view at list position i is the page shown when CurrentPage
        /// equals i, so the add order in SetupCurrentPage is the wizard order.
        /// </summary>
        private List<View> _pages = new List<View>();
        /// <summary>
        /// Kept outside _pages so it does not shift the page indices; it is shown for every page
        /// except index 0.
        /// </summary>
        private View _modelSetupWrapperPage;
        private View _footerBackBtn;
        private View _footerForwardBtn;
        private App _app;
        private MappingsView _mappingsView;

        private ScrollView _receiverTypeScrollView;
        private ScrollView _frontMotorServoScrollView;
        private ScrollView _elecSteeringServoScrollView;
        private ScrollView _rossServoScrollView;
        private ScrollView _brakeServoScrollView;
        private ScrollView _gasSteeringScrollView;
        private ScrollView _aux1ScrollView;
        private ScrollView _aux2ScrollView;
        private ScrollView _aux3ScrollView;
        private ScrollView _aux4ScrollView;


        /// <summary>
        /// Extra receiver choices that stay collapsed until the user expands them;
        /// _oldReciversVisible only ever changes from false to true, on a click of the layout.
        /// </summary>
        private RadioButton[] _oldReceiverRadioBtns;
        private LinearLayout _oldReceiversLayout;
        private ImageView _expandBtn;
        private bool _oldReciversVisible;

        /// <summary>
        /// SetTheme must run before SetContentView so the inflated views use the theme.
        /// SetupOldReceivers must run before SetupCurrentPage, because SetupCurrentPage calls
        /// HandleCurrentPageChanged, which reads _expandBtn and _oldReceiverRadioBtns.
        /// </summary>
        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            LoadAndSetTheme();
            SetDefaultAuxNames();
            SetContentView(Resource.Layout.model_setup_activity);
            SetupOldReceivers();
            SetupCurrentPage();
            SetupScrollViews();

            // Both done buttons share one handler, so finishing from the top or the bottom of the
            // page behaves the same.
            FindViewById<Button>(Resource.Id.model_setup_done_btn_top).Click += HandleModelDoneClicked;
            FindViewById<Button>(Resource.Id.model_setup_done_btn_bottom).Click += HandleModelDoneClicked;
        }


        /// <summary>
        /// CompleteSetup reports success as a bool. On false the activity hands off to
        /// CrashUtils.GracefulClose with the CP error text and an exception describing the failed
        /// step.
        /// </summary>
        private void HandleModelDoneClicked(object sender, System.EventArgs e)
        {
            if (!this.ViewModel.CompleteSetup())
            {
                CrashUtils.GracefulClose(this.FragmentManager, Resource.String.rectype_cp_error_body, new SettingsToCPObserverException("Model Done: Setup not completed OK."));
            }
        }

        /// <summary>
        /// Gives the view model localized fallback names for the four aux features, read from
        /// string resources before the layout is inflated.
        /// </summary>
        private void SetDefaultAuxNames()
        {          
            this.ViewModel.DefaultAuxFeature1Name = this.Resources.GetString(Resource.String.aux1);
            this.ViewModel.DefaultAuxFeature2Name = this.Resources.GetString(Resource.String.aux2);
            this.ViewModel.DefaultAuxFeature3Name = this.Resources.GetString(Resource.String.aux3);
            this.ViewModel.DefaultAuxFeature4Name = this.Resources.GetString(Resource.String.aux4);
        }

        /// <summary>
        /// Pairs with OnStart: once stopped, the activity no longer reacts to exit, blank-text,
        /// page-change or trimmer events.
        /// </summary>
        protected override void OnStop()
        {
            base.OnStop();
            ClearViewModelEvents();
            ViewModel.MonitorStatus.TrimmerClicked -= HandleTrimmerClicked;
        }

        protected override void OnStart()
        {
            base.OnStart();
            WireViewModelEvents();
            // Removing the handler before adding it leaves exactly one subscription even if
            // OnStart runs again without a matching OnStop; removing a handler that is not
            // attached does nothing.
            ViewModel.MonitorStatus.TrimmerClicked -= HandleTrimmerClicked;
            ViewModel.MonitorStatus.TrimmerClicked += HandleTrimmerClicked;
        }

        /// <summary>
        /// Picks the scroll view tied to the current page index. Any index without a case leaves
        /// scrollView null, so the null-conditional call does nothing; for example, CurrentPage 3
        /// scrolls nothing.
        /// </summary>
        private void Scroll(int dx, int dy)
        {
            ScrollView scrollView = null;

            switch (ViewModel.CurrentPage)
            {
                case 2:
                    scrollView = _receiverTypeScrollView;
                    break;
                case 8:
                    scrollView = _frontMotorServoScrollView;
                    break;
                case 10:
                    scrollView = _elecSteeringServoScrollView;
                    break;
                case 12:
                    scrollView = _rossServoScrollView;
                    break;
                case 14:
                    scrollView = _brakeServoScrollView;
                    break;
                case 16:
                    scrollView = _gasSteeringScrollView;
                    break;
                case 17:
                    scrollView = _aux1ScrollView;
                    break;
                case 19:
                    scrollView = _aux2ScrollView;
                    break;
                case 21:
                    scrollView = _aux3ScrollView;
                    break;
                case 23:
                    scrollView = _aux4ScrollView;
                    break;
            }

            scrollView?.SmoothScrollBy(dx, dy);
        }

        /// <summary>
        /// Only plain clicks count. Steering scrolls down by 50 px and throttle scrolls up by 50 px
        /// (negative dy). Each scroll is posted to Application.SynchronizationContext so it runs on
        /// the UI thread, whatever thread raised the event.
        /// </summary>
        private void HandleTrimmerClicked(object sender, ClickEventArgs e)
        {
            if (e.ClickType == ClickType.Click)
            {
                if (e.Trimmer == Trimmer.Steering)
                {
                    Application.SynchronizationContext.Post((_) =>
                    {
                        this.Scroll(0, 50);
                    }, null);
                }
                else if (e.Trimmer == Trimmer.Throttle)
                {   
                    Application.SynchronizationContext.Post((_) =>
                    {
                        this.Scroll(0, -50);
                    }, null);
                }
            }
        }

        /// <summary>
        /// Clearing first means repeated calls never attach a handler twice.
        /// </summary>
        private void WireViewModelEvents()
        {
            ClearViewModelEvents();
            this.ViewModel.ExitClicked += HandleExitClicked;
            this.ViewModel.ShowBlankTextError += ShowBlankTextError;
            this.ViewModel.CurrentPageChanged += HandleCurrentPageChanged;
        }

        private void ClearViewModelEvents()
        {
            this.ViewModel.ExitClicked -= HandleExitClicked;
            this.ViewModel.ShowBlankTextError -= ShowBlankTextError;
            this.ViewModel.CurrentPageChanged -= HandleCurrentPageChanged;
        }

        /// <summary>
        /// Chooses a style resource from the current model's colour hex, using ModelSetupTheme as
        /// the base style.
        /// </summary>
        private void LoadAndSetTheme()
        {
            string hex = this.ViewModel.Settings.CurrentModel.ModelColorHex;
            int resId = ThemeColorHelper.GetResourceId(Resource.Style.ModelSetupTheme, hex);

            this.SetTheme(resId);
        }

        /// <summary>
        /// The theme is applied here only if the view model already exists; OnViewModelSet applies
        /// it again before the layout is inflated.
        /// </summary>
        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);            

            System.Console.WriteLine("ModelSetupActivity(): OnCreate");
            UIVisibilityChangeHelper.SetDecorViewVisibility(this, true);
            if (this.ViewModel != null)
            {
                LoadAndSetTheme();
            }

            _app = Mvx.Resolve<App>();
        }

        private void SetupCurrentPage()
        {

            ////
            //      UPDATE UpdatePageVisibility() IF YOU NEED TO CHANGE THIS LIST!!!
            ////
            _pages.Add(FindViewById(Resource.Id.model_setup_page1));
            // Found by id, like the pages, but not added to _pages.
            _modelSetupWrapperPage = FindViewById(Resource.Id.model_setup_wrapper_page);
            _pages.Add(FindViewById(Resource.Id.model_setup_page13)); //Race WareStartup Logo
            _pages.Add(FindViewById(Resource.Id.model_setup_page2)); //Receiver Type
            _pages.Add(FindViewById(Resource.Id.model_setup_page3)); //Remote Feature
            _pages.Add(FindViewById(Resource.Id.model_setup_page4)); //Electronics Type
            _pages.Add(FindViewById(Resource.Id.model_setup_page5)); //Electronics Menu Location
            _pages.Add(FindViewById(Resource.Id.model_setup_page6)); //Front Motor Servo
            _pages.Add(FindViewById(Resource.Id.model_setup_page7)); //Oil Cooler Present
            _pages.Add(FindViewById(Resource.Id.model_setup_page8)); //Front Servo Response
            _pages.Add(FindViewById(Resource.Id.model_setup_page9)); //Electronics Steering Servo
            _pages.Add(FindViewById(Resource.Id.model_setup_page10)); //Electronics High Speed Steering
            _pages.Add(FindViewById(Resource.Id.model_setup_page11)); //Electronics Servo Response
            _pages.Add(FindViewById(Resource.Id.model_setup_page12)); //ROSS
            _pages.Add(FindViewById(Resource.Id.model_setup_page16)); //Brake Servo
            _pages.Add(FindViewById(Resource.Id.model_setup_page17)); //Gas Steering Servo
            _pages.Add(FindViewById(Resource.Id.model_setup_page14)); //Aux1 Protocol
            _pages.Add(FindViewById(Resource.Id.model_setup_page15)); //Hairpin Reverse
            _pages.Add(FindViewById(Resource.Id.model_setup_page18)); //Torque Shifting
            _pages.Add(FindViewById(Resource.Id.model_setup_page24)); //Aux1
            _pages.Add(FindViewById(Resource.Id.model_setup_page25)); //Aux2
            _pages.Add(FindViewById(Resource.Id.model_setup_page28)); //Aux3
            _pages.Add(FindViewById(Resource.Id.model_setup_page19)); //Aux1 scroll view
            _pages.Add(FindViewById(Resource.Id.model_setup_page20)); //Aux2 scroll view
            _pages.Add(FindViewById(Resource.Id.model_setup_page21)); //remote feature
            _pages.Add(FindViewById(Resource.Id.model_setup_page26)); //receiver type scroll view
            _pages.Add(FindViewById(Resource.Id.model_setup_page27)); //front motor servo scroll view
            _pages.Add(FindViewById(Resource.Id.model_setup_page22)); //Summary Page
            _pages.Add(FindViewById(Resource.Id.model_setup_page23)); //Drive Curve
            // Filled only when the summary index is reached (see HandleCurrentPageChanged).
            _mappingsView = FindViewById<MappingsView>(Resource.Id.mappings_view);

            _footerBackBtn = FindViewById(Resource.Id.pf_back_btn);
            _footerForwardBtn = FindViewById(Resource.Id.pf_forward_btn);

            // Calling the handler directly with MovingForward true shows the starting page without
            // waiting for a CurrentPageChanged event.
            HandleCurrentPageChanged(this, new SetupPageChangedEventArgs() { MovingForward = true });
        }

        private void SetupScrollViews()
        {
            _receiverTypeScrollView = FindViewById<ScrollView>(Resource.Id.receiver_type_content);
            _frontMotorServoScrollView = FindViewById<ScrollView>(Resource.Id.front_motor_servo_content);
            _elecSteeringServoScrollView = FindViewById<ScrollView>(Resource.Id.electronics_steering_servo_content);
            _rossServoScrollView = FindViewById<ScrollView>(Resource.Id.ross_servo_content);
            _brakeServoScrollView = FindViewById<ScrollView>(Resource.Id.brake_servo_content);
            _gasSteeringScrollView = FindViewById<ScrollView>(Resource.Id.gas_steering_servo_content);
            _aux1ScrollView = FindViewById<ScrollView>(Resource.Id.aux1_content);
            _aux2ScrollView = FindViewById<ScrollView>(Resource.Id.aux2_content);
            _aux3ScrollView = FindViewById<ScrollView>(Resource.Id.aux3_content);
            _aux4ScrollView = FindViewById<ScrollView>(Resource.Id.aux4_content);
        }

        private void HandleCurrentPageChanged(object sender, SetupPageChangedEventArgs args)
        {
            // Index 0 is shown without the wrapper. The back button is hidden on index 1 except
            // during OOBE, and the forward button is hidden from index 26 on, which are the last
            // two of the 28 pages.
            _modelSetupWrapperPage.Visibility = (this.ViewModel.CurrentPage == 0) ? ViewStates.Gone : ViewStates.Visible;
            _footerBackBtn.Visibility = (this.ViewModel.CurrentPage == 1 && !this.ViewModel.IsOobe) ? ViewStates.Gone : ViewStates.Visible;
            _footerForwardBtn.Visibility = (this.ViewModel.CurrentPage >= 26) ? ViewStates.Gone : ViewStates.Visible;

            // update mapping view if on summary page
            if (this.ViewModel.CurrentPage == 25)
            {
                // Channels of 0 or less count as unassigned and are skipped. The dictionary is
                // keyed by channel, so when two features share a channel the later one wins; for
                // example, Aux1 and Aux3 both on channel 5 leave channel 5 mapped to Aux3's name.
                Dictionary<int, string> auxMappings = new Dictionary<int, string>();

                if (this.ViewModel.AuxFeature1Channel > 0)
                    auxMappings[this.ViewModel.AuxFeature1Channel] = this.ViewModel.AuxFeature1Name;
                if (this.ViewModel.AuxFeature2Channel > 0)
                    auxMappings[this.ViewModel.AuxFeature2Channel] = this.ViewModel.AuxFeature2Name;
                if (this.ViewModel.AuxFeature3Channel > 0)
                    auxMappings[this.ViewModel.AuxFeature3Channel] = this.ViewModel.AuxFeature3Name;
                if (this.ViewModel.AuxFeature4Channel > 0)
                    auxMappings[this.ViewModel.AuxFeature4Channel] = this.ViewModel.AuxFeature4Name;

                _mappingsView.SetModel(this.ViewModel.Model, auxMappings);
            }

            // Pages are toggled after the mapping view is filled, then the old-receiver list is
            // refreshed.
            UpdatePageVisibility(args.MovingForward);
            UpdateOldReceiverVisibility();

        }


        /// <summary>
        /// Walks every page, hiding all but the current one and showing that one. movingForward
        /// only sets the walk order (from index 0 upward, or from the last index downward); the
        /// final visibility is the same either way.
        /// </summary>
        private void UpdatePageVisibility(bool movingForward)
        {

            Func<int, bool> pred;
            Func<int, int> incexpr;
            int i = 0;
            if (movingForward)
            {
                pred = (x) => x < _pages.Count;
                incexpr = (x) => x + 1;
            }
            else
            {
                pred = (x) => x >= 0;
                incexpr = (x) => x - 1;       //decreases
                i = _pages.Count - 1;
            }

            for (; pred(i); i = incexpr(i))
            {
                View page = _pages[i];
                // Pages that are already Gone are not set again; the current page is set Visible
                // on every pass.
                if (i != this.ViewModel.CurrentPage && page.Visibility != ViewStates.Gone)
                {
                    page.Visibility = ViewStates.Gone;
                }
                else if (i == this.ViewModel.CurrentPage)
                {
                    page.Visibility = ViewStates.Visible;
                }

                // Aux options are refreshed on every page, not only on the visible one, so hidden
                // pages are already correct when they are shown.
                SetAuxButtonVisibility(page);
            }
        }

        /// <summary>
        /// Changes only pages that contain an option_group RadioGroup. Children 1 to 4 follow
        /// ShowAux1 to ShowAux4, and child 0 is left as laid out, so the group needs at least five
        /// children.
        /// </summary>
        private void SetAuxButtonVisibility(View page)
        {
            var control = page.FindViewById<RadioGroup>(Resource.Id.option_group);
            if ( control != null )
            {
                control.GetChildAt(1).Visibility = this.ViewModel.ShowAux1 ? ViewStates.Visible : ViewStates.Gone;
                control.GetChildAt(2).Visibility = this.ViewModel.ShowAux2 ? ViewStates.Visible : ViewStates.Gone;
                control.GetChildAt(3).Visibility = this.ViewModel.ShowAux3 ? ViewStates.Visible : ViewStates.Gone;
                control.GetChildAt(4).Visibility = this.ViewModel.ShowAux4 ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        private void SetupOldReceivers()
        {
            _oldReceiverRadioBtns = this.FindOldReceiverRadioButtons();
            _oldReceiversLayout = FindViewById<LinearLayout>(Resource.Id.model_setup_old_receivers);
            _expandBtn = FindViewById<ImageView>(Resource.Id.imageview_expand);
            _oldReciversVisible = false;
            // The whole layout is the click target, not only the expand icon.
            _oldReceiversLayout.Click += HandleOldReceivesClicked;
        }

        /// <summary>
        /// Expands only: once the flag is true, later clicks do nothing, and no path collapses the
        /// list again.
        /// </summary>
        private void HandleOldReceivesClicked(object sender, System.EventArgs e)
        {
            if (!_oldReciversVisible)
            {
                _oldReciversVisible = true;
                UpdateOldReceiverVisibility();
            }
       }

        private void UpdateOldReceiverVisibility()
        {
            // This class makes the expand icon Invisible only when the list expands. After the
            // first expansion the guard therefore stops every update and leaves the radios shown;
            // before it, each page change keeps them Gone.
            if (_expandBtn.Visibility == ViewStates.Invisible)
            {
                return;
            }

            _expandBtn.Visibility = _oldReciversVisible ? ViewStates.Invisible : ViewStates.Visible;

            foreach (RadioButton radio in _oldReceiverRadioBtns)
            {
                radio.Visibility = _oldReciversVisible ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        /// <summary>
        /// Looks up the 20 old-receiver radio buttons in id order; FindViewById&lt;RadioButton&gt;
        /// is passed to Select as a method group.
        /// </summary>
        private RadioButton[] FindOldReceiverRadioButtons()
        {
            return new[] {
                Resource.Id.old_receiver_01, Resource.Id.old_receiver_02, Resource.Id.old_receiver_03,  Resource.Id.old_receiver_04, Resource.Id.old_receiver_05,
                Resource.Id.old_receiver_06, Resource.Id.old_receiver_07, Resource.Id.old_receiver_08,  Resource.Id.old_receiver_09, Resource.Id.old_receiver_10,
                Resource.Id.old_receiver_11, Resource.Id.old_receiver_12, Resource.Id.old_receiver_13, Resource.Id.old_receiver_14, Resource.Id.old_receiver_15,
                Resource.Id.old_receiver_16, Resource.Id.old_receiver_17, Resource.Id.old_receiver_18, Resource.Id.old_receiver_19, Resource.Id.old_receiver_20 }
            .Select(FindViewById<RadioButton>)
            .ToArray();
        }


        /// <summary>
        /// During OOBE the dialog has only a yes button and no Dismissed handler, so its answer is
        /// not acted on here. Otherwise ExitToDashboard runs only when the result is Ok.
        /// </summary>
        private void HandleExitClicked(object sender, System.EventArgs e)
        {
            var yesNoFragment = new DialogYesNoFragment()
            {
                YesButtonText = Resource.String.dialog_bt_yes,
            };

            if (this.ViewModel.IsOobe)
            {
                yesNoFragment.Message = Resource.String.oobe_exit_confirm;
            }
            else
            {
                yesNoFragment.Message = Resource.String.confirm_exit;
                yesNoFragment.NoButtonText = Resource.String.dialog_bt_no;
                yesNoFragment.Dismissed += new System.Action<DialogResultEventArgs>((dissmissedArgs) =>
                {
                    if (dissmissedArgs.Result == DialogResult.Ok)
                    {
                        this.ViewModel.ExitToDashboard();
                    }
                });
            }

            yesNoFragment.Show(this.FragmentManager, "ExitDialog");
        }

        /// <summary>
        /// Acknowledgement-only dialog; no Dismissed handler is attached.
        /// </summary>
        private void ShowBlankTextError(object sender, System.EventArgs e)
        {
            var yesNoFragment = new DialogYesNoFragment()
            {
                YesButtonText = Resource.String.dialog_error_ok,
                Message = Resource.String.error_blank_text,
            };

            yesNoFragment.Show(this.FragmentManager, "BlankTextErrorDialog");
        }
    }
}
