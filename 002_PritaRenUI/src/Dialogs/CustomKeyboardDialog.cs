/*
 * Shows a grid of categories taken from the JSON data that MacroUtils returns. Tapping a category
 * opens a second dialog listing that category's options. Tapping an option sends the option's
 * value to the host activity through ICustomKeyboardDataPass, and closing the dialog sends an
 * empty string instead. The host activity must implement that interface, because OnAttach casts to
 * it before any click can reach dataPasser.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using PritaRen.UI.Activities;
using PritaRen.UI.Adapters;
using PritaRen.UI.Common;
using Android.Util;

namespace PritaRen.UI.Dialogs
{
    public class CustomKeyboardDialog : DialogFragment
    {
        ICustomKeyboardDataPass dataPasser;
        List<string> categories;
        private static Dictionary<string, Dictionary<string, string>> dictionary = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>
        /// Maps each category name to that category's own map from option name to value. It is
        /// refilled each time OnCreateView runs.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> _dictionaryData;

        /// <summary>
        /// Holds the instance whose view was created last, set in OnCreateView.
        /// </summary>
        public static CustomKeyboardDialog _CustomKeyboardDialog;
        private Dialog _dialog;
        private GridView _gridview;
        public static CustomKeyboardDialog NewInstance(Bundle bundle)
        {
            CustomKeyboardDialog fragment = new CustomKeyboardDialog();
            fragment.Arguments = bundle;
            return fragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.CustomKeyBoardLayout, container, false);
            // Every later view creation replaces the static reference, so it always points at the
            // latest instance.
            _CustomKeyboardDialog = this;
            _dictionaryData = MacroUtils.GetJsonData();

            ImageView dialogClose = (ImageView)view.FindViewById(Resource.Id.dialogClose);
            LinearLayout scrollView = (LinearLayout)view.FindViewById(Resource.Id.scrollView);
            dialogClose.Click += _dialogClose_Click;

            categories = new List<string>();

            // Categories keep the dictionary's enumeration order and fill the grid three to a row.
            foreach (KeyValuePair<string, Dictionary<string, string>> entry in this._dictionaryData)
            {
                categories.Add(entry.Key);
            }

            _gridview = view.FindViewById<GridView>(Resource.Id.gridview);
            _gridview.NumColumns = 3;

            _gridview.Adapter = new GridViewAdapter(Activity, categories, dictionary);
            _gridview.ItemClick += _gridview_ItemClick;
            return view;
        }

        void _dialogClose_Click(object sender, EventArgs e)
        {
            // Closing goes through the activity's static dialog reference, not through this
            // fragment. The empty string tells the host that nothing was picked.
            CustomKeyboardActivity._customKeyboardDialog.Dismiss();
            dataPasser.OnDataPass("");
        }

        /// <summary>
        /// The frame has no title and a black background at alpha 130 out of 255, which is a little
        /// over half opaque.
        /// </summary>
        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            Dialog dialog = base.OnCreateDialog(savedInstanceState);
            dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            Drawable drawable = new ColorDrawable(Color.Black);
            drawable.SetAlpha(130);
            dialog.Window.SetBackgroundDrawable(drawable);
            return dialog;
        }

        public override void OnAttach(Activity activity)
        {
            base.OnAttach(activity);
            // A host that doesn't implement ICustomKeyboardDataPass fails here with an
            // InvalidCastException.
            dataPasser = (ICustomKeyboardDataPass)activity;
        }

        // on grid item click
        void _gridview_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {

            // Each category tap builds a new sub-dialog, and _dialog keeps only the newest one.
            // The sub-option handler dismisses that one.
            _dialog = new Dialog(this.Activity);
            _dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            _dialog.SetContentView(Resource.Layout.DialogSubOptions);
            List<string> _subOptionsItems = new List<string>();
            string parentItem = "";
            // Only the category whose key equals the tapped cell's Tag adds items, each written as
            // "option:category". For example, category "Text" with keys "a" and "b" gives "a:Text"
            // and "b:Text".
            foreach (KeyValuePair<string, Dictionary<string, string>> entry in this._dictionaryData)
            {
                parentItem = entry.Key;
                if ((string)e.View.Tag == parentItem)
                {
                    foreach (var item in entry.Value.Keys)
                    {
                        _subOptionsItems.Add(item + ":" + parentItem);
                    }
                }
            }
            GridView subOptionsGridview = _dialog.FindViewById<GridView>(Resource.Id.gridview);

            // With exactly one option, the window shrinks to 300 by 200 centred, and the single
            // column is fixed at 250 without stretching. With more options, the layout's own sizes
            // apply.
            if (_subOptionsItems.Count == 1)
            {
                WindowManagerLayoutParams wmlp = new WindowManagerLayoutParams();
                wmlp.CopyFrom(_dialog.Window.Attributes);
                wmlp.Width = 300;
                wmlp.Height = 200;
                wmlp.Gravity = GravityFlags.Center;
                _dialog.Window.Attributes = wmlp;
                subOptionsGridview.SetColumnWidth(250);
                subOptionsGridview.StretchMode = StretchMode.NoStretch;
            }

            try
            {
                subOptionsGridview.Adapter = new GridViewSubOptionAdapter(Activity, _subOptionsItems);
            }
            catch (Exception)
            {
                throw;
            }

            subOptionsGridview.ItemClick += _subOptionsGridview_ItemClick;
            _dialog.Show();
        }

        // sub option item click
        void _subOptionsGridview_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            foreach (KeyValuePair<string, Dictionary<string, string>> entry in this._dictionaryData)
            {
                string category = entry.Key;
                Dictionary<string, string> items = entry.Value;
                foreach (string _subOptions in items.Keys)
                {
                    // The tag is rebuilt in the same "option:category" form as in the grid. Every
                    // match is passed on, then the sub-dialog is dismissed.
                    if ((string)e.View.Tag == _subOptions + ":" + category)
                    {
                        // Reads the value stored under the matched option key in the current
                        // category.
                        string selectedItemString = items.FirstOrDefault(x => x.Key == _subOptions).Value; // get selectedItemString
                        dataPasser.OnDataPass(selectedItemString);
                    }
                }
            }

            // The sub-dialog closes even when no tag matched. The category grid stays open.
            _dialog.Dismiss();
        }
    }
}
