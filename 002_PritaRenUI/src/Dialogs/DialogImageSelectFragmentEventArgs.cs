/*
 * Carries the URI of the image chosen in an image select dialog.
 */
using Android.Net;
using System;

namespace PritaRen.UI.Dialogs
{
    public class DialogImageSelectFragmentEventArgs : DialogResultEventArgs
    {
        public Android.Net.Uri SelectedImageUri { get; set; }
    }
}
