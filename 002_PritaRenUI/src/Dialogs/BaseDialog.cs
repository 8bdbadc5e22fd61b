/*
 * Shows a dialog window without letting it take focus at first. The window first gets the owning
 * activity's system UI visibility, and only then becomes focusable, so it matches the activity
 * underneath it.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Android.Views.InputMethods;
using Android.OS;
using Java.Lang;
using Android.Runtime;

namespace PritaRen.UI.Dialogs
{
    public class BaseDialog : Dialog
    {
        Activity _activity;

        public BaseDialog(Activity activity, InputMethodManager imm)
            : base(activity)
        {
            _activity = activity;
        }        

        public override void Show()
        {
            // Until ClearFlags runs below, the window can't take focus. The visibility steps in
            // between act on a window that is on screen but not focused.
            Window.SetFlags(WindowManagerFlags.NotFocusable, WindowManagerFlags.NotFocusable);
            base.Show();
            UIVisibilityChangeHelper.SetVisbility(Window.DecorView,UIVisibilityChangeHelper._AW_VIS_NO_STICKY);            
            Window.DecorView.SystemUiVisibility = _activity.Window.DecorView.SystemUiVisibility;
            Window.ClearFlags(WindowManagerFlags.NotFocusable);
        }
    }
}
