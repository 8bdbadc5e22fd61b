// Stand-in for MvvmCross 5's Android views (MvvmCross.Droid.Platform, .Droid.Views, .Droid.FullFragging,
// .Droid.Shared): the setup run with the first activity, activities and fragments with view models, and the
// fragments presenter.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Target;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Droid.Shared.Attributes;
using MvvmCross.Droid.Shared.Caching;
using MvvmCross.Droid.Shared.Presenter;
using MvvmCross.Droid.Views;
using MvvmCross.Platform;

namespace MvvmCross.Droid.Platform
{
    /// <summary>The app's setup: run once per start of the app, when its first MvvmCross activity is created.</summary>
    public abstract class MvxAndroidSetup
    {
        private static Context _setUpFor;

        protected MvxAndroidSetup(Context applicationContext) { ApplicationContext = applicationContext; }

        protected Context ApplicationContext { get; }

        protected virtual IEnumerable<Assembly> AndroidViewAssemblies => new[] { GetType().Assembly };

        protected virtual void InitializeFirstChance() { }

        protected abstract IMvxApplication CreateApp();

        /// <summary>
        /// The default here is the fragments presenter. MvvmCross's own MvxAndroidSetup returns a
        /// presenter that shows only activities, so an app there overrides this method to get
        /// fragments shown.
        /// </summary>
        protected virtual IMvxAndroidViewPresenter CreateViewPresenter() => new MvxFragmentsPresenter(AndroidViewAssemblies);

        /// <summary>MvvmCross Android's own custom targets: Visible and Hidden.</summary>
        protected virtual void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
            registry.RegisterCustomBindingFactory<View>("Visible", view => new MvxViewVisibleBinding(view, false));
            registry.RegisterCustomBindingFactory<View>("Hidden", view => new MvxViewVisibleBinding(view, true));
        }

        /// <summary>A fresh container, the first chance, the app (created and initialized), the presenter, the target bindings.</summary>
        private void Initialize()
        {
            Mvx.ClearAll();
            InitializeFirstChance();
            var app = CreateApp();
            Mvx.RegisterSingleton<IMvxApplication>(app);
            app.Initialize();
            var presenter = CreateViewPresenter();
            Mvx.RegisterSingleton<IMvxAndroidViewPresenter>(presenter);
            Mvx.RegisterSingleton<IMvxViewPresenter>(presenter);
            Binding.Converters.Reset(AndroidViewAssemblies.Concat(new[] { GetType().Assembly, app.GetType().Assembly }));
            MvxTargetBindingFactoryRegistry.Current = new MvxTargetBindingFactoryRegistry();
            FillTargetFactories(MvxTargetBindingFactoryRegistry.Current);
        }

        /// <summary>Finds the app's setup class (beside the activity) and runs it, unless it ran for this start of the app.</summary>
        internal static void EnsureInitialized(Activity activity)
        {
            if (_setUpFor == Application.Context) return;
            _setUpFor = Application.Context;
            var types = activity.GetType().Assembly.GetTypes().Where(t => typeof(MvxAndroidSetup).IsAssignableFrom(t) && !t.IsAbstract).ToList();
            var type = types.FirstOrDefault(t => t.Name == "Setup") ?? types.FirstOrDefault() ?? throw new InvalidOperationException("No Setup class found");
            ((MvxAndroidSetup)Activator.CreateInstance(type, Application.Context)).Initialize();
        }
    }
}

namespace MvvmCross.Droid.Views
{
    public interface IMvxAndroidViewPresenter : IMvxViewPresenter
    {
    }

    public abstract class MvxActivity : Activity, IMvxView, IMvxAndroidBindingContextOwner
    {
        private IMvxViewModel _viewModel;

        protected MvxActivity() { BindingContext = new MvxAndroidBindingContext(() => LayoutInflater); }

        public IMvxAndroidBindingContext BindingContext { get; set; }

        /// <summary>Setting it binds the views to it and calls OnViewModelSet.</summary>
        public IMvxViewModel ViewModel
        {
            get => _viewModel;
            set
            {
                _viewModel = value;
                BindingContext.DataContext = value;
                OnViewModelSet();
            }
        }

        internal abstract Type ViewModelType { get; }

        protected virtual void OnViewModelSet() { }

        /// <summary>Views are inflated with their bindings.</summary>
        public override void SetContentView(int layoutResID) => SetContentView(this.BindingInflate(layoutResID, null));

        /// <summary>Runs the setup if needed, then loads the view model the intent asks for (a launcher intent: a new one of the
        /// view's type) through the app's view-model locator; then shows fragments waiting for this activity.</summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Droid.Platform.MvxAndroidSetup.EnsureInitialized(this);
            if (ViewModel == null)
            {
                var request = MvxFragmentsPresenter.TakeRequest(Intent) ?? new MvxViewModelRequest(ViewModelType, new MvxBundle());
                ViewModel = Mvx.Resolve<IMvxApplication>().FindViewModelLocator(request).Load(request.ViewModelType, request.ParameterValues, null);
            }
            (Mvx.CanResolve<IMvxViewPresenter>() ? Mvx.Resolve<IMvxViewPresenter>() as MvxFragmentsPresenter : null)?.ShowWaiting(this);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            BindingContext.ClearAllBindings();
        }
    }
}

namespace MvvmCross.Droid.FullFragging.Caching
{
    /// <summary>An activity whose frames show fragments of view models (the fragments presenter puts them in).</summary>
    public abstract class MvxCachingFragmentActivity : MvxActivity
    {
        protected virtual FragmentReplaceMode ShouldReplaceCurrentFragment(IMvxCachedFragmentInfo newFragment, IMvxCachedFragmentInfo currentFragment, Bundle replacementBundle) =>
            FragmentReplaceMode.ReplaceFragment;

        public virtual void OnFragmentChanging(IMvxCachedFragmentInfo fragmentInfo, FragmentTransaction transaction) { }

        /// <summary>Shows the fragment in its frame, unless the fragment of that tag there is to stay.</summary>
        internal void ShowFragment(MvxViewModelRequest request, Type fragmentType, MvxFragmentAttribute attribute)
        {
            var info = new MvxCachedFragmentInfo(fragmentType.FullName, fragmentType, request.ViewModelType);
            var current = FragmentManager.Added.OfType<FullFragging.Fragments.MvxFragment>().LastOrDefault(f => f.ContainerId == attribute.FragmentContentId);
            if (current != null && current.Tag == info.Tag
                && ShouldReplaceCurrentFragment(info, new MvxCachedFragmentInfo(current.Tag, current.GetType(), current.ViewModel?.GetType()), null) == FragmentReplaceMode.NoReplacement)
                return;
            // Every show creates a new fragment and loads a new view model for it. MvvmCross's
            // caching activity keeps the fragments it has shown by tag and can reuse a cached one
            // when that tag is shown again.
            var fragment = (FullFragging.Fragments.MvxFragment)Activator.CreateInstance(fragmentType);
            fragment.ViewModel = Mvx.Resolve<IMvxApplication>().FindViewModelLocator(request).Load(request.ViewModelType, request.ParameterValues, null);
            var transaction = FragmentManager.BeginTransaction();
            OnFragmentChanging(info, transaction);
            transaction.Replace(attribute.FragmentContentId, fragment, info.Tag);
            if (attribute.AddToBackStack) transaction.AddToBackStack(info.Tag);
            transaction.Commit();
        }
    }

    public abstract class MvxCachingFragmentActivity<TViewModel> : MvxCachingFragmentActivity where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel
        {
            get => (TViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }

        internal override Type ViewModelType => typeof(TViewModel);
    }
}

namespace MvvmCross.Droid.FullFragging.Fragments
{
    public class MvxFragment : Fragment, IMvxAndroidBindingContextOwner
    {
        public MvxFragment() { BindingContext = new MvxAndroidBindingContext(() => Activity.LayoutInflater); }

        public IMvxAndroidBindingContext BindingContext { get; set; }

        public IMvxViewModel ViewModel
        {
            get => BindingContext.DataContext as IMvxViewModel;
            set => BindingContext.DataContext = value;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            BindingContext.ClearAllBindings();
        }
    }

    public class MvxFragment<TViewModel> : MvxFragment where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel
        {
            get => (TViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }
    }
}

namespace MvvmCross.Droid.Shared.Attributes
{
    /// <summary>Shows the fragment in the frame (fragmentContentId) of the activity of parentActivityViewModelType.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class MvxFragmentAttribute : Attribute
    {
        public MvxFragmentAttribute(Type parentActivityViewModelType, int fragmentContentId, bool addToBackStack = false)
        {
            ParentActivityViewModelType = parentActivityViewModelType;
            FragmentContentId = fragmentContentId;
            AddToBackStack = addToBackStack;
        }

        public Type ParentActivityViewModelType { get; }
        public int FragmentContentId { get; }
        public bool AddToBackStack { get; }
    }
}

namespace MvvmCross.Droid.Shared.Caching
{
    public enum FragmentReplaceMode { NoReplacement, ReplaceFragment, ReplaceFragmentAndViewModel }

    public interface IMvxCachedFragmentInfo
    {
        string Tag { get; }
        Type FragmentType { get; }
        Type ViewModelType { get; }
    }

    internal sealed class MvxCachedFragmentInfo : IMvxCachedFragmentInfo
    {
        public MvxCachedFragmentInfo(string tag, Type fragmentType, Type viewModelType)
        {
            Tag = tag;
            FragmentType = fragmentType;
            ViewModelType = viewModelType;
        }

        public string Tag { get; }
        public Type FragmentType { get; }
        public Type ViewModelType { get; }
    }
}

namespace MvvmCross.Droid.Shared.Presenter
{
    using MvvmCross.Droid.FullFragging.Caching;
    using MvvmCross.Droid.FullFragging.Fragments;

    /// <summary>A view model is shown as its activity (by the activity's view-model type) or as its fragment ([MvxFragment]:
    /// in its host activity's frame, the host started first when it is not the current activity). All on the UI thread.</summary>
    public class MvxFragmentsPresenter : IMvxAndroidViewPresenter
    {
        private const string LaunchData = "MvxLaunchData";
        /// <summary>
        /// Launch requests stay in this process-wide table, and only their counter key goes into
        /// the intent's MvxLaunchData extra. MvvmCross instead writes the serialized request itself
        /// into that extra, so here a request exists only in the process that started the activity.
        /// </summary>
        private static readonly Dictionary<string, MvxViewModelRequest> Requests = new Dictionary<string, MvxViewModelRequest>();
        private static int _nextRequest;
        private readonly List<Type> _types;
        private readonly List<MvxViewModelRequest> _waiting = new List<MvxViewModelRequest>();

        public MvxFragmentsPresenter(IEnumerable<Assembly> androidViewAssemblies)
        {
            _types = androidViewAssemblies.SelectMany(a => a.GetTypes()).Where(t => !t.IsAbstract).ToList();
        }

        public void Show(MvxViewModelRequest request) => OnUiThread(() =>
        {
            var fragment = FragmentFor(request.ViewModelType);
            if (fragment == null)
            {
                StartActivity(request);
                return;
            }
            var attribute = fragment.GetCustomAttribute<MvxFragmentAttribute>();
            if (AndroidHost.TopActivity is MvxCachingFragmentActivity host && !host.IsFinishing && host.ViewModelType == attribute.ParentActivityViewModelType)
                host.ShowFragment(request, fragment, attribute);
            else
            {
                _waiting.Add(request);
                StartActivity(new MvxViewModelRequest(attribute.ParentActivityViewModelType, new MvxBundle()));
            }
        });

        /// <summary>Finishes the view model's activity, or takes its fragment away (back off the back stack).</summary>
        public void Close(IMvxViewModel viewModel) => OnUiThread(() =>
        {
            foreach (var activity in AndroidHost.Activities.OfType<MvxActivity>().Reverse())
            {
                if (activity.ViewModel == viewModel)
                {
                    activity.Finish();
                    return;
                }
                var fragment = activity.FragmentManager.Added.OfType<MvxFragment>().LastOrDefault(f => f.ViewModel == viewModel);
                if (fragment == null) continue;
                if (activity.FragmentManager.ShownBy(fragment) != null) activity.FragmentManager.PopBackStack();
                else activity.FragmentManager.BeginTransaction().Remove(fragment).Commit();
                return;
            }
        });

        /// <summary>Shows the fragments that waited for this (host) activity.</summary>
        internal void ShowWaiting(MvxActivity activity)
        {
            if (!(activity is MvxCachingFragmentActivity host)) return;
            foreach (var request in _waiting.Where(r => FragmentFor(r.ViewModelType).GetCustomAttribute<MvxFragmentAttribute>().ParentActivityViewModelType == host.ViewModelType).ToList())
            {
                _waiting.Remove(request);
                host.ShowFragment(request, FragmentFor(request.ViewModelType), FragmentFor(request.ViewModelType).GetCustomAttribute<MvxFragmentAttribute>());
            }
        }

        internal static MvxViewModelRequest TakeRequest(Intent intent)
        {
            var key = intent?.GetStringExtra(LaunchData);
            lock (Requests)
            {
                if (key == null || !Requests.TryGetValue(key, out var request)) return null;
                // The entry is removed on its first read. A recreated activity, after a
                // configuration change or a restart of the process, finds no request here.
                // OnCreate then falls back to a new view model of the activity's own type with an
                // empty bundle, whereas MvvmCross would still find the serialized request in the
                // intent.
                Requests.Remove(key);
                return request;
            }
        }

        private void StartActivity(MvxViewModelRequest request)
        {
            var activity = _types.FirstOrDefault(t => typeof(MvxActivity).IsAssignableFrom(t) && ViewModelTypeOf(t) == request.ViewModelType)
                           ?? throw new InvalidOperationException("No view for " + request.ViewModelType.Name);
            var intent = new Intent(Application.Context, activity).AddFlags(ActivityFlags.NewTask);
            lock (Requests)
            {
                var key = (++_nextRequest).ToString();
                Requests[key] = request;
                intent.PutExtra(LaunchData, key);
            }
            Application.Context.StartActivity(intent);
        }

        private Type FragmentFor(Type viewModelType) =>
            _types.FirstOrDefault(t => typeof(MvxFragment).IsAssignableFrom(t) && t.IsDefined(typeof(MvxFragmentAttribute)) && ViewModelTypeOf(t) == viewModelType);

        /// <summary>The generic argument of the view's MvvmCross base (MvxFragment&lt;T&gt;, MvxCachingFragmentActivity&lt;T&gt;).</summary>
        private static Type ViewModelTypeOf(Type view)
        {
            for (var type = view; type != null; type = type.BaseType)
                if (type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(MvxFragment<>) || type.GetGenericTypeDefinition() == typeof(MvxCachingFragmentActivity<>)))
                    return type.GetGenericArguments()[0];
            return null;
        }

        private static void OnUiThread(Action action)
        {
            if (Looper.MyLooper() == Looper.MainLooper) action();
            else Application.SynchronizationContext.Post(_ => action(), null);
        }
    }
}

namespace MvvmCross.Core.Platform
{
    /// <summary>(The namespace is MvvmCross's; nothing of it is used.)</summary>
    internal static class Namespace
    {
    }
}

namespace MvvmCross.Platform.Platform
{
    /// <summary>(The namespace is MvvmCross's; nothing of it is used.)</summary>
    internal static class Namespace
    {
    }
}

namespace MvvmCross.Platform.Plugins
{
    /// <summary>(The namespace is MvvmCross's; nothing of it is used.)</summary>
    internal static class Namespace
    {
    }
}

namespace MvvmCross.Platform.Droid.Platform
{
    /// <summary>(The namespace is MvvmCross's; nothing of it is used.)</summary>
    internal static class Namespace
    {
    }
}

namespace MvvmCross.Platform.Droid.Views
{
    /// <summary>(The namespace is MvvmCross's; nothing of it is used.)</summary>
    internal static class Namespace
    {
    }
}
