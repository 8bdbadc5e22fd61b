/*
 * Shows a one-button dialog with the given error text. When the user dismisses it, the handler
 * rethrows the exception, so the failure only surfaces after the message has been acknowledged.
 */
using Android.App;
using PritaRen.UI.Dialogs;
using System;

namespace PritaRen.UI.Common
{
     public class CrashUtils
     {
        public CrashUtils() { }
     
        public static void GracefulClose(FragmentManager fragmentManager, int errDescId, Exception e)
        {
            var dlg = new DialogYesNoFragment
            {
                Message = errDescId,
                YesButtonText = Resource.String.ok,
                DialogButtonStyle = DialogYesNoButtonStyle.SingleLarge,
            };

            dlg.Dismissed += (DialogResultEventArgs args) =>
            {
                throw e;
            };

            dlg.Show(fragmentManager, "GracefulCloseDlg");
        }
    }
}
