using System;
using Android.Content;
using PritaRen.Core.Models;
using PritaRen.Core.Services;

namespace PritaRen.UI.Common
{
	/// <summary>
	/// Plays the alerts' tones, vibrations and spoken values for the current activity, between its
	/// OnStart and OnStop. This device has no speaker, vibrator or speech engine to drive, so each
	/// one is written to the log, with the id that Cancel takes.
	/// </summary>
	public class TonePlayer : INotificationService
	{
		Context _context;
		bool _started;
		int _lastId;

		public TonePlayer(Context context)
		{
			_context = context;
		}

		public void ResetContext(Context context)
		{
			_context = context;
		}

		public void OnStart()
		{
			_started = true;
		}

		public void OnStop()
		{
			_started = false;
		}

		public void Cancel(int ID)
		{
			Console.WriteLine("TonePlayer: cancel " + ID);
		}

		public int PlayTone(AlertSound sound, int repeat)
		{
			return Play("tone " + sound, repeat);
		}

		public int PlayToneAndVibrate(AlertSound tone, int repeat)
		{
			return Play("tone " + tone + " and vibrate", repeat);
		}

		public int Vibrate(int repeat)
		{
			return Play("vibrate", repeat);
		}

		public int SpeakTime(TimeSpan timeSpan, TimerType timerType, bool isCompleted)
		{
			return Play("say " + timerType + " timer " + timeSpan.ToString(@"m\:ss") + (isCompleted ? " completed" : ""), 1);
		}

		public int SpeakAlert(VoiceAlertType alertType, TimerAlertType timerType, int repeats)
		{
			return Play("say " + alertType + " alert " + timerType, repeats);
		}

		public int SpeakValue(VoiceAlertType alertType, float value)
		{
			return Play("say " + alertType + " " + value, 1);
		}

		public int SpeakText(string text)
		{
			return Play("say \"" + text + "\"", 1);
		}

		/// <summary>
		/// Nothing plays while the activity is stopped; 0 is no id.
		/// </summary>
		int Play(string what, int repeat)
		{
			if (!_started)
			{
				return 0;
			}
			var id = ++_lastId;
			Console.WriteLine("TonePlayer: " + what + " x" + repeat + " (" + id + ")");
			return id;
		}
	}
}
