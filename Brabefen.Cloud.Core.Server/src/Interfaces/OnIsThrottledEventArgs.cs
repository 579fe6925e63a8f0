/*
 * An exception plus a throttled verdict in Result, which defaults to false.
 */
using System;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
    public class OnIsThrottledEventArgs : EventArgs
    {
        public Exception Exception;
        public bool Result;
    }
}
