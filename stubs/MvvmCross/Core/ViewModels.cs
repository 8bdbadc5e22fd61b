// Stand-in for MvvmCross 5 (MvvmCross.Core.ViewModels): view models, commands, bundles, the application
// and the view-model locator, written from the program's calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using MvvmCross.Core.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.IoC;

namespace MvvmCross.Core.ViewModels
{
    public interface IMvxCommand : ICommand
    {
        void Execute();
    }

    public class MvxCommand : IMvxCommand
    {
        private readonly Action _execute;

        public MvxCommand(Action execute)
        {
            _execute = execute;
        }

        /// <summary>
        /// Handlers given to CanExecuteChanged are dropped, so the event never fires in this stub,
        /// unlike MvvmCross, whose MvxCommand raises it from RaiseCanExecuteChanged.
        /// </summary>
        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _execute();

        public void Execute() => _execute();
    }

    /// <summary>Navigation parameters: each property of the argument object as a string.</summary>
    public interface IMvxBundle
    {
        IDictionary<string, string> Data { get; }
        T Read<T>() where T : new();
    }

    public class MvxBundle : IMvxBundle
    {
        public MvxBundle(IDictionary<string, string> data = null)
        {
            Data = data ?? new Dictionary<string, string>();
        }

        public IDictionary<string, string> Data { get; }

        public static MvxBundle FromObject(object values)
        {
            var data = new Dictionary<string, string>();
            if (values != null)
            {
                foreach (var property in values.GetType().GetProperties().Where(p => p.CanRead))
                {
                    var value = property.GetValue(values);
                    if (value != null) data[property.Name] = Convert.ToString(value, CultureInfo.InvariantCulture);
                }
            }
            return new MvxBundle(data);
        }

        /// <summary>A new T whose settable properties take the bundle's values of the same name.</summary>
        public T Read<T>() where T : new()
        {
            var result = new T();
            foreach (var property in typeof(T).GetProperties().Where(p => p.CanWrite))
            {
                if (!Data.TryGetValue(property.Name, out var text)) continue;
                var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                var value = type.IsEnum ? Enum.Parse(type, text) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
                property.SetValue(result, value);
            }
            return result;
        }
    }

    public class MvxViewModelRequest
    {
        public MvxViewModelRequest(Type viewModelType, IMvxBundle parameterValues)
        {
            ViewModelType = viewModelType;
            ParameterValues = parameterValues;
        }

        public Type ViewModelType { get; }
        public IMvxBundle ParameterValues { get; }
    }

    public interface IMvxViewModel
    {
        void Init(IMvxBundle parameters);
        void Start();
    }

    public abstract class MvxNotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            var body = property.Body as MemberExpression ?? (MemberExpression)((UnaryExpression)property.Body).Operand;
            RaisePropertyChanged(body.Member.Name);
        }

        public void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>Shows and closes view models through the registered view presenter.</summary>
    public abstract class MvxNavigatingObject : MvxNotifyPropertyChanged
    {
        protected bool ShowViewModel<TViewModel>(object parameterValuesObject = null) where TViewModel : IMvxViewModel
        {
            var request = new MvxViewModelRequest(typeof(TViewModel), MvxBundle.FromObject(parameterValuesObject));
            // This stub hands the request straight to the presenter on the calling thread, unlike
            // MvvmCross, which passes it through the view dispatcher to be shown on the UI thread.
            Mvx.Resolve<IMvxViewPresenter>().Show(request);
            return true;
        }

        public bool Close(IMvxViewModel viewModel)
        {
            Mvx.Resolve<IMvxViewPresenter>().Close(viewModel);
            return true;
        }
    }

    public abstract class MvxViewModel : MvxNavigatingObject, IMvxViewModel
    {
        public void Init(IMvxBundle parameters)
        {
            InitFromBundle(parameters ?? new MvxBundle());
        }

        protected virtual void InitFromBundle(IMvxBundle parameters)
        {
        }

        public virtual void Start()
        {
        }
    }

    public interface IMvxViewModelLocator
    {
        IMvxViewModel Load(Type viewModelType, IMvxBundle parameterValues, IMvxBundle savedState);
    }

    public class MvxDefaultViewModelLocator : IMvxViewModelLocator
    {
        public virtual IMvxViewModel Load(Type viewModelType, IMvxBundle parameterValues, IMvxBundle savedState)
        {
            var viewModel = (IMvxViewModel)Mvx.IocConstruct(viewModelType);
            RunViewModelLifecycle(viewModel, parameterValues, savedState);
            return viewModel;
        }

        /// <summary>
        /// savedState is ignored in this stub; MvvmCross also reloads the view model from a
        /// non-null saved-state bundle before calling Start.
        /// </summary>
        protected void RunViewModelLifecycle(IMvxViewModel viewModel, IMvxBundle parameterValues, IMvxBundle savedState)
        {
            viewModel.Init(parameterValues);
            viewModel.Start();
        }
    }

    public interface IMvxApplication
    {
        void Initialize();
        IMvxViewModelLocator FindViewModelLocator(MvxViewModelRequest request);
    }

    public abstract class MvxApplication : IMvxApplication
    {
        private IMvxViewModelLocator _defaultLocator;

        public virtual void Initialize()
        {
        }

        /// <summary>The concrete classes of the application's own assembly.</summary>
        protected IEnumerable<Type> CreatableTypes()
        {
            return GetType().Assembly.CreatableTypes();
        }

        protected virtual IMvxViewModelLocator CreateDefaultViewModelLocator()
        {
            return new MvxDefaultViewModelLocator();
        }

        public IMvxViewModelLocator FindViewModelLocator(MvxViewModelRequest request)
        {
            return _defaultLocator ?? (_defaultLocator = CreateDefaultViewModelLocator());
        }
    }

    public interface IMvxAppStart
    {
        void Start(object hint = null);
    }

    public class MvxAppStart<TViewModel> : MvxNavigatingObject, IMvxAppStart where TViewModel : IMvxViewModel
    {
        public void Start(object hint = null)
        {
            ShowViewModel<TViewModel>(hint);
        }
    }
}

namespace MvvmCross.Core.Views
{
    using MvvmCross.Core.ViewModels;

    public interface IMvxView
    {
        IMvxViewModel ViewModel { get; set; }
    }

    /// <summary>Turns view-model requests into views; the platform part registers one.</summary>
    public interface IMvxViewPresenter
    {
        void Show(MvxViewModelRequest request);
        void Close(IMvxViewModel viewModel);
    }
}
