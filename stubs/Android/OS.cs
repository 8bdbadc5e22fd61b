// Stand-in for Android.OS: the UI thread's message loop (Looper, Handler, Message), Build, storage roots,
// power, process.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.App;

namespace Android.OS
{
    /// <summary>A thread's message queue; the host runs the main one on its UI thread.</summary>
    public sealed class Looper
    {
        [ThreadStatic] private static Looper _current;
        private readonly object _lock = new object();
        private readonly List<(long Due, long Seq, Action Action)> _queue = new List<(long, long, Action)>();
        private readonly System.Diagnostics.Stopwatch _clock = System.Diagnostics.Stopwatch.StartNew();
        private long _seq;
        private bool _running, _quit;
        internal Thread Thread { get; private set; }
        internal Action<Exception> Uncaught;

        // Once the host has stopped, what the app still posts to the main thread is dropped.
        private static readonly Looper Stopped = new Looper { _quit = true };

        public static Looper MainLooper => AndroidHost.MainLooper ?? Stopped;

        public static Looper MyLooper() => _current;

        internal bool IsCurrentThread => _current == this;

        internal void Post(Action action, long delayMillis = 0)
        {
            lock (_lock)
            {
                if (_quit) return;
                _queue.Add((_clock.ElapsedMilliseconds + Math.Max(0, delayMillis), _seq++, action));
                Monitor.PulseAll(_lock);
            }
        }

        /// <summary>No message due now and none running.</summary>
        internal bool IsIdle
        {
            get
            {
                lock (_lock) return !_running && !_queue.Exists(m => m.Due <= _clock.ElapsedMilliseconds);
            }
        }

        internal void Start(string name)
        {
            Thread = new Thread(Loop) { IsBackground = true, Name = name };
            Thread.Start();
        }

        private void Loop()
        {
            _current = this;
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(this));
            while (true)
            {
                Action action;
                lock (_lock)
                {
                    _running = false;
                    while (true)
                    {
                        if (_quit) return;
                        var now = _clock.ElapsedMilliseconds;
                        var next = -1;
                        for (var i = 0; i < _queue.Count; i++)
                            if (next < 0 || _queue[i].Due < _queue[next].Due || (_queue[i].Due == _queue[next].Due && _queue[i].Seq < _queue[next].Seq)) next = i;
                        if (next >= 0 && _queue[next].Due <= now)
                        {
                            action = _queue[next].Action;
                            _queue.RemoveAt(next);
                            _running = true;
                            break;
                        }
                        Monitor.Wait(_lock, next < 0 ? 100 : (int)Math.Min(100, _queue[next].Due - now));
                    }
                }
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    // A failing message goes to Uncaught and the loop carries on. On Android, an
                    // exception escaping a handler on the main thread ends the app's process.
                    Uncaught?.Invoke(e);
                }
            }
        }

        internal void Quit()
        {
            lock (_lock)
            {
                _quit = true;
                _queue.Clear();
                Monitor.PulseAll(_lock);
            }
        }
    }

    /// <summary>Posts to a looper: what Application.SynchronizationContext and await on the UI thread use.</summary>
    internal sealed class LooperSynchronizationContext : SynchronizationContext
    {
        private readonly Looper _looper;

        public LooperSynchronizationContext(Looper looper) { _looper = looper; }

        public override void Post(SendOrPostCallback d, object state) => _looper.Post(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (_looper.IsCurrentThread) { d(state); return; }
            using (var done = new ManualResetEventSlim())
            {
                Exception error = null;
                _looper.Post(() => { try { d(state); } catch (Exception e) { error = e; } finally { done.Set(); } });
                done.Wait();
                if (error != null) throw error;
            }
        }

        public override SynchronizationContext CreateCopy() => this;
    }

    public class Message : Java.Lang.Object
    {
        public int What { get; set; }
        public int Arg1 { get; set; }
        public int Arg2 { get; set; }
        public Java.Lang.Object Obj { get; set; }
        public Handler Target { get; set; }

        public void SendToTarget() => Target.SendMessage(this);
    }

    public class Handler : Java.Lang.Object
    {
        private readonly Looper _looper;

        /// <summary>
        /// Falls back to the main looper on a thread without one, where Android throws a
        /// RuntimeException asking for Looper.prepare() first.
        /// </summary>
        public Handler() : this(Looper.MyLooper() ?? Looper.MainLooper) { }
        public Handler(Looper looper) { _looper = looper; }

        public virtual void HandleMessage(Message msg) { }

        public Message ObtainMessage(int what, int arg1, int arg2) => new Message { What = what, Arg1 = arg1, Arg2 = arg2, Target = this };
        public Message ObtainMessage(int what, int arg1, int arg2, Java.Lang.Object obj) => new Message { What = what, Arg1 = arg1, Arg2 = arg2, Obj = obj, Target = this };

        public bool SendMessage(Message msg)
        {
            // Returns true even when the looper has quit and Post dropped the message. Android
            // returns false when the message cannot be queued because the looper is exiting.
            _looper.Post(() => HandleMessage(msg));
            return true;
        }

        public bool Post(Action action)
        {
            _looper.Post(action);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            _looper.Post(action, delayMillis);
            return true;
        }
    }

    public sealed class Bundle : Java.Lang.Object
    {
    }

    public static class Build
    {
        /// <summary>The device model: setting PRITAREN_BUILD_MODEL, DX6R by default.</summary>
        public static string Model => AndroidHost.Setting(AndroidHost.BuildModelSetting, "DX6R");
    }

    public static class Environment
    {
        /// <summary>The device's shared storage: sdcard under the host's data folder.</summary>
        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(AndroidHost.DataPath("sdcard"));
    }

    public enum WakeLockFlags { Partial = 1, ScreenDim = 6, ScreenBright = 10, Full = 26 }

    public class PowerManager : Java.Lang.Object
    {
        public bool IsScreenOn => AndroidHost.ScreenOn;

        public WakeLock NewWakeLock(WakeLockFlags levelAndFlags, string tag) => new WakeLock();

        /// <summary>Keeps the CPU awake for a while: the host's never sleeps, so there is nothing to hold.</summary>
        public class WakeLock : Java.Lang.Object
        {
            public void Acquire(long timeout)
            {
            }
        }
    }

    public static class Process
    {
        public static int MyPid() => System.Environment.ProcessId;

        /// <summary>Ends the app's run on the host (the host itself goes on).</summary>
        public static void KillProcess(int pid) => AndroidHost.Kill("killProcess(" + pid + ")");
    }

    public static class SystemClock
    {
        public static long UptimeMillis() => System.Environment.TickCount64;
    }
}
