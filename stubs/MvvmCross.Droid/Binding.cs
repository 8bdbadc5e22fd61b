// Stand-in for MvvmCross 5's data binding (MvvmCross.Binding, .Binding.Droid): binding contexts, the layouts'
// local:MvxBind attributes, the fluent binding set, target bindings and their registry, value converters.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Input;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Target;
using MvvmCross.Platform;
using MvvmCross.Platform.Converters;

namespace MvvmCross.Binding
{
    public enum MvxBindingMode { Default, TwoWay, OneWay, OneTime, OneWayToSource }

    /// <summary>One binding between a source path on the data context and a target (a view's property, event or custom target).</summary>
    internal sealed class MvxBinding : IDisposable
    {
        private readonly IMvxTargetBinding _target;
        private readonly string[] _path;
        private readonly IMvxValueConverter _converter;
        private readonly object _parameter;
        private readonly MvxBindingMode _mode;
        private readonly List<(INotifyPropertyChanged Source, PropertyChangedEventHandler Handler)> _listening = new List<(INotifyPropertyChanged, PropertyChangedEventHandler)>();
        private object _root;
        private bool _setOnce;

        public MvxBinding(IMvxTargetBinding target, string path, IMvxValueConverter converter, object parameter, MvxBindingMode mode)
        {
            _target = target;
            _path = string.IsNullOrWhiteSpace(path) || path.Trim() == "." ? new string[0] : path.Trim().Split('.');
            _converter = converter;
            _parameter = parameter;
            _mode = mode == MvxBindingMode.Default ? target.DefaultMode : mode;
            if (_mode == MvxBindingMode.TwoWay || _mode == MvxBindingMode.OneWayToSource)
            {
                target.ValueChanged += (s, e) => UpdateSource(e.Value);
                target.SubscribeToEvents();
            }
        }

        public void SetSource(object root)
        {
            _root = root;
            Listen();
            if (_mode == MvxBindingMode.OneWayToSource) return;
            UpdateTarget();
        }

        /// <summary>Follows the path, listening to each object on it for the next name's change.</summary>
        private void Listen()
        {
            StopListening();
            var value = _root;
            for (var i = 0; i < _path.Length && value != null; i++)
            {
                var name = Name(_path[i]);
                if (value is INotifyPropertyChanged notifying)
                {
                    PropertyChangedEventHandler handler = (s, e) =>
                    {
                        if (!string.IsNullOrEmpty(e.PropertyName) && e.PropertyName != name) return;
                        Listen();
                        if (_mode != MvxBindingMode.OneTime && _mode != MvxBindingMode.OneWayToSource) UpdateTarget();
                    };
                    notifying.PropertyChanged += handler;
                    _listening.Add((notifying, handler));
                }
                value = Step(value, _path[i]);
            }
        }

        private static string Name(string segment) => segment.Split('[')[0];

        /// <summary>The public property of that name, the most derived one where a class hides another.</summary>
        internal static PropertyInfo Property(Type type, string name)
        {
            for (; type != null; type = type.BaseType)
            {
                var property = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (property != null) return property;
            }
            return null;
        }

        /// <summary>One step of a path: a property, then an index when it has one (Items[2]).</summary>
        private static object Step(object value, string segment)
        {
            var property = Property(value.GetType(), Name(segment));
            if (property == null) return null;
            value = property.GetValue(value);
            var bracket = segment.IndexOf('[');
            if (bracket < 0 || value == null) return value;
            // Only integer indexes into an IList are followed here; MvvmCross's source paths also
            // take string keys, as on a dictionary.
            var index = int.Parse(segment.Substring(bracket + 1).TrimEnd(']'), CultureInfo.InvariantCulture);
            return value is System.Collections.IList list && index < list.Count ? list[index] : null;
        }

        private void UpdateTarget()
        {
            if (_mode == MvxBindingMode.OneTime && _setOnce) return;
            _setOnce = true;
            var value = _path.Aggregate(_root, (v, segment) => v == null ? null : Step(v, segment));
            if (_converter != null) value = _converter.Convert(value, _target.TargetType, _parameter, CultureInfo.CurrentUICulture);
            if (Looper.MyLooper() == Looper.MainLooper) Set(value);
            else Application.SynchronizationContext.Post(_ => Set(value), null);
        }

        private void Set(object value)
        {
            try
            {
                _target.SetValue(value);
            }
            catch (Exception e)
            {
                AndroidHost.Log.WriteLine("MvxBind: problem setting the target of " + string.Join(".", _path) + ": " + e.Message);
            }
        }

        /// <summary>A change of the target goes to the source's last property (converted back, made its type).</summary>
        private void UpdateSource(object value)
        {
            try
            {
                if (_path.Length == 0) return;
                var owner = _path.Take(_path.Length - 1).Aggregate(_root, (v, segment) => v == null ? null : Step(v, segment));
                var property = owner == null ? null : Property(owner.GetType(), Name(_path[_path.Length - 1]));
                if (property == null || !property.CanWrite) return;
                if (_converter != null) value = _converter.ConvertBack(value, property.PropertyType, _parameter, CultureInfo.CurrentUICulture);
                property.SetValue(owner, MvxTargetBinding.MakeSafe(value, property.PropertyType));
            }
            catch (Exception e)
            {
                AndroidHost.Log.WriteLine("MvxBind: problem setting the source " + string.Join(".", _path) + ": " + (e.InnerException ?? e).Message);
            }
        }

        private void StopListening()
        {
            foreach (var (source, handler) in _listening) source.PropertyChanged -= handler;
            _listening.Clear();
        }

        public void Dispose()
        {
            StopListening();
            _target.Dispose();
        }

        /// <summary>The bindings of a local:MvxBind text: "Target Source[, Converter=Name][, ConverterParameter=P][, Mode=M]; ...".</summary>
        internal static IEnumerable<MvxBinding> Parse(object view, string text)
        {
            foreach (var part in text.Split(';').Select(p => p.Trim()).Where(p => p.Length > 0))
            {
                var space = part.IndexOf(' ');
                var targetName = space < 0 ? part : part.Substring(0, space);
                // Clauses are split on every comma, even inside quotes, so a ConverterParameter
                // holding a comma is cut short here, while MvvmCross's own parser keeps quoted
                // text whole.
                var clauses = (space < 0 ? "" : part.Substring(space + 1)).Split(',').Select(c => c.Trim()).ToList();
                string converter = null, parameter = null;
                var mode = MvxBindingMode.Default;
                foreach (var clause in clauses.Skip(1))
                {
                    var pair = clause.Split('=');
                    var value = pair.Length > 1 ? pair[1].Trim().Trim('\'', '"') : "";
                    switch (pair[0].Trim())
                    {
                        case "Converter": converter = value; break;
                        // The parameter always stays a string here, while MvvmCross's parser reads
                        // unquoted numbers and true/false as values. Clauses other than Converter,
                        // ConverterParameter and Mode, such as FallbackValue, are silently ignored
                        // by this stub.
                        case "ConverterParameter": parameter = value; break;
                        case "Mode": mode = (MvxBindingMode)Enum.Parse(typeof(MvxBindingMode), value); break;
                    }
                }
                var binding = Create(view, targetName, clauses[0], converter == null ? null : Converters.Find(converter), parameter, mode);
                if (binding != null) yield return binding;
            }
        }

        internal static MvxBinding Create(object target, string targetName, string path, IMvxValueConverter converter, object parameter, MvxBindingMode mode)
        {
            var targetBinding = MvxTargetBindingFactoryRegistry.Current.Create(target, targetName);
            if (targetBinding != null) return new MvxBinding(targetBinding, path, converter, parameter, mode);
            AndroidHost.Log.WriteLine("MvxBind: no target " + targetName + " on " + target.GetType().Name);
            return null;
        }
    }

    /// <summary>Value converters by name: NameValueConverter (or NameConverter) of the app's assemblies.</summary>
    internal static class Converters
    {
        internal static readonly List<Assembly> Assemblies = new List<Assembly>();
        private static readonly Dictionary<string, IMvxValueConverter> Found = new Dictionary<string, IMvxValueConverter>();

        public static IMvxValueConverter Find(string name)
        {
            lock (Found)
            {
                if (Found.TryGetValue(name, out var converter)) return converter;
                var type = Assemblies.SelectMany(a => a.GetTypes()).FirstOrDefault(t => typeof(IMvxValueConverter).IsAssignableFrom(t) && !t.IsAbstract
                                                                                       && (t.Name == name + "ValueConverter" || t.Name == name + "Converter"));
                if (type == null) AndroidHost.Log.WriteLine("MvxBind: no value converter " + name);
                return Found[name] = type == null ? null : (IMvxValueConverter)Activator.CreateInstance(type);
            }
        }

        public static void Reset(IEnumerable<Assembly> assemblies)
        {
            lock (Found)
            {
                Found.Clear();
                Assemblies.Clear();
                Assemblies.AddRange(assemblies.Distinct());
            }
        }
    }
}

namespace MvvmCross.Binding.Bindings.Target
{
    public class MvxTargetChangedEventArgs : EventArgs
    {
        public MvxTargetChangedEventArgs(object value) { Value = value; }

        public object Value { get; }
    }

    public interface IMvxTargetBinding : IDisposable
    {
        Type TargetType { get; }
        MvxBindingMode DefaultMode { get; }
        void SetValue(object value);
        void SubscribeToEvents();
        event EventHandler<MvxTargetChangedEventArgs> ValueChanged;
    }

    public abstract class MvxTargetBinding : IMvxTargetBinding
    {
        protected MvxTargetBinding(object target) { Target = target; }

        protected object Target { get; }
        public abstract Type TargetType { get; }
        public virtual MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        public event EventHandler<MvxTargetChangedEventArgs> ValueChanged;

        public abstract void SetValue(object value);

        public virtual void SubscribeToEvents() { }

        protected virtual void FireValueChanged(object newValue) => ValueChanged?.Invoke(this, new MvxTargetChangedEventArgs(newValue));

        public void Dispose() => Dispose(true);

        protected virtual void Dispose(bool isDisposing) { }

        /// <summary>A value made the given type: text for strings, numbers and enums converted, the default for null.</summary>
        internal static object MakeSafe(object value, Type type)
        {
            var plain = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null) return type.IsValueType && plain == type ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value)) return value;
            if (plain == typeof(string)) return System.Convert.ToString(value, CultureInfo.CurrentUICulture);
            if (plain.IsEnum) return value is string name ? Enum.Parse(plain, name) : Enum.ToObject(plain, value);
            return System.Convert.ChangeType(value, plain, CultureInfo.CurrentUICulture);
        }
    }

    /// <summary>Sets the target with a value made its type; changes the target makes while being set are not reported.</summary>
    public abstract class MvxConvertingTargetBinding : MvxTargetBinding
    {
        private bool _isUpdatingTarget;

        protected MvxConvertingTargetBinding(object target) : base(target) { }

        public override void SetValue(object value)
        {
            if (Target == null) return;
            _isUpdatingTarget = true;
            try { SetValueImpl(Target, MakeSafe(value, TargetType)); }
            finally { _isUpdatingTarget = false; }
        }

        protected abstract void SetValueImpl(object target, object value);

        protected override void FireValueChanged(object newValue)
        {
            if (!_isUpdatingTarget) base.FireValueChanged(newValue);
        }
    }

    /// <summary>A view's property; two-way where the view reports its changes (an XxxChanged event, or Android's own).</summary>
    internal sealed class MvxPropertyTargetBinding : MvxConvertingTargetBinding
    {
        private static readonly Dictionary<string, string> AndroidEvents = new Dictionary<string, string>
        {
            ["Checked"] = "CheckedChange", ["Text"] = "AfterTextChanged", ["Progress"] = "ProgressChanged", ["SelectedItemPosition"] = "ItemSelected"
        };

        private readonly PropertyInfo _property;
        private readonly EventInfo _event;
        private Delegate _handler;

        private MvxPropertyTargetBinding(object target, PropertyInfo property, EventInfo changed) : base(target)
        {
            _property = property;
            _event = changed;
        }

        public static MvxPropertyTargetBinding Create(object target, string name)
        {
            var property = MvxBinding.Property(target.GetType(), name);
            if (property == null) return null;
            var type = target.GetType();
            return new MvxPropertyTargetBinding(target, property, type.GetEvent(name + "Changed") ?? (AndroidEvents.TryGetValue(name, out var e) ? type.GetEvent(e) : null));
        }

        public override Type TargetType => _property.PropertyType;
        public override MvxBindingMode DefaultMode => _event != null ? MvxBindingMode.TwoWay : MvxBindingMode.OneWay;

        protected override void SetValueImpl(object target, object value)
        {
            if (_property.CanWrite) _property.SetValue(target, value);
            else if (target is AdapterView adapterView && _property.Name == "SelectedItemPosition") adapterView.SetSelection((int)value);
        }

        public override void SubscribeToEvents()
        {
            if (_event == null) return;
            var parameters = _event.EventHandlerType.GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType)).ToArray();
            _handler = Expression.Lambda(_event.EventHandlerType, Expression.Call(Expression.Constant(this), typeof(MvxPropertyTargetBinding).GetMethod(nameof(OnChanged), BindingFlags.NonPublic | BindingFlags.Instance)), parameters).Compile();
            _event.AddEventHandler(Target, _handler);
        }

        private void OnChanged() => FireValueChanged(_property.GetValue(Target));

        protected override void Dispose(bool isDisposing)
        {
            if (_handler != null) _event.RemoveEventHandler(Target, _handler);
        }
    }
}

namespace MvvmCross.Binding.Droid.Target
{
    public abstract class MvxAndroidTargetBinding : MvxConvertingTargetBinding
    {
        protected MvxAndroidTargetBinding(object target) : base(target) { }
    }

    /// <summary>Click runs the bound command; the view is enabled while the command can run.</summary>
    internal sealed class MvxViewClickBinding : MvxAndroidTargetBinding
    {
        private ICommand _command;

        public MvxViewClickBinding(View view) : base(view) { view.Click += OnClick; }

        public override Type TargetType => typeof(ICommand);

        private void OnClick(object sender, EventArgs e)
        {
            if (_command != null && _command.CanExecute(null)) _command.Execute(null);
        }

        protected override void SetValueImpl(object target, object value)
        {
            if (_command != null) _command.CanExecuteChanged -= Refresh;
            _command = value as ICommand;
            if (_command != null) _command.CanExecuteChanged += Refresh;
            Refresh(null, EventArgs.Empty);
        }

        private void Refresh(object sender, EventArgs e) => ((View)Target).Enabled = _command != null && _command.CanExecute(null);

        protected override void Dispose(bool isDisposing)
        {
            ((View)Target).Click -= OnClick;
            if (_command != null) _command.CanExecuteChanged -= Refresh;
        }
    }

    /// <summary>Visible (or Hidden): a truthy value shows (hides) the view; hidden is gone.</summary>
    internal sealed class MvxViewVisibleBinding : MvxAndroidTargetBinding
    {
        private readonly bool _hidden;

        public MvxViewVisibleBinding(View view, bool hidden) : base(view) { _hidden = hidden; }

        public override Type TargetType => typeof(object);

        protected override void SetValueImpl(object target, object value)
        {
            var truthy = value switch
            {
                null => false,
                bool b => b,
                string s => s.Length > 0,
                IConvertible c => c.ToDouble(CultureInfo.InvariantCulture) != 0,
                _ => true
            };
            ((View)target).Visibility = truthy != _hidden ? ViewStates.Visible : ViewStates.Gone;
        }
    }
}

namespace MvvmCross.Binding.Bindings.Target.Construction
{
    public interface IMvxPluginTargetBindingFactory
    {
        /// <summary>The binding for that target and name; null when this factory makes none.</summary>
        IMvxTargetBinding CreateBinding(object target, string targetName);
    }

    public interface IMvxTargetBindingFactoryRegistry
    {
        void RegisterFactory(IMvxPluginTargetBindingFactory factory);
    }

    public class MvxCustomBindingFactory<TTarget> : IMvxPluginTargetBindingFactory where TTarget : class
    {
        private readonly string _name;
        private readonly Func<TTarget, IMvxTargetBinding> _creator;

        public MvxCustomBindingFactory(string targetFakePropertyName, Func<TTarget, IMvxTargetBinding> targetBindingCreator)
        {
            _name = targetFakePropertyName;
            _creator = targetBindingCreator;
        }

        public IMvxTargetBinding CreateBinding(object target, string targetName) =>
            target is TTarget typed && targetName == _name ? _creator(typed) : null;
    }

    public static class MvxTargetBindingFactoryRegistryExtensions
    {
        public static void RegisterCustomBindingFactory<TTarget>(this IMvxTargetBindingFactoryRegistry registry, string customName, Func<TTarget, IMvxTargetBinding> creator)
            where TTarget : class => registry.RegisterFactory(new MvxCustomBindingFactory<TTarget>(customName, creator));
    }

    /// <summary>Custom targets (the last registered wins), then Click, then the view's own properties.</summary>
    internal sealed class MvxTargetBindingFactoryRegistry : IMvxTargetBindingFactoryRegistry
    {
        internal static MvxTargetBindingFactoryRegistry Current = new MvxTargetBindingFactoryRegistry();
        private readonly List<IMvxPluginTargetBindingFactory> _factories = new List<IMvxPluginTargetBindingFactory>();

        public void RegisterFactory(IMvxPluginTargetBindingFactory factory) => _factories.Add(factory);

        public IMvxTargetBinding Create(object target, string name)
        {
            for (var i = _factories.Count - 1; i >= 0; i--)
            {
                var binding = _factories[i].CreateBinding(target, name);
                if (binding != null) return binding;
            }
            // Click is the only built-in target here. MvvmCross also registers Visible and Hidden
            // for views, but nothing in this registry maps them to MvxViewVisibleBinding, so they
            // fall through to a view property of that name.
            if (name == "Click" && target is View view) return new MvxViewClickBinding(view);
            return MvxPropertyTargetBinding.Create(target, name);
        }
    }
}

namespace MvvmCross.Binding.BindingContext
{
    public interface IMvxBindingContext
    {
        object DataContext { get; set; }
        void ClearBindings(object clearKey);
        void ClearAllBindings();
    }

    public interface IMvxBindingContextOwner
    {
        IMvxAndroidBindingContext BindingContext { get; set; }
    }

    public static class MvxBindingContextOwnerExtensions
    {
        public static MvxFluentBindingDescriptionSet<TOwner, TSource> CreateBindingSet<TOwner, TSource>(this TOwner owner) where TOwner : class, IMvxBindingContextOwner =>
            new MvxFluentBindingDescriptionSet<TOwner, TSource>(owner);

        public static void ClearBindings(this IMvxBindingContextOwner owner, object clearKey) => owner.BindingContext.ClearBindings(clearKey);
    }

    public class MvxFluentBindingDescriptionSet<TOwner, TSource> where TOwner : class, IMvxBindingContextOwner
    {
        private readonly TOwner _owner;
        private readonly List<Action<IMvxAndroidBindingContext>> _bindings = new List<Action<IMvxAndroidBindingContext>>();

        public MvxFluentBindingDescriptionSet(TOwner owner) { _owner = owner; }

        public MvxFluentBindingDescription<TTarget, TSource> Bind<TTarget>(TTarget target) where TTarget : class
        {
            var description = new MvxFluentBindingDescription<TTarget, TSource>(target);
            _bindings.Add(description.Apply);
            return description;
        }

        public void Apply()
        {
            foreach (var apply in _bindings) apply(_owner.BindingContext);
        }
    }

    public class MvxFluentBindingDescription<TTarget, TSource> where TTarget : class
    {
        private readonly TTarget _target;
        private string _targetName, _sourcePath;
        private object _clearKey;

        public MvxFluentBindingDescription(TTarget target) { _target = target; }

        public MvxFluentBindingDescription<TTarget, TSource> For(Expression<Func<TTarget, object>> targetPropertyPath)
        {
            var body = targetPropertyPath.Body is UnaryExpression unary ? unary.Operand : targetPropertyPath.Body;
            _targetName = ((MemberExpression)body).Member.Name;
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> To(string sourcePropertyPath)
        {
            _sourcePath = sourcePropertyPath;
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> WithClearBindingKey(object clearBindingKey)
        {
            _clearKey = clearBindingKey;
            return this;
        }

        internal void Apply(IMvxAndroidBindingContext context)
        {
            // Each fluent binding here gets no converter and the target's default mode, whereas
            // MvvmCross's fluent description offers WithConversion, OneWay and TwoWay. When For
            // was not called, _targetName stays null and no default target is chosen, unlike
            // MvvmCross, which falls back to the view type's default binding property.
            var binding = MvxBinding.Create(_target, _targetName, _sourcePath, null, null, MvxBindingMode.Default);
            if (binding != null) ((MvxAndroidBindingContext)context).Add(_clearKey ?? _target, binding);
        }
    }
}

namespace MvvmCross.Binding.Droid.BindingContext
{
    using MvvmCross.Binding.BindingContext;

    public interface IMvxAndroidBindingContext : IMvxBindingContext
    {
    }

    /// <summary>The data context of a view (activity or fragment) and the bindings made to it, by clear key.</summary>
    internal sealed class MvxAndroidBindingContext : IMvxAndroidBindingContext
    {
        private readonly Func<LayoutInflater> _inflater;
        private readonly List<(object Key, MvxBinding Binding)> _bindings = new List<(object, MvxBinding)>();
        private object _dataContext;

        public MvxAndroidBindingContext(Func<LayoutInflater> inflater) { _inflater = inflater; }

        public LayoutInflater LayoutInflater => _inflater();

        public object DataContext
        {
            get => _dataContext;
            set
            {
                _dataContext = value;
                foreach (var (_, binding) in _bindings.ToList()) binding.SetSource(value);
            }
        }

        internal void Add(object key, MvxBinding binding)
        {
            _bindings.Add((key, binding));
            binding.SetSource(_dataContext);
        }

        public void ClearBindings(object clearKey)
        {
            foreach (var entry in _bindings.Where(b => b.Key == clearKey).ToList())
            {
                entry.Binding.Dispose();
                _bindings.Remove(entry);
            }
        }

        public void ClearAllBindings()
        {
            foreach (var (_, binding) in _bindings) binding.Dispose();
            _bindings.Clear();
        }
    }

    /// <summary>While registered, the binding context that views inflated (their local:MvxBind) are bound to.</summary>
    public sealed class MvxBindingContextStackRegistration<TBindingContext> : IDisposable where TBindingContext : IMvxBindingContext
    {
        public MvxBindingContextStackRegistration(TBindingContext toRegister)
        {
            LayoutInflater.Inflated = MvxBindingContextOwnerExtensions.BindInflated;
            lock (MvxBindingContextOwnerExtensions.Stack) MvxBindingContextOwnerExtensions.Stack.Push(toRegister);
        }

        public void Dispose()
        {
            lock (MvxBindingContextOwnerExtensions.Stack) MvxBindingContextOwnerExtensions.Stack.Pop();
        }
    }

    public interface IMvxAndroidBindingContextOwner : IMvxBindingContextOwner
    {
    }

    public static class MvxBindingContextOwnerExtensions
    {
        internal static readonly Stack<IMvxBindingContext> Stack = new Stack<IMvxBindingContext>();

        /// <summary>Inflates the layout and binds each of its views' local:MvxBind to the owner's data context.</summary>
        public static View BindingInflate(this IMvxAndroidBindingContextOwner owner, int resourceId, ViewGroup viewGroup)
        {
            var context = (MvxAndroidBindingContext)owner.BindingContext;
            using (new MvxBindingContextStackRegistration<IMvxAndroidBindingContext>(context))
                return context.LayoutInflater.Inflate(resourceId, viewGroup, viewGroup != null);
        }

        internal static void BindInflated(IList<View> views)
        {
            MvxAndroidBindingContext context;
            lock (Stack) context = Stack.Count == 0 ? null : Stack.Peek() as MvxAndroidBindingContext;
            foreach (var view in views)
            {
                var text = view.Attributes?.GetAttributeValue(null, "MvxBind");
                if (text != null && context != null)
                    foreach (var binding in MvxBinding.Parse(view, text)) context.Add(view, binding);
            }
        }
    }
}

namespace MvvmCross.Binding.Droid.Views
{
    /// <summary>(The namespace is MvvmCross's; nothing of it is used.)</summary>
    internal static class Namespace
    {
    }
}
