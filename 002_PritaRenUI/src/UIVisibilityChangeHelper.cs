/*
 * Keeps an activity's decor view in fullscreen mode with hidden navigation. The non-sticky flag
 * set is applied first, and the listener applies the sticky set again whenever the system reports
 * a visibility change.
 */
using System;
using Android.App;
using Android.Runtime;
using Android.Views;

namespace PritaRen.UI
{
	public class UIVisibilityChangeHelper : Java.Lang.Object, View.IOnSystemUiVisibilityChangeListener
	{
		const int IMMERSIVE_MODE_FLAGS = 4096;
		const int STICKY_IMMERSIVE_MODE_FLAGS = (int)SystemUiFlags.ImmersiveSticky;

		public static readonly int _AW_VIS_NO_STICKY = IMMERSIVE_MODE_FLAGS | (int)SystemUiFlags.LayoutStable | (int)SystemUiFlags.LayoutHideNavigation | (int)SystemUiFlags.LayoutFullscreen | (int)SystemUiFlags.HideNavigation | (int)SystemUiFlags.Fullscreen;
		public static readonly int _AW_VIS = _AW_VIS_NO_STICKY | STICKY_IMMERSIVE_MODE_FLAGS;
		View _decorView;

		public static void SetDecorViewVisibility(Activity activity, bool wireUpListener)
		{
			var decorView = activity?.Window?.DecorView;

			if (decorView == null)
				return;
			SetVisbility(decorView, _AW_VIS_NO_STICKY);
			if (wireUpListener)
				decorView.SetOnSystemUiVisibilityChangeListener(new UIVisibilityChangeHelper(decorView));
		}

		public UIVisibilityChangeHelper(View decorView)
		{
			this._decorView = decorView;
		}

		public void OnSystemUiVisibilityChange([GeneratedEnum] StatusBarVisibility visibility)
		{
			SetVisbility(_decorView, _AW_VIS);
		}

		public static void SetVisbility(View decorView, int flags)
		{
			// If the view does not yet report the sticky set, a retry that applies it is posted
			// for 250 ms later. A retry that finds the set already in place ends the chain.
			if ((int)decorView.SystemUiVisibility != _AW_VIS)
			{
				decorView.PostDelayed(() => SetVisbility(decorView, _AW_VIS), 250);
			}
			decorView.SystemUiVisibility = (StatusBarVisibility)flags;
		}
	}
}
