/*
 * Holds an exception and a message payload, both settable.
 */
using System;

namespace Brabefen.Cloud.Core.Server.Utilities
{

    public sealed class MessagePumpErrorEventArgs
    {
        public Exception Exception { get; set; }
        public object MessagePayload { get; set; }
    }
}
