using System;

namespace PritaRen.Core.Services
{
    /// <summary>
    /// Thrown when a CP API call fails; Error is the code the call returned.
    /// </summary>
    public class SG3CPApiException : Exception
    {
        public SG3CPApiException(CPServiceError error)
            : base("CP API call failed: " + error)
        {
            Error = error;
        }

        public CPServiceError Error { get; set; }
    }
}
