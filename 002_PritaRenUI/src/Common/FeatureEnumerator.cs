/*
 * Builds a table of one (port name, description, active flag) entry per electrical channel for a
 * model. The constructor fills every port with the default description and marks it inactive, then
 * activates steering and throttle. DiscoverFeatures then overwrites entries for each enabled model
 * feature in a fixed order, so a later feature wins on a shared port. AddAuxFeatures writes the
 * aux features last. The getters only read this table; nothing changes it after construction.
 */
using System;
using Android.Content.Res;
using PritaRen.Core.Models;

namespace PritaRen.UI.Common
{
    class FeatureEnumerator
    {
        /// <summary>
        /// Port names from the channel-list resource; its length sets the size of the table.
        /// </summary>
        private string[] _auxList;
        /// <summary>
        /// Indexed by port: Item1 is the port name, Item2 the description, Item3 whether the port
        /// is in use.
        /// </summary>
        private Tuple<string, string, bool>[] _featureList;
        private Resources _res;
        private bool _useAvcReserved;
        private ModelFeatureStringService _stringSvc;
       
        public FeatureEnumerator(Resources res, Model model, bool avcReserved = false, System.Collections.Generic.Dictionary<int, string> auxFeatures = null)
        {
            _res = res;
            // When set, AVC ports are labelled as reserved instead of with their AVC names.
            _useAvcReserved = avcReserved;

            _stringSvc = MvvmCross.Platform.Mvx.Resolve<ModelFeatureStringService>();

            _auxList = res.GetStringArray(Resource.Array.electrical_chan_list);

            // Init the list with the default port name, description and enable flag, then set custom features later
            _featureList = new Tuple<string, string, bool>[_auxList.Length];
            for(int i = 0; i < _featureList.Length; ++i)
            {
                _featureList[i] = new Tuple<string, string, bool>(_auxList[i], res.GetString(Resource.String.DefaultAuxID), false);
            }

            // Initialize Throttle and Steering Channels - we SHOULD always enable these
            _featureList[Model.STEERING_CHANNEL] = new Tuple<string, string, bool>(_auxList[Model.STEERING_CHANNEL], res.GetString(Resource.String.SteeringID), true);
            // The throttle text goes through the brake-string formatting, so its wording follows
            // whether the model can reverse.
            _featureList[Model.THROTTLE_CHANNEL] = new Tuple<string, string, bool>(_auxList[Model.THROTTLE_CHANNEL], _stringSvc.FormatBrakeStringFromModel(Resource.String.ThrottleID, model), true);

            // Now set any additional expansion features
            DiscoverFeatures(model);
            // Runs after DiscoverFeatures, so an aux entry on the same port replaces the feature
            // label.
            AddAuxFeatures(model, auxFeatures);
        }

        /// <summary>
        /// Comes from the resource list, not from the number of active features; valid indexes are
        /// 0 to Count - 1.
        /// </summary>
        public int Count => _auxList.Length;

        public bool IsFeatureActive(int index)
        {
            // An index outside 0..Count-1 throws IndexOutOfRangeException, as in the other
            // getters.
            return _featureList[index].Item3;
        }

        public string GetPortName(int index)
        {
            return _featureList[index].Item1;
        }

        public string GetDescription(int index)
        {
            return _featureList[index].Item2;
        }

        void AddAuxFeatures(Model model, System.Collections.Generic.Dictionary<int, string> auxFeatures)
        {
            // A supplied dictionary replaces the model's aux setup entirely. Its keys are aux
            // channel numbers.
            if (null != auxFeatures)
            {
                foreach (var feature in auxFeatures)
                {
                    // Uses the same +1 offset as the model path: key 2 lands at array index 3.
                    _featureList[1 + feature.Key] = new Tuple<string, string, bool>(_auxList[1 + feature.Key], feature.Value, true);
                }

            }
            else
            {
                // aux channels go onto array after throttle and steering ports.
                for (int channel = 0; channel < model.AuxFeaturesSetup.Count; ++channel)
                {
                    // Example: AuxChannelNumber 0 gives index 1. A channel number whose index
                    // falls outside the table throws.
                    int arrayIndex = 1 + model.AuxFeaturesSetup[channel].AuxChannelNumber;

                    _featureList[arrayIndex] = new Tuple<string, string, bool>(_auxList[arrayIndex], model.AuxFeaturesSetup[channel].Name, true);
                }
            }
        }

        void DiscoverFeatures(Model model)
        {
            // AVC always uses the fixed ports 2 and 3 rather than a model-chosen channel.
            if (model.AvcActive)
            {
                _featureList[2] = new Tuple<string, string, bool>(_auxList[2], _res.GetString(_useAvcReserved ? Resource.String.ReservedAuxID : Resource.String.AVCBackAID), true);
                _featureList[3] = new Tuple<string, string, bool>(_auxList[3], _res.GetString(_useAvcReserved ? Resource.String.ReservedAuxID : Resource.String.AVCSideAID), true);
            }

            // IndependentBrake and DualElecMotors both rewrite the throttle entry; DualElecMotors
            // runs later, so its label wins when both are set.
            if (model.IndependentBrake)
            {
                _featureList[Model.THROTTLE_CHANNEL] = new Tuple<string, string, bool>(_auxList[Model.THROTTLE_CHANNEL], _res.GetString(Resource.String.Gamepad2ID), true);
                _featureList[model.IndependentBrakeAuxChannel + 1] =
                    new Tuple<string, string, bool>(_auxList[model.IndependentBrakeAuxChannel + 1], _stringSvc.FormatBrakeStringFromModel(Resource.String.BrakeFormat, model), true);
            }

            if (model.DualElecMotors)
            {
                _featureList[Model.THROTTLE_CHANNEL] = new Tuple<string, string, bool>(_auxList[Model.THROTTLE_CHANNEL], _res.GetString(Resource.String.ThrottleR2ID), true);
                _featureList[model.DualFrontMotorAuxChannel + 1] =
                    new Tuple<string, string, bool>(_auxList[model.DualFrontMotorAuxChannel + 1], _stringSvc.FormatBrakeStringFromModel(Resource.String.FrontBrakeFormat, model), true);
            }

            // ElecAws and GasDualServoSteering both rewrite the steering entry;
            // GasDualServoSteering runs later, so its label is the one kept.
            if (model.ElecAws)
            {
                _featureList[Model.STEERING_CHANNEL] = new Tuple<string, string, bool>(_auxList[Model.STEERING_CHANNEL], _res.GetString(Resource.String.SteeringR2ID), true);
                _featureList[model.ElecAwsRearServoAuxChannel + 1] = new Tuple<string, string, bool>(_auxList[model.ElecAwsRearServoAuxChannel + 1], _res.GetString(Resource.String.ElecAwsRearServoAuxID),
                    true);
            }

            if (model.RossActive)
            {
                _featureList[model.RossAuxChannel + 1] =
                    new Tuple<string, string, bool>(_auxList[model.RossAuxChannel + 1], _res.GetString(Resource.String.RossID), true);
            }

            if (model.GasDualServoSteering)
            {
                _featureList[Model.STEERING_CHANNEL] = new Tuple<string, string, bool>(_auxList[Model.STEERING_CHANNEL], _res.GetString(Resource.String.SteeringID2), true);
                _featureList[model.GasDualSteeringServoAuxChannel + 1] = new Tuple<string, string, bool>(_auxList[model.GasDualSteeringServoAuxChannel + 1], _res.GetString(Resource.String.GasDualSteeringServoAuxID),
                    true);
            }
        }
    }
}
