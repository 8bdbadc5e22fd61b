/*
 * Carries the URIs of the files checked when the import dialog closes.
 */
using System.Collections.Generic;

namespace PritaRen.UI.Dialogs
{
    public class DialogFileImportFragmentEventArgs : DialogResultEventArgs
    {
        public List<Android.Net.Uri> SelectedModelUris { get; set; }
    }
}
