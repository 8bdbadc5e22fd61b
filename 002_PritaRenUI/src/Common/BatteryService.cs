/*
 * Turns Android battery-changed broadcasts into a charge percentage clamped to 0–100 and a voltage
 * in volts. It stores both values, copies the voltage into the shared MonitorStatus as TxVoltage,
 * and raises BatteryLevelChanged with the new values.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Android.Content;
using Android.OS;
using PritaRen.Core.Models;

namespace PritaRen.UI.Common
{
	internal class BatteryService : BroadcastReceiver
	{
		MonitorStatus _monitor;
		public BatteryService()
		{
			_monitor = MvvmCross.Platform.Mvx.Resolve<MonitorStatus>();
		}

		public event Action<int, decimal> BatteryLevelChanged;

		public int CurrentPercent { get; private set; }
		public decimal CurrentVoltage { get; private set; }

		[SuppressMessage("Maintainability", "AvoidSpecificCatch:Avoid specific catch", Justification = "<Pending>")]
		public override void OnReceive(Context context, Intent intent)
		{
			if (intent.Action == Intent.ActionBatteryChanged)
			{
				var level = intent.GetIntExtra("level", 0);
				// Scale defaults to 1, so a missing extra does not divide by zero.
				var scale = intent.GetIntExtra("scale", 1);

				// The voltage extra is in millivolts; dividing by 1000 and rounding to one decimal
				// turns 3847 into 3.8.
				CurrentVoltage = Math.Round((decimal)intent.GetIntExtra("voltage", 0) / 1000, decimals: 1);
				// Level over scale as a percentage, clamped to 0–100: level 45 with scale 50 gives
				// 90.
				CurrentPercent = Math.Min(Math.Max((int)((float)level / scale * 100), 0), 100);

				_monitor.TxVoltage = Convert.ToSingle(CurrentVoltage);

				this.BatteryLevelChanged?.Invoke(this.CurrentPercent, this.CurrentVoltage);
			}
		}
	}
}
