using Android.Content;
using Android.Widget;
using Android.Views;
using System;

namespace PritaRen.UI.Views
{
    /// <summary>
    /// Custom view cell (with embedded button and image) used in dynos file import as an option for a created dyno log file
    /// </summary>
    class FileImportView : FrameLayout
    {
        private bool _isChecked;

        private View _view;

        private Button _checkedBtn;
        private Button _uncheckedBtn;

        public event EventHandler ButtonChecked;

        /// <summary>
        /// Sets up the custom file import view
        /// </summary>
        /// <param name="context">Application context</param>
        /// <param name="selectButtonStringId">String id to serialize</param>
        /// <param name="fileName">File name of existing file</param>
        public FileImportView(Context context, int selectButtonStringId, string fileName) : base(context)
        {
            _view = LayoutInflater.FromContext(context).Inflate(Resource.Layout.fileimport_select_switch_item, this, true);
            _view.SetBackgroundColor(context.GetColorExt(Resource.Color.gray_04));

            // Two buttons with the same text stand in for the checked and unchecked states, and
            // only one of them is shown at a time.
            _checkedBtn = _view.FindViewById<Button>(Resource.Id.selected_file_base_bg);
            _uncheckedBtn = _view.FindViewById<Button>(Resource.Id.unselected_file_base_bg);

            _checkedBtn.SetText(selectButtonStringId);
            _uncheckedBtn.SetText(selectButtonStringId);

            SetLayoutParameters();
            WireEvents(fileName);
        }

        /// <summary>
        /// Sets the layout parameters (spacing on bottom)
        /// </summary>
        private void SetLayoutParameters()
        {
            var layoutParams = new ViewGroup.MarginLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            layoutParams.BottomMargin = 20;
            LayoutParameters = layoutParams;
        }

        /// <summary>
        /// Wires up the events on the custom file import button
        /// </summary>
        /// <param name="fileName">Name of existing file</param>
        private void WireEvents(string fileName)
        {
            // Pressing the visible checked button unchecks the cell, and pressing the unchecked
            // one checks it.
            _checkedBtn.Click += (s, e) => HandleButtonClick(false);
            _uncheckedBtn.Click += (s, e) => HandleButtonClick(true);
            _view.FindViewById<TextView>(Resource.Id.selected_file_label).Text = fileName;
        }

        /// <summary>
        /// Toggles the visibility setting of the custom button
        /// </summary>
        /// <param name="isChecked">State to toggle button to</param>
        private void HandleButtonClick(bool isChecked)
        {
            _isChecked = isChecked;
            UpdateVisibility();
            // The event is raised after the state and visibility change, so handlers read the new
            // IsChecked.
            ButtonChecked?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Toggles the visibility for both the checked and unchecked versions of the button
        /// </summary>
        private void UpdateVisibility()
        {
            if (_isChecked)
            {
                _checkedBtn.Visibility = ViewStates.Visible;
                _uncheckedBtn.Visibility = ViewStates.Gone;
            }
            else
            {
                _checkedBtn.Visibility = ViewStates.Gone;
                _uncheckedBtn.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the button is currently checked or not
        /// </summary>
        public bool IsChecked
        {
            get { return _isChecked; }
            // Setting this from code updates the buttons but does not raise ButtonChecked.
            set
            {
                _isChecked = value;
                UpdateVisibility();
            }
        }
    }
}
