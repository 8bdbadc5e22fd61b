/*
 * Read-only view of a timer's value, progress, type, ID, running state and bound Trimmer;
 * TrimmerPressed uses EventHandler<bool>, not the TimerUpdateHandler delegate declared alongside
 * it.
 */
using System;
using PritaRen.Core.Models;

namespace PritaRen.Core.Services
{
    public delegate void TimerUpdateHandler(object sender, EventArgs eventArgs);
    public interface ITimer
    {
        TimeSpan Value { get; }
        int Progress { get; }
        TimerType Type { get; }
        string ID { get; }
        bool IsRunning { get; }
        Trimmer Trimmer { get; }
        event EventHandler<bool> TrimmerPressed;
    }
}
