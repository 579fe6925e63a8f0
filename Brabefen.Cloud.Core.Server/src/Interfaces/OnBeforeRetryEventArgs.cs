/*
 * Read-only details passed before a retry: the exception behind it and which retry this is.
 */
using System;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
    public class OnBeforeRetryEventArgs : EventArgs
    {
        private Exception _ex = null;
        /// <summary>
        /// The constructor always overwrites this initial value of 1.
        /// </summary>
        private int _retryNumber = 1;
        public OnBeforeRetryEventArgs(Exception ex, int retryNumber)
        {
            _retryNumber = retryNumber;
            _ex = ex;
        }
        public Exception Exception
        {
            get
            {
                return _ex;
            }
        }
        public int RetryNumber
        {
            get
            {
                return _retryNumber;
            }
        }
    }
}
