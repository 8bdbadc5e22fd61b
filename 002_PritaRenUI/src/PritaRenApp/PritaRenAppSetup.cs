/*
 * Registers the CP service and firmware manager as MvvmCross singletons during first-chance
 * startup.
 */
using Android.Content;
using MvvmCross.Core;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Platform.Plugins;
using PritaRen.Core.Services;
using PritaRenApp;
using PritaRen.UI.DX6RApp;

namespace PritaRenApp
{
	public static class PritaRenAppSetup
	{
		public static void InitializeFirstChance(Context appContext)
		{
			// The factory form defers building CPService until first resolve; FirmwareManager is
			// built immediately.
			Mvx.RegisterSingleton<ICPService>(() => new CPService());
			Mvx.RegisterSingleton<IFirmwareManager>(new FirmwareManager(appContext));
		}
	}
}
