/*
 * Shows a list of files as checkable rows, each tied to a URI. OK returns the URIs of the checked
 * rows, and Cancel returns an empty list. When multi-select is off, checking a row unchecks the
 * others. The button label, row select-button label and title come from string resource ids given
 * to the constructor.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using PritaRen.UI.Views;
using Android.App;
using Android.Graphics.Drawables;
using PritaRen.UI.Common;

namespace PritaRen.UI.Dialogs
{
    public class DialogFileImportFragment : BaseDialogFragment<DialogFileImportFragmentEventArgs>
    {
        private View _view;
        private IEnumerable<Tuple<string, Android.Net.Uri>> _files;
        private int _buttonStringId;
        private int _selectButtonStringId;
        private int _dialogTitleStringId;
        private bool _multiSelect;
        /// <summary>
        /// This maps each row view to the URI of its file. GetModelsToImport reads the check states
        /// from it, and UpdateButtonCheckState loops over its keys.
        /// </summary>
        private Dictionary<FileImportView, Android.Net.Uri> _importViews = new Dictionary<FileImportView, Android.Net.Uri>();

        /// <summary>
        /// Each file is a pair of a display name and its URI; saveButtonStringId becomes the OK
        /// button's text.
        /// </summary>
        public DialogFileImportFragment(int saveButtonStringId, int selectButtonStringId, int dialogTitleStringId, bool multiSelect, IEnumerable<Tuple<string, Android.Net.Uri>> files) : base()
        {
            _files = files;
            _buttonStringId = saveButtonStringId;
            _selectButtonStringId = selectButtonStringId;
            _multiSelect = multiSelect;
            _dialogTitleStringId = dialogTitleStringId;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _view = inflater.Inflate(Resource.Layout.DialogFilePicker, container, false);
            _view.FindViewById<Button>(Resource.Id.DialogOkCancelButtonOk).SetText(_buttonStringId);
            _view.FindViewById<TextView>(Resource.Id.dialogFilePickerTitleTextView).SetText(_dialogTitleStringId);
            WireOkCancelEvents();

            AddImportViews();
            return _view;
        }

        private void WireOkCancelEvents()
        {
            _view.FindViewById<Button>(Resource.Id.DialogOkCancelButtonOk).Click +=
                (sender, e) =>
                {
                    DismissAndRaiseEvent(DialogResult.Ok, new DialogFileImportFragmentEventArgs() { SelectedModelUris = GetModelsToImport(DialogResult.Ok) });
                };

            _view.FindViewById<Button>(Resource.Id.DialogOkCancelButtonCancel).Click +=
                (sender, e) =>
                {
                    // Cancel still sends event args, with an empty list rather than null, because
                    // GetModelsToImport only collects URIs for Ok.
                    DismissAndRaiseEvent(DialogResult.Cancel, new DialogFileImportFragmentEventArgs() { SelectedModelUris = GetModelsToImport(DialogResult.Cancel) });
                };
        }

        private List<Android.Net.Uri> GetModelsToImport(DialogResult result)
        {
            var modelsToImport = new List<Android.Net.Uri>();

            if (result == DialogResult.Ok)
            {
                foreach (var v in _importViews)
                {
                    if (v.Key.IsChecked)
                    {
                        modelsToImport.Add(v.Value);
                    }
                }
            }
            
            return modelsToImport;
        }

        private void AddImportViews()
        {
            // Both the map and the layout are cleared first, so calling this again rebuilds the
            // rows without duplicates.
            _importViews.Clear();
            var group = _view.FindViewById<LinearLayout>(Resource.Id.DialogFilePickerButtonArea);
            group.RemoveAllViews();

            foreach (var f in _files)
            {
                // The row shows the file name without its suffix, and the URI is kept in the map
                // under the row.
                var view = new FileImportView(Activity, _selectButtonStringId, Common.Storage.RemoveSuffix(f.Item1));

                view.ButtonChecked += UpdateButtonCheckState;
                _importViews[view] = f.Item2;
                group.AddView(view);
                AddGradientBar(group);
            }
        }

        /// <summary>
        /// With multi-select off, every row except the sender is unchecked; the sender's own state
        /// is left as it is. With multi-select on, nothing is changed.
        /// </summary>
        private void UpdateButtonCheckState(object sender,EventArgs e)
        {
            var selectedView = sender as FileImportView;
            if (_multiSelect == false)
            {
                foreach(var views in _importViews)
                {
                    if(views.Key != selectedView)
                    {
                        views.Key.IsChecked = false;
                    }
                }
            }
        }
        /// <summary>
        /// Each row is followed by a 10-pixel spacer and a bar rotated 180 degrees. The bar's -8
        /// top margin and 8 top padding move the bar up while keeping the image in the same place.
        /// </summary>
        private void AddGradientBar(LinearLayout group)
        {
            var gap = new Space(Activity);
            gap.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, 10);
            group.AddView(gap);

            var gradientBar = new ImageView(Activity);
            var tlp = new ViewGroup.MarginLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            tlp.TopMargin = -8;
            gradientBar.LayoutParameters = tlp;
            gradientBar.SetPadding(0, 8, 0, 0);
            gradientBar.SetImageDrawable(Resources.GetDrawable(Resource.Drawable.nav_checkered, null));
            gradientBar.Rotation = 180;
            group.AddView(gradientBar);
        }
    }
}
