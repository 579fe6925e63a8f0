using System;

namespace Brabefen.Cloud.Client
{
    /// <summary>
    /// Wraps a unauthorized exception thrown by remote hosts/endpoints, with handlers allowing recursion to trigger when unhandled
    /// </summary>
    public class ForcedRefreshException : ApplicationException
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="message">The exception message</param>
        public ForcedRefreshException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="message">The exception message</param>
        /// <param name="innerException">The inner exception details</param>
        public ForcedRefreshException(string message, System.Exception innerException) : base(message, innerException)
        {
        }
    }
}
