using PritaRen.Core.ViewModels;
using System;

namespace PritaRen.Core
{
    /// <summary>
    /// Carries which app state event occurred together with the view model of the view that raised
    /// it, if it is a PritaRenViewModel.
    /// </summary>
    public class AppStateChangedEventArgs : EventArgs
    {
        public AppStateChangedEventArgs(AppStateEventType eventType, PritaRenViewModel viewModel)
        {
            EventType = eventType;
            ActivityViewModel = viewModel;
        }

        public AppStateEventType EventType { get; }

        public PritaRenViewModel ActivityViewModel { get; }
    }
}
