/*
 * Lets the user edit the current model's drive modes as a vertical list of DriveModeView rows, and
 * pick the on-the-fly (OTF) trimmer button. Rows can be added, reordered, deleted, recoloured and
 * renamed. Each change to the list updates the LinearLayout first. ToggleAllSortArrows then
 * renumbers every row's SortOrder to its 1-based position, and last the view model is asked to
 * refresh. The children's order is therefore what decides sort order, and rows are matched back to
 * view model modes by that number.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;
using MvvmCross.Droid.FullFragging.Fragments;
using PritaRen.Core.Models;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Dialogs;
using PritaRen.UI.Views;
using MvvmCross.Droid.Shared.Attributes;
using MvvmCross.Binding.Droid.BindingContext;
using PritaRen.UI.Common;

namespace PritaRen.UI.Fragments
{
    [MvxFragment(typeof(MainViewModel), Resource.Id.content_frame)]
    [Android.Runtime.Register("pritaren.ui.fragments.SetupDriveModesFragment")]
    public class SetupDriveModesFragment : PritaRenFragmentBase<SetupDriveModesViewModel>
    {
        // VIEWS

        private LinearLayout _driveModesList;
        private TrimmerButton _otfButton;

        // VIEW STATE

        private Trimmer _initialOtfButton;
        

        #region View Lifecycle

        /// <summary>
        /// Gets called when the Fragment is displayed and attached. This is the main entry point for the Fragment
        /// </summary>
        /// <param name="inflater">Inflater.</param>
        /// <param name="container">Container.</param>
        /// <param name="savedInstanceState">Saved instance state.</param>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            WireViewModelEvents();
            MainView = this.BindingInflate(Resource.Layout.fragment_setup_drivemode, null);
            ShowDriveModes(MainView);
            SetupOtf(MainView);
            return MainView;
        }

        void WireViewModelEvents()
        {
            // Removing the handler first stops a second OnCreateView on the same instance from
            // subscribing twice, which would add two modes per click.
            ClearViewModelEvents();
            this.ViewModel.AddNewModeClicked += HandleAddNewClicked;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            ClearViewModelEvents();
        }

        void ClearViewModelEvents()
        {
            this.ViewModel.AddNewModeClicked -= HandleAddNewClicked;
        }


        private void ShowDriveModes(View view)
        {
            _otfButton = view.FindViewById<TrimmerButton>(Resource.Id.drive_modes_button_otf);
            _driveModesList = view.FindViewById<LinearLayout>(Resource.Id.drive_modes_list_view);

            // Add mode views to list
            foreach (var mode in ViewModel.DriveModes.OrderBy(x => x.SortOrder))
            {
                var driveModeView = new DriveModeView(view.Context, mode);
                AddDriveModeView(driveModeView);
            }

            // Normalizes the stored orders to the list positions 1..n, so orders such as 1, 3, 3
            // become 1, 2, 3.
            ToggleAllSortArrows();
        }

        private void SetupOtf(View view)
        {
            // Remembers the button assigned when the screen opens, so the change handler knows
            // which old button to clear.
            _initialOtfButton = ViewModel.Settings.CurrentModel.DriveModeOtfButton;
            _otfButton = view.FindViewById<TrimmerButton>(Resource.Id.drive_modes_button_otf);
            _otfButton.SelectedTrimmerChanged += _otfButton_SelectedTrimmerChanged;
        }
        #endregion


        #region Event Handlers
        private void _otfButton_SelectedTrimmerChanged(object sender, EventArgs e)
        {
            if (_initialOtfButton != ViewModel.Settings.CurrentModel.DriveModeOtfButton)
            {
                if (TrimmerHelper.IsButton(_initialOtfButton))
                {
                    // The previous trimmer is cleared as a drive-mode button only when
                    // TrimmerHelper.IsButton accepts it.
                    ViewModel.ClearDriveModeButton(_initialOtfButton);
                }
                _initialOtfButton = ViewModel.Settings.CurrentModel.DriveModeOtfButton;
                
                // The explanation dialog appears only for a button assignment with more than two
                // drive modes: three modes show it, two do not.
                if (TrimmerHelper.IsButton(_initialOtfButton) && ViewModel.DriveModes.Count > 2)
                {
                    // Trigger explanation dialog
                    var dialog = new DialogYesNoFragment()
                    {
                        Message = Resource.String.message_drive_mode_button_explanation,
                        YesButtonText = Resource.String.common_msg_yes
                    };
                    dialog.Show(FragmentManager, "SettingsDialog");
                }
            }
        }


        private void HandleAddNewClicked(object sender, EventArgs e)
        {
            if (ViewModel.CanAddDriveMode())
            {
                // Ok to add
                var newMode = ViewModel.AddDriveMode();
                // The row is appended at the end, and ToggleAllSortArrows then sets its order to
                // the new child count, e.g. 4 for a fourth mode.
                var driveModeView = new DriveModeView(this.Activity, newMode);
                AddDriveModeView(driveModeView);
                ToggleAllSortArrows();
                ViewModel.ForceDriveModeRefresh();
            }
            else
            {
                var dialog = new DialogYesNoFragment()
                {
                    Message = Resource.String.message_cant_add_drive_mode,
                    YesButtonText = Resource.String.common_msg_yes
                };
                dialog.Show(FragmentManager, "SettingsDialog");
            }
        }

        /// <summary>
        /// Every row, existing or new, goes through here, so its five events reach this fragment's
        /// handlers before it joins the list.
        /// </summary>
        private void AddDriveModeView(DriveModeView mode)
        {
            // Wire events
            mode.SortUpClicked += HandleSortUpClick;
            mode.SortDownClicked += HandleSortDownClick;
            mode.DeleteClicked += HandleDeleteClick;
            mode.ColorChanged += HandleColorOrTextChanged;
            mode.TextChanged += HandleColorOrTextChanged;

            _driveModesList.AddView(mode);

        }

        private void ToggleAllSortArrows()
        {
            // Assumes each child is a DriveModeView. SetSortOrder is called only where the stored
            // order differs from the 1-based position. Each row's arrows are set from whether it
            // is first and whether it is last.
            for (var i = 0; i < _driveModesList.ChildCount; i++)
            {
                var mode = _driveModesList.GetChildAt(i) as DriveModeView;
                if (mode.DriveMode.SortOrder != i + 1)
                {
                    mode.SetSortOrder( i + 1 );
                }
                mode.ToggleSortArrows(i == 0, i == _driveModesList.ChildCount - 1);
            }
        }

        #endregion

        #region Event Handlers


        /// <summary>
        /// Swaps with the row below by moving the neighbour up. With rows A(1), B(2), C(3) and Down
        /// on A, A is set to 2 and index becomes 1. B is then taken from index 1 and put back at 0,
        /// giving B, A, C, and renumbering sets B to 1.
        /// </summary>
        private void HandleSortDownClick(object sender, EventArgs e)
        {
            // Add 1 (comp for 1 based numbers)
            (sender as DriveModeView).SetSortOrder((sender as DriveModeView).DriveMode.SortOrder + 1);

            var index = (sender as DriveModeView).DriveMode.SortOrder - 1;
            var movedView = _driveModesList.GetChildAt(index);
            _driveModesList.RemoveViewAt(index);
            _driveModesList.AddView(movedView, index - 1);
            ToggleAllSortArrows();
            ViewModel.ForceDriveModeRefresh();
        }

        /// <summary>
        /// This mirrors the down case. With A, B, C and Up on C, C is set to 2, and B is moved from
        /// index 1 to 2, giving A, C, B, with B renumbered to 3.
        /// </summary>
        private void HandleSortUpClick(object sender, EventArgs e)
        {
            (sender as DriveModeView).SetSortOrder((sender as DriveModeView).DriveMode.SortOrder - 1);

            var index = (sender as DriveModeView).DriveMode.SortOrder - 1;
            var movedView = _driveModesList.GetChildAt(index);
            _driveModesList.RemoveViewAt(index);
            _driveModesList.AddView(movedView, index + 1);
            ToggleAllSortArrows();
            ViewModel.ForceDriveModeRefresh();
        }

        private void HandleDeleteClick(object sender, EventArgs e)
        {
            // The last remaining mode cannot be deleted; the user only gets a message and nothing
            // changes.
            if (ViewModel.DriveModes.Count == 1)
            {
                var dialog = new DialogYesNoFragment()
                {
                    Message = Resource.String.message_cant_delete_drive_mode,
                    YesButtonText = Resource.String.common_msg_yes
                };
                dialog.Show(FragmentManager, "SettingsDialog");
                return;
            }

            var confirmDialog = new DialogYesNoFragment()
            {
                Message = Resource.String.message_confirm_delete_tuning_page,
                YesButtonText = Resource.String.common_msg_delete,
                NoButtonText = Resource.String.common_msg_cancel
            };
            // Deletion happens only when the confirmation is dismissed with Ok; cancel leaves the
            // row and the model untouched.
            confirmDialog.Dismissed += (DialogResultEventArgs x) =>
            {
                if (x.Result == DialogResult.Ok)
                {
                    // Ok to delete

                    var mode = sender as DriveModeView;
                    _driveModesList.RemoveView(mode);
                    // The model is found by the row's sort order before renumbering, which relies
                    // on orders being unique; Single throws if no mode or several modes match.
                    var modelToRemove = ViewModel.DriveModes.Single(m => m.SortOrder == mode.DriveMode.SortOrder);
                    ViewModel.RemoveDriveMode(modelToRemove);
                    ToggleAllSortArrows();
                    ViewModel.ForceDriveModeRefresh();
                }
            };
            confirmDialog.Show(FragmentManager, "SettingsDialog");
        }

        private void HandleColorOrTextChanged(object sender, EventArgs e)
        {
            // Colour and text edits change no ordering, so only a refresh is requested, here
            // passing true.
            ViewModel.ForceDriveModeRefresh(true);
        }

        #endregion
    }
}
