using Android.Content.Res;
using PritaRen.Core.Models;

namespace PritaRen.UI.Common
{
    /// <summary>
    /// Fills string resources with either the reverse or the brake label, according to the model.
    /// </summary>
    public class ModelFeatureStringService
    {
        private Resources _resources;
        private string _brakeString;
        private string _reverseString;
        private SystemSettings _settings;

        public ModelFeatureStringService(Resources resources)
        {
            _resources = resources;
            _settings = MvvmCross.Platform.Mvx.Resolve<SystemSettings>();
            _reverseString = resources.GetString(Resource.String.ModelReverseCapableLabel);
            _brakeString = resources.GetString(Resource.String.BrakeLabel);
        }

         /// <summary>
        /// Feature-name replacing version
        /// </summary>
        /// <returns>The brake string.</returns>
        /// <param name="stringResId">String Resource Identifier</param>
        public string FormatBrakeString(int stringResId)
        {
            
            return _resources.GetString(stringResId,
                                        BrakeString);
        }

        /// <summary>
        /// Feature-name replacing version wrt the Model
        /// </summary>
        /// <returns>The brake string.</returns>
        /// <param name="stringResId">String Resource Identifier</param>
        /// <param name="model">Model</param>        
        public string FormatBrakeStringFromModel(int stringResId, Model model)
        {
            
            return _resources.GetString(stringResId,
                                        GetBrakeString(model));
        }

        /// <summary>
        /// Runtime string replacement 
        /// e.g. for name prop values that may be using this token when read from a Model file binary
        /// </summary>
        /// <param name="theString"></param>
        /// <returns></returns>
        public string FormatBrakeStringFromModel(string theString, Model model)
        {
            // Handles names read from model files that still hold the literal "%1$s" token, which
            // GetString cannot format.
            return theString.Replace("%1$s", GetBrakeString(model));
        }
        public string BrakeString
        {
            get
            {
                // Follows the current model each time it is read, so it reflects model changes
                // without a rebuild.
                return GetBrakeString(_settings.CurrentModel);
            }
        }
    
        private string GetBrakeString(Model model)
        {
            // Reverse-capable models show the reverse label wherever brake wording would appear.
            return model.ReverseCapable
                ? _reverseString
                : _brakeString;
        }
    }
}
