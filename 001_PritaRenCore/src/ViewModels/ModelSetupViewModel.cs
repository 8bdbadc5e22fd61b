using MvvmCross.Core.ViewModels;
using System;
using PritaRen.Core.Services;
using MvvmCross.Platform;
using PritaRen.Core.Models;
using System.Linq;

namespace PritaRen.Core.ViewModels
{
    /// <summary>
    /// Defaults to creating a new model when no mode is given.
    /// </summary>
    public class ModelSetupViewModelArgs
        : EventArgs
    {
        public SetupMode SetupMode { get; set; } = SetupMode.CreateNew;
    }

    public class SetupPageChangedEventArgs
        : EventArgs
    {
        /// <summary>
        /// Tells handlers whether the setup page change moves forward or back.
        /// </summary>
        public bool MovingForward { get; set; }
    }

    /// <summary>
    /// The new-model wizard. Its pages, by the index the screen gives them: 0 start (first run
    /// only), 1 intro, 2 receiver, 3 power, 4 reverse, 5 AVC, 6 telemetry module, 7-8 front motor
    /// and its channel, 9-10 rear steering servo and its channel (electric), 11-12 ROSS and its
    /// channel, 13-14 brake servo and its channel, 15-16 second steering servo and its channel
    /// (gas), 17-24 channel and name of the four aux features, 25 summary. A page whose question
    /// does not apply to the choices made so far is skipped.
    /// </summary>
    public class ModelSetupViewModel : PritaRenViewModel
    {
        private const int SUMMARY_PAGE = 25;
        private const int FIRST_AUX_PAGE = 17;
        private const int AUX_FEATURE_COUNT = 4;

        private readonly int[] _auxChannels = new int[AUX_FEATURE_COUNT];
        private readonly string[] _auxNames = new string[AUX_FEATURE_COUNT];
        private readonly string[] _defaultAuxNames = new string[AUX_FEATURE_COUNT];
        private SetupMode _setupMode;
        private Model _model;
        private int _currentPage;

        public event EventHandler ExitClicked;
        public event EventHandler ShowBlankTextError;
        public event EventHandler<SetupPageChangedEventArgs> CurrentPageChanged;

        public SystemSettings Settings { get { return PritaRenViewModel.Settings; } }

        public bool IsOobe { get; private set; }

        /// <summary>
        /// A new model when creating one, otherwise the model being set up again, edited in place.
        /// </summary>
        public Model Model
        {
            get { return _model; }
            private set
            {
                if (_model == value)
                {
                    return;
                }
                _model = value;
                RaisePropertyChanged(() => Model);
            }
        }

        public int CurrentPage
        {
            get { return _currentPage; }
            private set
            {
                if (Equals(_currentPage, value))
                {
                    return;
                }
                _currentPage = value;
                RaisePropertyChanged(() => CurrentPage);
            }
        }

        /// <summary>
        /// The screen gives the default names. A channel is 0 for none or n for aux n, the servo
        /// n + 1, which is shown when the receiver drives it.
        /// </summary>
        public string DefaultAuxFeature1Name { get { return _defaultAuxNames[0]; } set { _defaultAuxNames[0] = value; } }
        public int AuxFeature1Channel { get { return _auxChannels[0]; } set { _auxChannels[0] = value; RaisePropertyChanged(() => AuxFeature1Channel); } }
        public string AuxFeature1Name { get { return GetAuxName(0); } set { _auxNames[0] = value; RaisePropertyChanged(() => AuxFeature1Name); } }
        public bool ShowAux1 { get { return ReceiverChannels > 2; } }

        public string DefaultAuxFeature2Name { get { return _defaultAuxNames[1]; } set { _defaultAuxNames[1] = value; } }
        public int AuxFeature2Channel { get { return _auxChannels[1]; } set { _auxChannels[1] = value; RaisePropertyChanged(() => AuxFeature2Channel); } }
        public string AuxFeature2Name { get { return GetAuxName(1); } set { _auxNames[1] = value; RaisePropertyChanged(() => AuxFeature2Name); } }
        public bool ShowAux2 { get { return ReceiverChannels > 3; } }

        public string DefaultAuxFeature3Name { get { return _defaultAuxNames[2]; } set { _defaultAuxNames[2] = value; } }
        public int AuxFeature3Channel { get { return _auxChannels[2]; } set { _auxChannels[2] = value; RaisePropertyChanged(() => AuxFeature3Channel); } }
        public string AuxFeature3Name { get { return GetAuxName(2); } set { _auxNames[2] = value; RaisePropertyChanged(() => AuxFeature3Name); } }
        public bool ShowAux3 { get { return ReceiverChannels > 4; } }

        public string DefaultAuxFeature4Name { get { return _defaultAuxNames[3]; } set { _defaultAuxNames[3] = value; } }
        public int AuxFeature4Channel { get { return _auxChannels[3]; } set { _auxChannels[3] = value; RaisePropertyChanged(() => AuxFeature4Channel); } }
        public string AuxFeature4Name { get { return GetAuxName(3); } set { _auxNames[3] = value; RaisePropertyChanged(() => AuxFeature4Name); } }
        public bool ShowAux4 { get { return ReceiverChannels > 5; } }

        public IMvxCommand NextPageCommand => new MvxCommand(() => MovePage(true));
        public IMvxCommand PreviousPageCommand => new MvxCommand(() => MovePage(false));
        public IMvxCommand ExitCommand => new MvxCommand(() => ExitClicked?.Invoke(this, EventArgs.Empty));

        /// <summary>
        /// Every run starts afresh: the first run opens on the start page, the others on the intro.
        /// The aux features start from those the model already has.
        /// </summary>
        protected override void InitFromBundle(IMvxBundle parameters)
        {
            base.InitFromBundle(parameters);
            _setupMode = parameters.Read<ModelSetupViewModelArgs>().SetupMode;
            IsOobe = !Settings.OobeCompleted;
            Model = _setupMode == SetupMode.CreateNew ? new Model().Init()
                  : _setupMode == SetupMode.Reset ? Settings.EditingModel : Settings.CurrentModel;
            for (var i = 0; i < AUX_FEATURE_COUNT; i++)
            {
                var feature = Model.AuxFeaturesSetup.ElementAtOrDefault(i);
                _auxChannels[i] = feature?.AuxChannelNumber ?? 0;
                _auxNames[i] = feature?.Name;
            }
            CurrentPage = IsOobe ? 0 : 1;
        }

        /// <summary>
        /// A blank name keeps the wizard on its page. Moving goes to the nearest page that applies,
        /// and stays put when there is none before the first or after the summary.
        /// </summary>
        private void MovePage(bool forward)
        {
            if (forward && PageTextIsBlank(CurrentPage))
            {
                ShowBlankTextError?.Invoke(this, EventArgs.Empty);
                return;
            }
            var page = CurrentPage;
            do
            {
                page += forward ? 1 : -1;
            }
            while (page >= 0 && page <= SUMMARY_PAGE && !IsPageShown(page));
            if (page < 0 || page > SUMMARY_PAGE)
            {
                return;
            }
            if (page == SUMMARY_PAGE)
            {
                // The summary lists the outputs of the receiver chosen.
                Model.ReceiverNumChannels = ReceiverChannels;
            }
            CurrentPage = page;
            CurrentPageChanged?.Invoke(this, new SetupPageChangedEventArgs { MovingForward = forward });
        }

        private bool IsPageShown(int page)
        {
            var electric = Model.Power == PowerSystem.Electric;
            switch (page)
            {
                case 0: return IsOobe;
                case 7: case 9: return electric;
                case 8: return electric && Model.DualElecMotors;
                case 10: return electric && Model.ElecAws;
                case 12: return Model.RossActive;
                case 13: case 15: return !electric;
                case 14: return !electric && Model.IndependentBrake;
                case 16: return !electric && Model.GasDualServoSteering;
                case 18: case 20: case 22: case 24: return _auxChannels[(page - FIRST_AUX_PAGE) / 2] > 0;
                default: return true;
            }
        }

        /// <summary>
        /// The start page names the model; the page after each aux channel names that feature.
        /// </summary>
        private bool PageTextIsBlank(int page)
        {
            if (page == 0)
            {
                return string.IsNullOrWhiteSpace(Model.Name);
            }
            var isAuxNamePage = page > FIRST_AUX_PAGE && page < SUMMARY_PAGE && (page - FIRST_AUX_PAGE) % 2 == 1;
            return isAuxNamePage && string.IsNullOrWhiteSpace(GetAuxName((page - FIRST_AUX_PAGE) / 2));
        }

        private string GetAuxName(int feature)
        {
            return _auxNames[feature] ?? _defaultAuxNames[feature];
        }

        /// <summary>
        /// Receivers in a 2 or 3 channel mode drive that many servos; the others drive every
        /// output of the transmitter.
        /// </summary>
        private int ReceiverChannels
        {
            get
            {
                var name = Model.Receiver.ToString();
                return name.Contains("2CH") ? 2 : name.Contains("3CH") ? 3 : Model.CHANNEL_COUNT;
            }
        }

        /// <summary>
        /// Writes the choices into the model: the answers of skipped pages are cleared, the aux
        /// features with a channel replace the model's, and the receiver sets channels and
        /// telemetry.
        /// </summary>
        private void ApplyChoices()
        {
            if (!IsPageShown(7)) Model.DualElecMotors = false;
            if (!IsPageShown(8)) Model.DualFrontMotorAuxChannel = 0;
            if (!IsPageShown(9)) Model.ElecAws = false;
            if (!IsPageShown(10)) Model.ElecAwsRearServoAuxChannel = 0;
            if (!IsPageShown(12)) Model.RossAuxChannel = 0;
            if (!IsPageShown(13)) Model.IndependentBrake = false;
            if (!IsPageShown(14)) Model.IndependentBrakeAuxChannel = 0;
            if (!IsPageShown(15)) Model.GasDualServoSteering = false;
            if (!IsPageShown(16)) Model.GasDualSteeringServoAuxChannel = 0;

            Model.AuxFeaturesSetup.Clear();
            for (var i = 0; i < AUX_FEATURE_COUNT; i++)
            {
                if (_auxChannels[i] > 0)
                {
                    Model.AuxFeaturesSetup.Add(new AuxFeatureSetup { Name = GetAuxName(i), AuxChannelNumber = _auxChannels[i] });
                }
            }
            Model.ValidateAuxFeatureAcrossDriveModes();

            Model.ReceiverNumChannels = ReceiverChannels;
            Model.ReceiverSupportsTelemetry = Model.Receiver.ToString().EndsWith("_Telemetry");
        }

        /// <summary>
        /// A new model is added and made current; a model set up again is already in place. The
        /// settings observer pushes the current model's changes as they are made, so false tells
        /// that the CP refused them.
        /// </summary>
        public bool CompleteSetup()
        {
            try
            {
                ApplyChoices();
                if (_setupMode == SetupMode.CreateNew)
                {
                    Mvx.Resolve<ModelManager>().AddNewModel(Model, true);
                }
            }
            catch (SG3CPApiException)
            {
                return false;
            }
            Settings.OobeCompleted = true;
            ExitToDashboard();
            return true;
        }

        public void ExitToDashboard()
        {
            Close(this);
            ShowViewModel<MainViewModel>();
        }
    }
}
