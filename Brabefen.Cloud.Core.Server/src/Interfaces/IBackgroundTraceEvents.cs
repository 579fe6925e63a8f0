using System.Diagnostics;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
    /// <summary>
    /// Provides a simple way to offline generated trace events to another process to prevent 
    /// contention over the locks placed on the Log Files/Event Log/Etc.
    /// </summary>
    public interface IBackgroundTraceEvents
    {
        /// <summary>
        /// There are different ways a dependent may choose to implement this service. For consistency, abandon all hope of using the service if you haven't explicity initialized it.
        /// </summary>
        /// <returns>true if this service has been initialized and can be used.</returns>
        bool IsInitialized();

        /// <summary>
        /// Fires when a trace event has been encoded for processing by the background service. Provides a way for the parent process to inject data into the event.
        /// </summary>
        event OnDispatchTraceEventHandler DispatchTraceEvent;

        /// <summary>
        /// Place a trace event message onto the queue to be processed by the back ground.
        /// </summary>
        /// <param name="cache"><see cref="TraceEventCache"/> containing process, thread, timestamp, datetime, logical operation stack, and callstack context to include with the message</param>
        /// <param name="eventType">A <see cref="TraceEventType"/> value that will be associated with this message.</param>
        /// <param name="eventCategory">A category that will be associated with this message.</param>
        /// <param name="eventId">It is up to the caller to provide this as it will be treated opaquely by the background service.</param>
        /// <param name="format">string with 0..n ordered params located within the string using the System.String.Format syntax</param>
        /// <param name="args">The params in string in order</param>
        void CommitTraceEvent(IDispatchTraceEventCache cache, int eventType, 
            string eventCategory, int eventId, string format, params object[] args);
    }
}
