/*
 * Plays tones and vibration and speaks a time, alert, value or text; each of these returns an int,
 * the same type Cancel takes as its ID.
 */
using System;
using PritaRen.Core.Models;

namespace PritaRen.Core.Services
{
    public interface INotificationService
    {
        void Cancel(int ID);
        int PlayTone(AlertSound sound, int repeat);
        int PlayToneAndVibrate(AlertSound tone, int repeat);
        int Vibrate(int repeat);
        int SpeakTime(TimeSpan timeSpan, TimerType timerType, bool isCompleted);
        int SpeakAlert(VoiceAlertType alertType, TimerAlertType timerType, int repeats);
        int SpeakValue(VoiceAlertType alertType, float value);
        int SpeakText(string text);
    }
}
