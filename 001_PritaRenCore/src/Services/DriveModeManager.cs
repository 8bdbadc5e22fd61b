using System;
using System.Linq;
using MvvmCross.Platform;
using PritaRen.Core.Models;

namespace PritaRen.Core.Services
{
    /// <summary>
    /// Follows the transmitter's drive-mode switch. A drive mode's id is its EDriveMode in the CP,
    /// and the drive-mode table gives the CP the mode of each switch position, in SortOrder.
    /// Both events may come on the CP's event thread.
    /// </summary>
    public class DriveModeManager
    {
        /// <summary>
        /// The CP reads a table of five positions.
        /// </summary>
        private const int _SWITCH_POSITIONS = 5;

        public event EventHandler DriveModeActivated;
        public event EventHandler DriveModeUiUpdate;

        /// <summary>
        /// Makes the model's drive mode that the CP now uses current. The settings have no current
        /// model while a backup is restored; the event is then left alone.
        /// </summary>
        public void HandleDriveModeEvent()
        {
            var cp = Mvx.Resolve<ICPService>();
            var model = Mvx.Resolve<SystemSettings>().CurrentModel;
            EDriveMode active;
            lock (cp)
            {
                active = cp.GetAndUpdateDriveMode();
            }
            var mode = model?.DriveModes.FirstOrDefault(m => m.Id == (byte)active);
            if (mode == null) return;

            model.CurrentDriveMode = mode;
            DriveModeActivated?.Invoke(this, EventArgs.Empty);
            DriveModeUiUpdate?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Mixes stop naming the removed mode. A removed current mode gives way to the first one
        /// until the table is pushed again.
        /// </summary>
        public void Remove(DriveMode mode)
        {
            var model = Mvx.Resolve<SystemSettings>().CurrentModel;
            model.DriveModes.Remove(mode);
            foreach (var mix in model.Mixes)
            {
                mix.ActivationDriveModes.Remove(mode.Id);
            }
            if (model.CurrentDriveMode == mode)
            {
                model.CurrentDriveMode = model.DriveModes.First();
                DriveModeActivated?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Full: the switch and the table go to the CP and the current mode is read back.
        /// Otherwise only names or colours changed, which the screens show again.
        /// </summary>
        public void RefreshDriveModeTable(bool full)
        {
            if (!full)
            {
                DriveModeUiUpdate?.Invoke(this, EventArgs.Empty);
                return;
            }

            var cp = Mvx.Resolve<ICPService>();
            var model = Mvx.Resolve<SystemSettings>().CurrentModel;
            lock (cp)
            {
                cp.SetDriveModeSwitch(model.DriveModeOtfButton, model.DriveModes.Count);
                cp.SetDriveModeTable(GetDriveModeTable(model));
            }
            HandleDriveModeEvent();
        }

        /// <summary>
        /// Positions past the last drive mode keep the last one.
        /// </summary>
        internal static EDriveMode[] GetDriveModeTable(Model model)
        {
            var ids = model.DriveModes.OrderBy(m => m.SortOrder).Select(m => (EDriveMode)m.Id).ToList();
            return Enumerable.Range(0, _SWITCH_POSITIONS).Select(i => ids[Math.Min(i, ids.Count - 1)]).ToArray();
        }
    }
}
