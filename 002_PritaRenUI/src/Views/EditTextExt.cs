/*
 * Extends the platform text field so that losing focus, pressing Back before the keyboard handles
 * it, or a Done or Next editor action each call UIVisibilityChangeHelper.SetDecorViewVisibility
 * with false for the hosting activity. The activity is found by unwrapping the view's context;
 * when no activity is found, nothing is hidden.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

namespace PritaRen.UI.Views
{
    /// <summary>
    /// Edit text that allows keybaord dismiss to trigger the hiding of the navigation bar
    /// </summary>
    public class EditTextExt : EditText
    {
        public EditTextExt(Context context) : base(context)
        {
        }

        public EditTextExt(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public EditTextExt(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public EditTextExt(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        protected override void OnFocusChanged(bool gainFocus, [GeneratedEnum] FocusSearchDirection direction, Rect previouslyFocusedRect)
        {
            base.OnFocusChanged(gainFocus, direction, previouslyFocusedRect);
            // Only losing focus hides the bar, after the base focus handling has run.
            if (gainFocus == false)
            {
                HideNavbar();
            }
        }

        /// <summary>
        /// Hides the navigation bar
        /// </summary>
        private void HideNavbar()
        {
            var activity = GetActivity();
            if (activity != null)
            {
                UIVisibilityChangeHelper.SetDecorViewVisibility(activity, false);
            }
        }

        /// <summary>
        /// Gets the current running activity
        /// </summary>
        /// <returns></returns>
        private Activity GetActivity()
        {
            // The view's context may be a wrapper around the activity, so BaseContext is followed
            // until an Activity appears or a non-wrapper context ends the chain.
            for (var context = Context; context is ContextWrapper; context = ((ContextWrapper)context).BaseContext)
            {
                if (context is Activity)
                {
                    return (Activity)context;
                }
            }
            return null;
        }

        public override bool OnKeyPreIme([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            // The key's action is not checked, so Back hides the bar on both press and release;
            // the event still goes on to the base unchanged.
            if (e.KeyCode == Keycode.Back)
            {
                HideNavbar();
            }
            return base.OnKeyPreIme(keyCode, e);
        }

        public override void OnEditorAction([GeneratedEnum] ImeAction actionCode)
        {
            // Other actions, such as Go or Search, leave the bar as it is.
            if (actionCode == ImeAction.Done || 
                actionCode == ImeAction.Next)
            {
                HideNavbar();
            }
            base.OnEditorAction(actionCode);
        }
    }
}
