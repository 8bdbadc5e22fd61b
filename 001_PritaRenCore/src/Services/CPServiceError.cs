using PritaRen.Core.Models;

namespace PritaRen.Core.Services
{
    /// <summary>
    /// This is used by DotNet, c#, to access the SGX functions.
    /// </summary>
    public enum CPServiceError : int
    {
        /// <summary>
        /// Mirrors SG3ERR codes 0 to -10 with the same values.
        /// </summary>
        SUCCESS = 0,
        INVALID_PARAMETES = -1,
        NOT_INITTIALIZED = -2,
        UNKNOWN_ERROR = -3,
        NO_RESOURCES = -4,
        DATA_RECEIVE_ERROR = -5,
        TIMEOUT = -6,
        UNKNOWN_FIELD = -7,
        WRITE_TO_READ_ONLY = -8,
        OPERATION_FAILED = -9,
        NOT_SUPPORTED = -10,
        NoError = SUCCESS, Succeed = SUCCESS, TimeoutError = TIMEOUT,
        isSyncingDown = TIMEOUT, RadioNotConnected = -22, // a busy CP does not answer in time; -22 is SG3ERR_NO_RESPONSE, no answer on the device link
        ErrorUpdateFail = -23, // managed-side failure of a firmware update, below every SG3ERR code
    }
}
