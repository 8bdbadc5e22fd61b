using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using MvvmCross.Platform;
using PritaRen.Core;
using PritaRen.Core.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PritaRen.UI.Views
{
	/// <summary>
	/// Samples throttle, steering and knob on a background task and records each input's min, max
	/// and center; every input needs all three check marks before saving is offered.
	/// </summary>
	public class CalibrationView : LinearLayout
	{
		/// <summary>
		/// Raw-value margin a reading must pass beyond a recorded extreme before it counts as
		/// movement rather than noise.
		/// </summary>
		const int MOVE_NOISE_BUFFER = 200;
		// Max min buffer value of noise
		private LayoutInflater _inflater;
		private View _view;
		private CancellationTokenSource _threadCancelToken;

		private int _knobIndex;

		private short[] _mins;
		private short[] _maxes;
		private short[] _centers;
		private short[] _lastVal;
		private Direction[] _dirs;
		private Task _rawValuesTask;

		public event EventHandler<bool> OnOkToSave;

		public event EventHandler<Tuple<short, short, short>> OnRawValuesReceived;

		private Context _context;
		List<ImageView> _checkImages = new List<ImageView>();

		private enum Direction
		{
			Min,
			Max,
			Center
		}

		// Filters to pass raw values through
		private const int FILTER_COUNT = 5;
		private int _sampleCount = 0;
		private short[] _raw1 = new short[FILTER_COUNT];
		private short[] _raw2 = new short[FILTER_COUNT];
		private short[] _raw3 = new short[FILTER_COUNT];

		public CalibrationView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			_context = context;
			_inflater = LayoutInflater.FromContext(context);
			_view = _inflater.Inflate(Resource.Layout.CalibrationView, this, true);
			_threadCancelToken = new CancellationTokenSource();
			FindCheckImages(_view);
			StartMonitoringRawValues(_threadCancelToken.Token);
		}

		private void FindCheckImages(View view)
		{
			var wheelLayout = view.FindViewById<FrameLayout>(Resource.Id.wheelLayout);
			for (int i = 0; i < wheelLayout.ChildCount; i++)
			{
				if (wheelLayout.GetChildAt(i) is ImageView img)
				{
					_checkImages.Add(img);
					// Only the first nine images are the per-input check marks (three inputs times
					// min, max, center); they are indexed as row * 3 + slot, so child order in the
					// layout matters.
					if (_checkImages.Count <= 3 * 3)
					{
						img.Visibility = ViewStates.Invisible;
					}
				}
			}
		}

		private void StartMonitoringRawValues(CancellationToken cancelToken)
		{
			var cpService = Mvx.Resolve<ICPService>();

			_rawValuesTask = Task.Factory.StartNew(() =>
			{
				var order = cpService.GetRawCalibrationOrder();
				// The conditional input is treated as a knob that centers at the midpoint; without
				// it in the order, the last input takes that role.
				_knobIndex = Array.FindIndex(order, x => x == EGlueIndex.CONDITIONAL);
				if (_knobIndex == -1)
				{
					_knobIndex = order.Length - 1;
				}

				while (!cancelToken.IsCancellationRequested)
				{
					try
					{
						var rawValues = cpService.GetRadioRawCalibrationInputs();
						_sampleCount++;
						var rawValuesFiltered = new short[]
						{
							_raw1.MedianFilter(rawValues[0]),
							_raw2.MedianFilter(rawValues[1]),
							_raw3.MedianFilter(rawValues[2]),
						};
						// The first FILTER_COUNT samples only fill the median window, so early
						// readings never seed the min/max arrays.
						if (_sampleCount > FILTER_COUNT)
						{
							HandleMonitorRawValuesSet(rawValuesFiltered);
						}

						// Sleep for 10 ms between reads
						// Some noise happens when reading at really high rate
						System.Threading.Thread.Sleep(10);
					}
					catch (SG3CPApiException ex)
					{
						if (ex.Error == CPServiceError.RadioNotConnected)
						{
							// Squelch errors if we are temporarily disconnected
							// This could happen during firmware update
							// We are expecting this condition to resolve itself
							continue;
						}
						// Any other API error ends the task and surfaces from the Wait in
						// StopCalibration.
						throw;   // rethrow
					}
				}
			}, TaskCreationOptions.LongRunning);
		}

		internal void ClearCalibration()
		{
			_sampleCount = 0;
			_mins = _maxes = _centers = null;
			_lastVal = null;
			_dirs = null;
			// Resets the median windows; these are larger than the first-run windows, so the
			// filters here hold more samples than FILTER_COUNT.
			_raw1 = new short[FILTER_COUNT + 6];
			_raw2 = new short[FILTER_COUNT + 6];
			_raw3 = new short[FILTER_COUNT + 6];
			// Only the nine check marks are hidden again, as in FindCheckImages.
			_checkImages.Take(3 * 3).ToList().ForEach(v => Post(() => { v.Visibility = ViewStates.Invisible; }));
			CheckEnableSaveButton();
			// A fresh token is needed because the previous one was cancelled by StopCalibration.
			_threadCancelToken = new CancellationTokenSource();
			StartMonitoringRawValues(_threadCancelToken.Token);
		}

		/// <summary>
		/// Stops monitoring raw values
		/// Sends calibration settings to gun saving calculated parameters if okToSave is true
		/// </summary>
		/// <param name="okToSave"></param>
		internal void StopCalibration(bool okToSave)
		{
			// Sig kill and wait for the thread to wrap up
			_threadCancelToken.Cancel();
			// Waiting keeps the task from writing the arrays while they are read below.
			_rawValuesTask.Wait();

			// Save calibration values if the user asked us to save
			if (okToSave)
			{
				// The arrays are null if no sample passed the filter warm-up; saving then throws
				// here.
				Console.WriteLine($"Saving Throttle Calibration {_maxes[0]}     {_mins[0]}     {_centers[0]}");
				Console.WriteLine($"Saving Steering Calibration {_maxes[1]}     {_mins[1]}     {_centers[1]}");
				Console.WriteLine($"Saving Knob Calibration     {_maxes[2]}     {_mins[2]}     {_centers[2]}");
				var cpService = Mvx.Resolve<ICPService>();
				cpService.SetRadioCalibrationValues(_mins, _maxes, _centers);
			}
		}

		private void HandleMonitorRawValuesSet(short[] rawValues)
		{
			InitializeMaxMinValues(rawValues);
			SetMaxMinForRow(rawValues, 0);  // Throttle
			SetMaxMinForRow(rawValues, 1);  // Steering
			SetMaxMinForRow(rawValues, 2);  // Knob
			CheckEnableSaveButton();
			OnRawValuesReceived?.Invoke(this, new Tuple<short, short, short>(rawValues[0], rawValues[1], rawValues[2]));
		}

		/// <summary>
		/// Seeds min, max, center and last value from the first filtered sample, so every range
		/// starts at zero width.
		/// </summary>
		private void InitializeMaxMinValues(short[] rawValues)
		{
			// Initialize max, min, center data structures
			// Set initial values to the first set of raw values
			if (_mins == null || _maxes == null || _centers == null || _dirs == null)
			{
				_mins = new short[3];
				_mins[0] = rawValues[0];
				_mins[1] = rawValues[1];
				_mins[2] = rawValues[2];

				_maxes = new short[3];
				_maxes[0] = rawValues[0];
				_maxes[1] = rawValues[1];
				_maxes[2] = rawValues[2];

				_centers = new short[3];
				_centers[0] = rawValues[0];
				_centers[1] = rawValues[1];
				_centers[2] = rawValues[2];

				_lastVal = new short[3];
				_lastVal[0] = rawValues[0];
				_lastVal[1] = rawValues[1];
				_lastVal[2] = rawValues[2];

				_dirs = new Direction[]
				{
					Direction.Center,
					Direction.Center,
					Direction.Center
				};
			}
		}

		/// <summary>
		/// Updates the max/min structures and adjusts the view accordingly
		/// </summary>
		/// <param name="rawValues"></param>
		/// <param name="row"></param>
		private void SetMaxMinForRow(short[] rawValues, int row)
		{
			var cur = rawValues[row];
			var delta = cur - _lastVal[row];
			// Changes under 10 between samples are treated as no motion, so the filter-band checks
			// below need real travel.
			if (Math.Abs(delta) < 10)
			{
				delta = 0;
			}
			// Bands at 10% and 90% of the recorded span; e.g. min 1000, max 3000 gives minFilter
			// 1200, maxFilter 2800 and center 2000.
			var maxFilter = (short)((((_maxes[row] - _mins[row]) * .9) + _mins[row]));
			var minFilter = (short)((((_maxes[row] - _mins[row]) * .1) + _mins[row]));
			var centerValue = ((_maxes[row] - _mins[row]) / 2) + _mins[row];
			// While the span is narrower than the noise buffer, both bands are pushed 1000 above
			// the extremes, so only the buffer rule can move them.
			if (maxFilter - minFilter < MOVE_NOISE_BUFFER)
			{
				maxFilter = (short)(_maxes[row] + 1000);
				minFilter = (short)(_mins[row] + 1000);
			}

			if (cur < _mins[row] - MOVE_NOISE_BUFFER || (cur < minFilter && delta < 0))
			{
				// New min
				_mins[row] = Math.Min(_mins[row], cur);
				_dirs[row] = Direction.Min;
			}
			else if (cur > _mins[row] + MOVE_NOISE_BUFFER && _dirs[row] == Direction.Min)
			{
				// Moved away from minValue
				_dirs[row] = Direction.Center;
				if (cur < centerValue)
				{
					Post(() => { _checkImages[row * 3 + 0].Visibility = ViewStates.Visible; });
				}
			}

			if (cur > _maxes[row] + MOVE_NOISE_BUFFER || (cur > maxFilter && delta > 0))
			{
				// New max
				_maxes[row] = Math.Max(_maxes[row], cur);
				_dirs[row] = Direction.Max;
			}
			else if (cur < _maxes[row] - MOVE_NOISE_BUFFER && _dirs[row] == Direction.Max)
			{
				_dirs[row] = Direction.Center;
				if (cur > centerValue)
				{
					Post(() => { _checkImages[row * 3 + 1].Visibility = ViewStates.Visible; });
				}
			}

			// A center is accepted only after both extremes are checked; Visibility is read here
			// while the Post that sets it may still be queued, so this can lag a sample.
			if (_checkImages[row * 3 + 0].Visibility == ViewStates.Visible &&
				_checkImages[row * 3 + 1].Visibility == ViewStates.Visible)
			{
				// Stick inputs accept any reading clear of both extremes as center; the knob must
				// sit within the buffer of the midpoint.
				if ((row != _knobIndex && (_mins[row] + MOVE_NOISE_BUFFER < cur) && (cur < _maxes[row] - MOVE_NOISE_BUFFER)) ||
					(row == _knobIndex && Math.Abs(cur - centerValue) < MOVE_NOISE_BUFFER))
				{
					// Centered and no max/min movement since last call
					// So save centered value
					_centers[row] = cur;

					if (_checkImages[row * 3 + 2].Visibility != ViewStates.Visible)
					{
						Post(() => { _checkImages[row * 3 + 2].Visibility = ViewStates.Visible; });
					}
				}
			}

			_lastVal[row] = cur;
		}

		private void CheckEnableSaveButton()
		{
			// Update UI after all values have been checked
			if (_checkImages.All(i => i.Visibility == ViewStates.Visible))
			{
				// Raised on the UI thread and can fire on every later sample once all marks are
				// visible.
				Post(() => { OnOkToSave?.Invoke(this, true); });
			}
		}
	}
}
