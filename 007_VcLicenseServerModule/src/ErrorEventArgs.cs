using System;
using VcLicenseServerData;

namespace VcLicenseServerModule
{
    /// <summary>
    /// Contains information about error
    /// </summary>
    public class ErrorEventArgs : EventArgs
    {
        /// <summary>
        /// Stores the level and message exactly as passed in; neither is validated, so the message
        /// can be null.
        /// </summary>
        public ErrorEventArgs( ErrorLevel errorLevel, string errorMessage )
        {
            ErrorLevel = errorLevel;
            ErrorMessage = errorMessage;
        }

        /// <summary>
        /// Gets error level
        /// </summary>
        public ErrorLevel ErrorLevel { get; private set; }

        /// <summary>
        /// Gets error message
        /// </summary>
        public string ErrorMessage { get; private set; }
    }
}
