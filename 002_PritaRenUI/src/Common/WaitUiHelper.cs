using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace PritaRen.UI.Common
{
	/// <summary>
	/// The spinning wait indicator: a row of dots, put into the given view when it is a view group,
	/// that turns one step on each tick. On every tick the completion handler gets the count of
	/// rotations so far, on the UI thread, until the helper is paused or stopped.
	/// </summary>
	public class WaitUiHelper
	{
		const int TICK_MS = 100;
		static readonly string[] _dotSteps = { "●○○○", "○●○○", "○○●○", "○○○●" };

		readonly Handler _handler = new Handler(Looper.MainLooper);
		readonly Action<int> _completionCheck;
		readonly TextView _dots;
		int _countRotations;
		int _run;

		public WaitUiHelper(Activity activity, View view, Action<int> completionCheck)
		{
			_completionCheck = completionCheck;
			if (view is ViewGroup group)
			{
				_dots = new TextView(activity) { Text = _dotSteps[0] };
				group.AddView(_dots);
			}
		}

		/// <summary>
		/// Shows the dots and starts (or goes on) counting rotations.
		/// </summary>
		public void Start()
		{
			var run = ++_run;
			Show();
			_handler.PostDelayed(() => Tick(run), TICK_MS);
		}

		/// <summary>
		/// Stops the ticks; the dots stay and the count is kept for the next Start.
		/// </summary>
		public void Pause()
		{
			_run++;
		}

		public void Stop()
		{
			Pause();
			Hide();
		}

		public void Show()
		{
			if (_dots != null) _dots.Visibility = ViewStates.Visible;
		}

		public void Hide()
		{
			if (_dots != null) _dots.Visibility = ViewStates.Gone;
		}

		void Tick(int run)
		{
			if (run != _run) return;
			_countRotations++;
			if (_dots != null) _dots.Text = _dotSteps[_countRotations % _dotSteps.Length];
			_completionCheck?.Invoke(_countRotations);
			if (run == _run) _handler.PostDelayed(() => Tick(run), TICK_MS);
		}
	}
}
