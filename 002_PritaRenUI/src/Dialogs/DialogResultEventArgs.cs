using System;

namespace PritaRen.UI.Dialogs
{
    /// <summary>
    /// Base args carrying only the dialog result; dialog-specific args derive from this.
    /// </summary>
    public class DialogResultEventArgs : EventArgs
    {
        public DialogResult Result { get; set; }
    }
}
