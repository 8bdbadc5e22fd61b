// Stand-in for Android.App: the application, activities, fragments (with their managers, transactions and
// back stack) and dialogs, going through their lifecycles as Android does.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public string Label { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; } = ScreenOrientation.Unspecified;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
    }

    public class Application : ContextWrapper
    {
        /// <summary>
        /// Both arguments are ignored and a fresh context is wrapped, whereas in Xamarin.Android
        /// this constructor wraps the existing Java application object that the handle names.
        /// </summary>
        public Application(IntPtr javaReference, JniHandleOwnership transfer) : base(new Android.Content.Context()) { }

        /// <summary>The application's context.</summary>
        public static Android.Content.Context Context => AndroidHost.App;

        /// <summary>Posts to the UI thread.</summary>
        public static System.Threading.SynchronizationContext SynchronizationContext => AndroidHost.UiContext;

        public virtual void OnCreate() { }
    }

    /// <summary>Lifecycle steps; a fragment has its view from ViewCreated on (an activity skips that step).</summary>
    internal enum LifecycleState { Initial, Created, ViewCreated, Started, Resumed, Destroyed }

    public class Activity : ContextWrapper
    {
        private readonly Resources.Theme _theme;
        private LayoutInflater _inflater;

        public Activity() : base(AndroidHost.App)
        {
            _theme = new Resources.Theme(AndroidHost.Resources);
            Window = new Window(this);
            FragmentManager = new FragmentManager(this, null);
        }

        internal LifecycleState State;
        internal Activity ResultTo;
        internal Fragment ResultFragment;
        internal int RequestCode = -1;
        internal readonly List<Dialog> Dialogs = new List<Dialog>();

        public Intent Intent { get; set; }
        public Window Window { get; }
        public FragmentManager FragmentManager { get; }
        public bool IsFinishing { get; internal set; }
        public override Resources.Theme Theme => _theme;
        public LayoutInflater LayoutInflater => _inflater ?? (_inflater = (LayoutInflater)GetSystemService(LayoutInflaterService));

        /// <summary>
        /// These lifecycle callbacks are empty here, so an override that skips the base call runs
        /// without complaint, whereas Android throws SuperNotCalledException when an override of
        /// OnCreate, OnStart, OnResume, OnPause, OnStop or OnDestroy does not call base.
        /// </summary>
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnSaveInstanceState(Bundle outState) { }
        protected virtual void OnUserLeaveHint() { }
        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }
        public virtual void OnWindowFocusChanged(bool hasFocus) { }

        /// <summary>Back: pops the fragment back stack, or finishes the activity when it is empty.</summary>
        public virtual void OnBackPressed()
        {
            if (!FragmentManager.PopBackStackImmediate()) Finish();
        }

        /// <summary>Touches go to the view the host touches (or the parent that takes them).</summary>
        public virtual bool DispatchTouchEvent(MotionEvent ev) => ev.Deliver();

        public virtual void SetTheme(int resid) => _theme.StyleId = resid;

        public virtual void SetContentView(int layoutResID)
        {
            Window.Content.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, Window.Content, true);
        }

        public virtual void SetContentView(View view) => Window.SetContentView(view);

        public View FindViewById(int id) => Window.DecorView.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        public void RunOnUiThread(Action action)
        {
            if (Looper.MainLooper.IsCurrentThread) action();
            else Looper.MainLooper.Post(action);
        }

        public override Java.Lang.Object GetSystemService(string name) =>
            name == LayoutInflaterService ? new LayoutInflater(this) : base.GetSystemService(name);

        public override void StartActivity(Intent intent) => AndroidHost.StartActivity(intent, this, -1);
        public void StartActivityForResult(Intent intent, int requestCode) => AndroidHost.StartActivity(intent, this, requestCode);

        public virtual void Finish() => AndroidHost.Finish(this);

        /// <summary>Finishes this activity and every one below it in the task.</summary>
        public void FinishAffinity() => AndroidHost.FinishAffinity(this);

        // The host drives the lifecycle through these; fragments follow their activity.
        internal void PerformCreate()
        {
            OnCreate(null);
            State = LifecycleState.Created;
            FragmentManager.MoveTo(LifecycleState.ViewCreated);
        }

        internal void PerformStart(bool restart)
        {
            if (restart) OnRestart();
            OnStart();
            State = LifecycleState.Started;
            FragmentManager.MoveTo(LifecycleState.Started);
        }

        internal void PerformResume()
        {
            OnResume();
            State = LifecycleState.Resumed;
            FragmentManager.MoveTo(LifecycleState.Resumed);
            OnWindowFocusChanged(true);
        }

        internal void PerformPause(bool userLeaving)
        {
            if (userLeaving) OnUserLeaveHint();
            FragmentManager.MoveTo(LifecycleState.Started);
            OnPause();
            State = LifecycleState.Started;
            OnWindowFocusChanged(false);
        }

        internal void PerformStop()
        {
            // The filled bundle is thrown away and PerformCreate always passes null, so saved
            // state never comes back to OnCreate, as it would when Android recreates the activity.
            if (!IsFinishing) OnSaveInstanceState(new Bundle());
            FragmentManager.MoveTo(LifecycleState.ViewCreated);
            OnStop();
            State = LifecycleState.Created;
        }

        internal void PerformDestroy()
        {
            foreach (var dialog in Dialogs.ToList()) dialog.Dismiss();
            FragmentManager.MoveTo(LifecycleState.Initial);
            OnDestroy();
            State = LifecycleState.Destroyed;
            Window.DecorView.SetAttached(false);
        }

        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
    }

    public class Dialog : Java.Lang.Object
    {
        public Dialog(Android.Content.Context context)
        {
            Context = context;
            Window = new Window(context);
        }

        internal Action Dismissed;

        public Android.Content.Context Context { get; }
        public Window Window { get; }
        internal bool IsShowing { get; private set; }

        /// <summary>The activity whose window the dialog is shown over.</summary>
        internal Activity Owner => Context as Activity ?? AndroidHost.TopActivity;

        public virtual void Show()
        {
            if (!Owner.Dialogs.Contains(this)) Owner.Dialogs.Add(this);
            IsShowing = true;
            Window.DecorView.SetAttached(true);
        }

        public void Hide() => IsShowing = false;

        public void Dismiss()
        {
            if (!Owner.Dialogs.Remove(this)) return;
            IsShowing = false;
            Window.DecorView.SetAttached(false);
            Dismissed?.Invoke();
        }

        public void SetContentView(int layoutResID) => SetContentView(LayoutInflater.From(Context).Inflate(layoutResID, Window.Content, false));
        public void SetContentView(View view) => Window.SetContentView(view);

        public View FindViewById(int id) => Window.DecorView.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
    }

    public class Fragment : Java.Lang.Object
    {
        internal LifecycleState State;
        internal int ContainerId;
        internal FragmentManager Manager;
        private FragmentManager _children;

        public Activity Activity { get; internal set; }
        public Android.Content.Context Context => Activity;
        /// <summary>
        /// After removal the activity is null, so this throws NullReferenceException, whereas
        /// Android throws IllegalStateException for a fragment that is not attached to an activity.
        /// </summary>
        public Resources Resources => Activity.Resources;
        public View View { get; internal set; }
        public string Tag { get; internal set; }
        public Bundle Arguments { get; set; }
        public FragmentManager FragmentManager => Manager;
        public FragmentManager ChildFragmentManager => _children ?? (_children = new FragmentManager(Activity, this));

        public string GetString(int resId) => Resources.GetString(resId);

        public virtual void OnAttach(Android.Content.Context context) { }
        public virtual void OnAttach(Activity activity) { }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnSaveInstanceState(Bundle outState) { }
        public virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }

        public void StartActivity(Intent intent) => Activity.StartActivity(intent);

        /// <summary>The result comes back to this fragment's OnActivityResult.</summary>
        public void StartActivityForResult(Intent intent, int requestCode) => AndroidHost.StartActivity(intent, Activity, requestCode, this);

        /// <summary>A new fragment of the class with this Java name ([Register] name, or the lower-cased namespace and class name).</summary>
        public static Fragment Instantiate(Android.Content.Context context, string fname)
        {
            var type = AndroidHost.AppAssembly.GetTypes().Concat(typeof(Fragment).Assembly.GetTypes())
                .FirstOrDefault(t => typeof(Fragment).IsAssignableFrom(t) && !t.IsAbstract
                                     && (t.GetCustomAttributes(typeof(RegisterAttribute), false).FirstOrDefault() as RegisterAttribute)?.Name == fname);
            // Android throws Fragment.InstantiationException here, not InvalidOperationException.
            if (type == null) throw new InvalidOperationException("Unable to instantiate fragment " + fname + ": make sure class name exists");
            return (Fragment)Activator.CreateInstance(type);
        }

        // Moves one step up or down the lifecycle (the manager calls these in order).
        internal void Create()
        {
            // Both overloads are called directly, the Activity one first. On Android only
            // OnAttach(Context) is called, and its base calls OnAttach(Activity), so here
            // OnAttach(Activity) runs even when an override of OnAttach(Context) skips base.
            OnAttach(Activity);
            OnAttach((Android.Content.Context)Activity);
            OnCreate(null);
        }

        internal virtual void CreateView(ViewGroup container)
        {
            View = OnCreateView(Activity.LayoutInflater, container, null);
            if (View != null && container != null) container.AddView(View, View.LayoutParameters ?? new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
        }

        internal virtual void Start() => OnStart();
        internal virtual void Stop() => OnStop();

        internal virtual void DestroyView()
        {
            OnDestroyView();
            (View?.Parent as ViewGroup)?.RemoveView(View);
            View = null;
        }
    }

    public class DialogFragment : Fragment
    {
        public Dialog Dialog { get; private set; }

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);

        public void Show(FragmentManager manager, string tag) => manager.BeginTransaction().Add(this, tag).Commit();

        public int Show(FragmentTransaction transaction, string tag) => transaction.Add(this, tag).Commit();

        /// <summary>Closes the dialog: pops the back stack entry that showed it, or removes the fragment.</summary>
        public virtual void Dismiss()
        {
            if (Manager == null) return;
            // PopBackStack removes the newest entry, whichever it is, whereas Android pops back to
            // and including the entry that showed this dialog.
            if (Manager.ShownBy(this) is var record && record != null) Manager.PopBackStack();
            else Manager.BeginTransaction().Remove(this).Commit();
        }

        internal override void CreateView(ViewGroup container)
        {
            Dialog = OnCreateDialog(null);
            Dialog.Dismissed = () => { if (State >= LifecycleState.Created) Dismiss(); };
            base.CreateView(null);
            if (View != null) Dialog.SetContentView(View);
        }

        internal override void Start()
        {
            base.Start();
            Dialog.Show();
        }

        internal override void Stop()
        {
            Dialog.Hide();
            base.Stop();
        }

        internal override void DestroyView()
        {
            var dialog = Dialog;
            dialog.Dismissed = null;
            dialog.Dismiss();
            base.DestroyView();
        }
    }

    public class FragmentManager : Java.Lang.Object
    {
        private readonly Activity _activity;
        private readonly Fragment _parent;
        private readonly List<Fragment> _added = new List<Fragment>();
        private readonly List<FragmentTransaction> _backStack = new List<FragmentTransaction>();

        internal FragmentManager(Activity activity, Fragment parent)
        {
            _activity = activity;
            _parent = parent;
        }

        /// <summary>Where this manager's fragments belong: their host's step (an activity's Created means views).</summary>
        private LifecycleState State =>
            _parent?.State ?? (_activity.State == LifecycleState.Created ? LifecycleState.ViewCreated
                : _activity.State == LifecycleState.Destroyed ? LifecycleState.Initial : _activity.State);

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        /// <summary>
        /// Only added fragments are searched, whereas Android also finds fragments that were
        /// removed but are kept for the back stack.
        /// </summary>
        public Fragment FindFragmentByTag(string tag) => _added.LastOrDefault(f => f.Tag == tag);

        /// <summary>Raised after an entry is added to or popped from the back stack.</summary>
        public event EventHandler BackStackChanged;

        internal IEnumerable<Fragment> Added => _added;

        /// <summary>Pops the last back stack entry when the UI thread next runs.</summary>
        public void PopBackStack() => Looper.MainLooper.Post(() => PopBackStackImmediate());

        public bool PopBackStackImmediate()
        {
            if (_backStack.Count == 0) return false;
            var record = _backStack[_backStack.Count - 1];
            _backStack.RemoveAt(_backStack.Count - 1);
            foreach (var (op, fragment, container) in record.Done.AsEnumerable().Reverse())
            {
                if (op == FragmentTransaction.Op.Add) Remove(fragment, false);
                else Add(fragment, container);
            }
            BackStackChanged?.Invoke(this, EventArgs.Empty);
            return true;
        }

        internal FragmentTransaction ShownBy(Fragment fragment) =>
            _backStack.LastOrDefault(r => r.Done.Any(d => d.Op == FragmentTransaction.Op.Add && d.Fragment == fragment));

        internal void Execute(FragmentTransaction transaction)
        {
            foreach (var (op, fragment, container) in transaction.Ops)
            {
                if (op == FragmentTransaction.Op.Remove)
                {
                    if (!_added.Contains(fragment)) continue;
                    Remove(fragment, transaction.OnBackStack);
                    transaction.Done.Add((op, fragment, fragment.ContainerId));
                    continue;
                }
                if (op == FragmentTransaction.Op.Replace)
                    foreach (var old in _added.Where(f => f.ContainerId == container && f != fragment).ToList())
                    {
                        Remove(old, transaction.OnBackStack);
                        transaction.Done.Add((FragmentTransaction.Op.Remove, old, container));
                    }
                Add(fragment, container);
                transaction.Done.Add((FragmentTransaction.Op.Add, fragment, container));
            }
            if (!transaction.OnBackStack) return;
            _backStack.Add(transaction);
            BackStackChanged?.Invoke(this, EventArgs.Empty);
        }

        private void Add(Fragment fragment, int container)
        {
            fragment.ContainerId = container;
            fragment.Manager = this;
            fragment.Activity = _activity;
            _added.Add(fragment);
            Move(fragment, State);
        }

        /// <summary>A fragment kept for the back stack only loses its view; others are destroyed.</summary>
        private void Remove(Fragment fragment, bool keep)
        {
            _added.Remove(fragment);
            Move(fragment, keep ? LifecycleState.Created : LifecycleState.Initial);
            if (!keep)
            {
                // Detached, as on Android: the fragment no longer has its activity.
                fragment.Manager = null;
                fragment.Activity = null;
            }
        }

        internal void MoveTo(LifecycleState state)
        {
            foreach (var fragment in _added.ToList()) Move(fragment, state);
        }

        private void Move(Fragment f, LifecycleState target)
        {
            while (f.State < target)
            {
                switch (f.State)
                {
                    case LifecycleState.Initial:
                        f.Create();
                        break;
                    case LifecycleState.Created:
                        // Android throws IllegalArgumentException when the container view is
                        // missing, not a plain Java.Lang.Exception.
                        f.CreateView(f.ContainerId == 0 ? null : (ViewGroup)(_parent?.View?.FindViewById(f.ContainerId) ?? _activity.FindViewById(f.ContainerId))
                                     ?? throw new Java.Lang.Exception("No view found for id 0x" + f.ContainerId.ToString("x") + " for fragment " + f.GetType().Name));
                        break;
                    case LifecycleState.ViewCreated:
                        f.Start();
                        break;
                    case LifecycleState.Started:
                        f.OnResume();
                        break;
                }
                f.State++;
                f.ChildFragmentManager.MoveTo(f.State);
            }
            while (f.State > target)
            {
                f.ChildFragmentManager.MoveTo(f.State - 1);
                switch (f.State)
                {
                    case LifecycleState.Resumed:
                        f.OnPause();
                        break;
                    case LifecycleState.Started:
                        f.Stop();
                        break;
                    case LifecycleState.ViewCreated:
                        f.DestroyView();
                        break;
                    case LifecycleState.Created:
                        f.OnDestroy();
                        break;
                }
                f.State--;
            }
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        internal enum Op { Add, Replace, Remove }

        private readonly FragmentManager _manager;
        internal readonly List<(Op Op, Fragment Fragment, int Container)> Ops = new List<(Op, Fragment, int)>();
        internal readonly List<(Op Op, Fragment Fragment, int Container)> Done = new List<(Op, Fragment, int)>();
        internal bool OnBackStack;

        internal FragmentTransaction(FragmentManager manager) { _manager = manager; }

        public FragmentTransaction Add(Fragment fragment, string tag) => Add(0, fragment, tag);

        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag)
        {
            fragment.Tag = tag;
            Ops.Add((Op.Add, fragment, containerViewId));
            return this;
        }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag)
        {
            fragment.Tag = tag;
            Ops.Add((Op.Replace, fragment, containerViewId));
            return this;
        }

        public FragmentTransaction Remove(Fragment fragment)
        {
            Ops.Add((Op.Remove, fragment, 0));
            return this;
        }

        public FragmentTransaction AddToBackStack(string name)
        {
            // The name is ignored, so no entry can be found or popped by name as it can on
            // Android.
            OnBackStack = true;
            return this;
        }

        /// <summary>Done when the UI thread next runs, as on Android.</summary>
        public int Commit()
        {
            // Nothing stops a second commit or a commit after the state was saved, and Android
            // throws IllegalStateException for both.
            Looper.MainLooper.Post(() => _manager.Execute(this));
            // This is always 0, whereas Android returns the back stack entry's identifier after
            // AddToBackStack and a negative number otherwise.
            return 0;
        }
    }
}
