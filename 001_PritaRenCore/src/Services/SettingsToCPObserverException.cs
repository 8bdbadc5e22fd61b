using System;

namespace PritaRen.Core.Services
{
    /// <summary>
    /// The settings could not be brought to the CP.
    /// </summary>
    public class SettingsToCPObserverException : Exception
    {
        public SettingsToCPObserverException(string message)
            : base(message)
        {
        }

        public SettingsToCPObserverException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
