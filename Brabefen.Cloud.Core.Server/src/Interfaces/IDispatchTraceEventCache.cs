/*
 * Read-only trace context for one event: call stack, time, timestamp, process and thread ids, and
 * the logical operation stack.
 */
using System;
using System.Collections.Generic;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
    public interface IDispatchTraceEventCache
    {
        string Callstack { get; }

        DateTime DateTime { get; }

        Stack<object> LogicalOperationStack { get; }

        int ProcessId { get; }

        string ThreadId { get; }

        long Timestamp { get; }
    }
}
