using System;

namespace PritaRen.UI
{
	public static class MedianFilterExtensions
	{
		/// <summary>
		/// Running median: the sample takes the place of the window's oldest one, and the median of
		/// the window is returned.
		/// </summary>
		public static short MedianFilter(this short[] window, short sample)
		{
			Array.Copy(window, 1, window, 0, window.Length - 1);
			window[window.Length - 1] = sample;
			var sorted = (short[])window.Clone();
			Array.Sort(sorted);
			return sorted[sorted.Length / 2];
		}
	}
}
