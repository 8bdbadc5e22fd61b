/*
 * Abstract base for the view models. It sets IsShown in OnViewShowing and clears it in
 * OnViewHiding, so overrides must call base to keep the flag correct. Settings is static, so every
 * subclass reads the same SystemSettings object.
 */
using PritaRen.Core.Models;
using PritaRen.Core.simple_ioc;
using PritaRen.Core.Utils;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using PropertyChanged;
using Newtonsoft.Json;
using System.CodeDom.Compiler;

namespace PritaRen.Core
{  
    public abstract class PritaRenViewModel : INotifyPropertyChanged
	{
        protected static SystemSettings Settings { get; set; } 

        private MonitorStatus _monitor;
        public MonitorStatus MonitorStatus { 
            get
            {
                if (_monitor == null)
                {
                    // The container is asked only on the first read; the result is then cached per
                    // instance.
                    _monitor = Globals.IoC.Resolve<MonitorStatus>();
                }
                return _monitor;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public bool IsShown { get; private set; } = false;

        public virtual void Start()
		{
		}

        protected bool Close(PritaRenViewModel viewModel)
        {
            return false;
        }

        public virtual void OnViewShowing()
        {
            IsShown = true;
        }

        public virtual void OnViewHiding()
        {
            IsShown = false;
        }
        /// <summary>
        /// The default does nothing with the JSON string.
        /// </summary>
        public virtual void InitFromBundle(string jsonParams)
        {
            // Optionally Implement in subclasses.
        }
    }

    
}
