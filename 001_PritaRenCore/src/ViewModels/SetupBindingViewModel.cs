/*
 * Lets the user pick a frame rate and bind the receiver through the CP service. The frame-rate
 * picker works by index, and what each index means depends on the receiver: two channels allow 5.5
 * ms, and DSM2-only support makes 16.5 ms the default. StartBinding asks the service to bind and
 * starts a background poll. The poll, the abort and the service calls all lock on the service
 * object, and the stored callback doubles as the token that tells a poll whether it is still
 * current. On success the bind type and its matching frame rate are saved to the model.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.Platform;
using PritaRen.Core.Models;
using PritaRen.Core.Services;

namespace PritaRen.Core.ViewModels
{
    public class SetupBindingViewModel : PritaRenViewModel
    {
        private const int _MAX_BINDING_TIME = 10000;
        private const int _CHECK_INTERVAL = 500;

        /// <summary>
        /// Also serves as the lock object for the shared binding state below.
        /// </summary>
        private readonly ICPService _cp = Mvx.Resolve<ICPService>();

        private Task _currentBindingTask;
        private Action<EBindState,BindType> _bindingCompleteCallback;

        public int FrameRateIndex
        {
            // For a two-channel receiver the list is 5.5, 11 and 22 ms, so 22 ms gives index 2;
            // otherwise the list is the default rate and 22 ms, so 22 ms gives 1, and 11 or 16.5
            // ms fall to index 0.
            get
            {
                switch (PreferredFrameRate)
                { 
                    case EFrameRate.FRAMERATE_11_MS: return Supports_5_5ms_Framerate ? 1 : 0;
                    case EFrameRate.FRAMERATE_22_MS: return Supports_5_5ms_Framerate ? 2 : 1;
                    case EFrameRate.FRAMERATE_5_5_MS:
                    default: return 0;
                }
            }
            set
            {
                // Index 0 maps to DefaultFrameRate, not to a fixed rate; an index other than 0, 1
                // or 2 leaves the rate as it is but still raises the notification.
                if (FrameRateIndex == value) { return; }
                switch (value) 
                {  
                    case 0: PreferredFrameRate = DefaultFrameRate; break;
                    case 1: PreferredFrameRate = Supports_5_5ms_Framerate ? EFrameRate.FRAMERATE_11_MS : EFrameRate.FRAMERATE_22_MS; break;
                    case 2: PreferredFrameRate = EFrameRate.FRAMERATE_22_MS; break;
                }
                RaisePropertyChanged("FrameRateIndex");
            }
        }

        public static bool Supports_5_5ms_Framerate
        {
            get { return PritaRenViewModel.Settings.CurrentModel.ReceiverNumChannels == 2; }
        }

        public static bool Supports_16_5ms_Framerate
        {
            get { return PritaRenViewModel.Settings.CurrentModel.ReceiverSupportsDSM2Only; }
        }
            
        /// <summary>
        /// Evaluated once, at construction, from the model that is current at that time.
        /// </summary>
        private EFrameRate _preferredFrameRate = DefaultFrameRate; 
        public EFrameRate PreferredFrameRate
        {
            get { return _preferredFrameRate;}
            set
            {
                if (Equals(_preferredFrameRate, value)) return;
                _preferredFrameRate = value;
                // Both notifications are raised because the index is derived from this value.
                RaisePropertyChanged("FrameRateIndex");
                RaisePropertyChanged("PreferredFrameRate");
            }
        }

        private static EFrameRate DefaultFrameRate
        {
            get
            {
                EFrameRate rate;
                // A DSM2-only receiver gets 16.5 ms first, even with two channels; otherwise two
                // channels give 5.5 ms and any other receiver gets 11 ms.
                if(Supports_16_5ms_Framerate)
                {
                    rate = EFrameRate.FRAMERATE_16_5_MS;
                } 
                else
                {
                    rate = (Supports_5_5ms_Framerate) ? EFrameRate.FRAMERATE_5_5_MS : EFrameRate.FRAMERATE_11_MS;
                }

                return rate;
            }
        }

        public void ValidateFrameRate()
        {
            // Either rate the current receiver cannot use falls back to 11 ms; 11 and 22 ms are
            // left alone.
            if (PreferredFrameRate == EFrameRate.FRAMERATE_5_5_MS && !Supports_5_5ms_Framerate)
            {
                PreferredFrameRate = EFrameRate.FRAMERATE_11_MS;
            }
			else if(PreferredFrameRate == EFrameRate.FRAMERATE_16_5_MS && !Supports_16_5ms_Framerate)
            {
                PreferredFrameRate = EFrameRate.FRAMERATE_11_MS;
			}
        }

        // NOTE: Called Off main thread by ui cmd
        public void StartBinding(Action<EBindState, BindType> callback)
        {
            lock (_cp)
            {
                // A second call while a poll is running is ignored, and so is its callback.
                if (_currentBindingTask == null)
                {
                    _bindingCompleteCallback = callback;
                    _cp.StartBinding(PreferredFrameRate);
                    // The callback is both stored and passed in, so the poll can compare the two
                    // and tell whether it has been superseded.
                    _currentBindingTask = Task.Run(() => PollBindingStatus(callback));
                }
            }
        }

        public void AbortBinding()
        {
            ClearBindingTasks();
        }

        private void ClearBindingTasks()
        {
            lock (_cp)
            {
                // Clearing the callback is the abort signal; the poll loop stops and returns
                // without calling back, also when a new bind has set its own callback since.
                _currentBindingTask = null;
                _bindingCompleteCallback = null;
            }
        }
     
        private void PollBindingStatus(Action<EBindState, BindType> callback)
        {
            // NOTE: Consider a more responsive implementation from the underlying adapter
            // this is kinda lame, but should be okay for 'now'.
            EBindState bindState = EBindState.RFSTATE_BOOT;
            BindType type = BindType.NotBound;

            // 10000 / 500 gives 20 checks, each after a 500 ms wait, so a bind has about ten
            // seconds before it is reported as failed.
            for (int i = 0, count = _MAX_BINDING_TIME/_CHECK_INTERVAL; i < count; i++)
            {
                Task.Delay(_CHECK_INTERVAL).Wait();

                lock (_cp)
                {
                    // NOTE: OutputReceived event not yet dependable, sometimes works only after disconnect/reconnect
                    bindState = _cp.GetBindStatus(out type);
                    if (bindState == EBindState.RFSTATE_BOUND || !ReferenceEquals(_bindingCompleteCallback, callback)) break;
                }
            }
            // Any outcome other than bound, including the time-out, is reported as BOOT with
            // Failed.
            if (bindState != EBindState.RFSTATE_BOUND)
            {
                bindState = EBindState.RFSTATE_BOOT;
                type = BindType.Failed;
            }

            lock (_cp)
            {
                // After an abort, or a new bind that followed one, this poll reports nothing.
                if (!ReferenceEquals(_bindingCompleteCallback, callback)) { return; }
                // ClearBindingTasks takes the lock on _cp again; this works because C# locks are
                // re-entrant on the same thread.
                ClearBindingTasks();
            }
            // Nack is handled like Failed, so nothing is saved to the model or the CP.
            if (type != BindType.Failed && type != BindType.Nack)
            {
                SaveBindingSettings(type);
                Model model = Settings.CurrentModel;
                if (model.Warnings.Contains(EWarning.DuplicateModelMatch))
                {
                    model.RemoveWarning(EWarning.DuplicateModelMatch);
                }
            }
            // The callback runs on the pool thread, after the lock has been released.
            callback(bindState, type);
            return ;
        }

        private void SaveBindingSettings(BindType type)
        {
            PritaRenViewModel.Settings.CurrentModel.BindingType = type;
            // The bind type is stored on the model first, and the frame rate derived from it is
            // then sent to the CP.
            EFrameRate frameRate = GetActualFrameRate(type);

            lock (_cp)
            {
                _cp.SetFrameRate(frameRate);
            }
        }

        private static EFrameRate GetActualFrameRate(BindType type)
        {
            EFrameRate frameRate;
            // DsmR5ms and any unlisted bind type map to 5.5 ms.
            switch (type)
            {
                case BindType.DsmR11ms:
                    frameRate = EFrameRate.FRAMERATE_11_MS;
                    break;
                case BindType.DsmR22ms:
                    frameRate = EFrameRate.FRAMERATE_22_MS;
                    break;
                case BindType.Dsm216_5ms:
                    frameRate = EFrameRate.FRAMERATE_16_5_MS;
                    break;
                case BindType.DsmR5ms:
                default:
                    frameRate = EFrameRate.FRAMERATE_5_5_MS;
                    break;
            }
            return frameRate;
        }

        public void CheckBindingStatus(Action<EBindState, BindType> callback)
        {
            // Runs a single status query on a pool thread and calls the callback on that thread;
            // it neither reads nor changes the poll state.
            Task.Run(() => {
                BindType type;
                EBindState state = _cp.GetBindStatus(out type);
                callback(state, type);
            });
        }

    }
}
