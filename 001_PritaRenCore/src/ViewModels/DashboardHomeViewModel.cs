/*
 * Exposes the current model, the shared system settings and the TimerManager singleton for the
 * dashboard home view to bind to.
 */
using MvvmCross.Platform;
using MvvmCross.Core.ViewModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using PritaRen.Core;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using System.Collections.Concurrent;


namespace PritaRen.Core.ViewModels
{
    public class DashboardHomeViewModel : PritaRenViewModel
    {
        /// <summary>
        /// Read through the static settings on each access, so it follows a model switch but raises
        /// no change notification itself.
        /// </summary>
        public Model CurrentModel => Settings.CurrentModel;
        public SystemSettings SystemSettings => Settings;
        public TimerManager TimerManager { get; } = Mvx.Resolve<TimerManager>();
    }
}
