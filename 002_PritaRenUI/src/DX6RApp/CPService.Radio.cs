using PritaRen.Core;
using PritaRen.Core.Services;

namespace PritaRen.UI.DX6RApp
{
    public partial class CPService
    {
        /// <summary>
        /// The bind type is read with the state, so a finished bind also tells what it bound as.
        /// </summary>
        public EBindState GetBindStatus(out BindType bindType)
        {
            EBindState status;
            lock (lockObj)
            {
                if (CPApi.getBindStatus(out status) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.getBindStatus(out status), _MAX_TIMEOUT_ALLOWED);
                if (CPApi.getBindType(out bindType) == CPServiceError.TimeoutError)
                    ExWrap(CPApi.getBindType(out bindType), _MAX_TIMEOUT_ALLOWED);
            }
            return status;
        }

        /// <summary>
        /// The glue index of each slot that GetRadioRawCalibrationInputs returns and that
        /// SetRadioCalibrationValues takes: throttle, steering wheel, knob.
        /// </summary>
        public EGlueIndex[] GetRawCalibrationOrder()
        {
            return new[] { EGlueIndex.Throttle, EGlueIndex.Push, EGlueIndex.Steering };
        }
    }
}
