/*
 * Base for dialog fragments that all use BaseDialog as their window. When closed, each one raises
 * Dismissed with a result of type T that carries the DialogResult.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Webkit;
using Android.Widget;

namespace PritaRen.UI.Dialogs
{
    public class BaseDialogFragment<T> : DialogFragment where T : DialogResultEventArgs, new()
    {
        public event Action<T> Dismissed;
        
        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            return new BaseDialog(Activity, (InputMethodManager)Activity.GetSystemService(Context.InputMethodService));
        }

        /// <summary>
        /// The args default to a new T, and Result is always overwritten with the given result. The
        /// fragment is dismissed before Dismissed is raised, so handlers run after the dialog has
        /// closed.
        /// </summary>
        protected void DismissAndRaiseEvent(DialogResult result, T args = null)
        {
            if (args == null)
                args = new T();

            args.Result = result;
            Dismiss();
            if (Dismissed != null)
                Dismissed.Invoke(args);
        }       
    }
}
