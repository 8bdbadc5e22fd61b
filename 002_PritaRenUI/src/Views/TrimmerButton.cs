/*
 * A button that opens a trimmer selection dialog on click and shows the chosen trimmer's name as
 * its text, raising SelectedTrimmerChanged whenever the selection is assigned.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using PritaRen.Core.Models;
using PritaRen.UI.Dialogs;

namespace PritaRen.UI.Views
{
    public class TrimmerButton : Button
    {
        private Trimmer _trimmer;
        /// <summary>
        /// Trimmer kinds offered by the dialog; All unless the trimmerTypes attribute is set.
        /// </summary>
        private TrimmerTypes _types = TrimmerTypes.All;

        #region Constructors
        public TrimmerButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            GetAttributeValues(context, attrs);
            Click += HandleClick;
        }

        private void GetAttributeValues(Context context, IAttributeSet attrs)
        {
            var attValues = context.Theme.ObtainStyledAttributes(attrs,
                Resource.Styleable.TrimmerButton, 0, 0);

            if (attValues.HasValue(Resource.Styleable.TrimmerButton_trimmerTypes))
                _types = (TrimmerTypes)Enum.Parse(typeof(TrimmerTypes), attValues.GetString(Resource.Styleable.TrimmerButton_trimmerTypes));

            attValues.Recycle();
        }
        #endregion

        #region Public properties

        public Trimmer SelectedTrimmer
        {
            get { return _trimmer; }
            set
            {
                // Text and event follow every assignment, including unchanged values set from
                // code.
                _trimmer = value;
                SetButtonText();
                SelectedTrimmerChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler SelectedTrimmerChanged;
        #endregion

        #region Events

        private void HandleClick(object sender, EventArgs e)
        {
            var dialog = new DialogTrimmerSelectFragment(_trimmer, _types);
            dialog.Dismissed += args =>
            {
                // Only an Ok result changes the selection.
                if (args.Result == DialogResult.Ok)
                    SelectedTrimmer = args.SelectedTrimmer;
            };

            dialog.Show(((Android.App.Activity)Context).FragmentManager, "TrimmerSelectDialog");
        }
        #endregion

        #region Private functions

        void SetButtonText()
        {
            var trimmerNames = Resources.GetStringArray(Resource.Array.MixTrimmers);
            // Indexed by the enum's integer value, so the array order has to follow Trimmer's
            // values.
            Text = trimmerNames[(int)_trimmer];
        }
        #endregion
    }
}
