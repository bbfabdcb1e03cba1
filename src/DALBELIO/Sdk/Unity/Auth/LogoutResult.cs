using System;

namespace DALBELIO.Sdk.Unity.Auth
{
    public class LogoutResult
    {
        /// <summary>
        /// Null when the logout succeeded.
        /// </summary>
        public Exception Exception { get; }

        public LogoutResult()
        {
        }

        public LogoutResult(Exception exception)
        {
            Exception = exception;
        }
    }
}
