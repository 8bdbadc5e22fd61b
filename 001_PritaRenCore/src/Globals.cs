/*
 * Static state that the whole process shares: data paths, hardware and model info, RF and screen
 * flags, system volume, and one container that is created on first use. RegisterViewModels walks
 * the executing assembly and adds a singleton factory to that container for each type whose name
 * ends in "ViewModel". NotifyAppStateChanged wraps an event type and a view model in
 * AppStateChangedEventArgs and raises AppStateChanged.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using PritaRen.Core.Models;
using PritaRen.Core.simple_ioc;
using PritaRen.Core.Services;
using PritaRen.Core.Utils;

namespace PritaRen.Core
{
	/// <summary>
	/// This serves as a centralized mechanism to share information
	/// between the activities.
	/// </summary>
	public class Globals
	{
		// Only set to true when splash screen is being displayed.
		public static bool IsSplashStarted = false;
		public static string PritaRenDataPath;
		public static string DownloadsPath;
		public static string ManualPath;
		public static IBatteryAlarmManager BattAlarmMgr;
		public static string HwModel { get; set; } = string.Empty;
		public static string TxName { get; set; } = string.Empty;
		public static List<string> ModelNames = new List<string>();
		public static Type FactoryTestActivityType { get; set; }
		public static Type ComplianceActivityType { get; set; }
		public static Type ServiceActivityType { get; set; }
		public static Dictionary<string, string> ManualUrls { get; set; }
		public static int ManualEnResId { get; set; } = -1;
		public static IAppFeatures Features { get; set; }

		// Set to true when QR Screen is Displayed.
		public static bool IsScreenOn = true;

		/* Global RF State */
		public static bool IsAutoRFOn = false;
		public static bool IsRFStateSelectionDisabled { get; set; } = false;
		public static bool IsRFScreenAlreadyOpened { get; set; } = false;
		public static HibernateRfState BluetoothState = HibernateRfState.Invalid;

		/* Global */
		public static float SystemVolume = 0.75f;

		public static int ELabelResourceId { get; set; } = -1;

		private static object _iocSyncLock = new object();
		private static ISimpleIoc _IoCInstance;
		public static ISimpleIoc IoC
		{
			get
			{
				// The outer null check skips the lock once the container exists. The inner check
				// stops a thread that waited on the lock from replacing the container another
				// thread just created.
				if (_IoCInstance == null)
				{
					lock (_iocSyncLock)
					{
						if (_IoCInstance == null)
						{
							_IoCInstance = new SimpleIoc();
						}
					}
				}
				return _IoCInstance;
			}
		}

		public static event AppStateChangedEventHandler AppStateChanged;

		public static void NotifyAppStateChanged(object sender, AppStateEventType eventType, PritaRenViewModel viewModel)
		{
			// The null-conditional call makes this a no-op when nothing has subscribed.
			AppStateChanged?.Invoke(sender, new AppStateChangedEventArgs(eventType, viewModel));
		}

		public static void RegisterViewModels()
		{
			var asm = Assembly.GetExecutingAssembly();
			if (asm != null)
			{
				Type[] asmTypes = asm.GetTypes();
				foreach (Type asmType in asmTypes)
				{
					// Types are chosen by name suffix alone. The factory casts each created
					// instance to PritaRenViewModel.
					if (asmType.Name.EndsWith("ViewModel"))
					{
						// Each foreach iteration gets a fresh asmType, so each lambda creates its
						// own type and not the last one in the loop.
						IoC.Register<PritaRenViewModel>(asmType, () => (PritaRenViewModel)Activator.CreateInstance(asmType), LifecycleScope.Singleton, true);
					}
				}
			}
		}

		public static PriorityMonitor PriorityMon { get; set; }
	}
}
