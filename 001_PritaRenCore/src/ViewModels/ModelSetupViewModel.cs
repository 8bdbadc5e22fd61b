using MvvmCross.Core.ViewModels;
using System;
using PritaRen.Core.Services;
using MvvmCross.Platform;
using PritaRen.Core.Models;

namespace PritaRen.Core.ViewModels
{
    /// <summary>
    /// Defaults to creating a new model when no mode is given.
    /// </summary>
    public class ModelSetupViewModelArgs
        : EventArgs
    {
        public SetupMode SetupMode { get; set; } = SetupMode.CreateNew;
    }

    public class SetupPageChangedEventArgs
        : EventArgs
    {
        /// <summary>
        /// Tells handlers whether the setup page change moves forward or back.
        /// </summary>
        public bool MovingForward { get; set; }
    }
}
