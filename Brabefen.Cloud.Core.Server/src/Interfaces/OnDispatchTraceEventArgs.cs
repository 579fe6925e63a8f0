/*
 * All public fields and no constructor: one trace event's source provider, type, category, id,
 * format, arguments and cache.
 */
namespace Brabefen.Cloud.Core.Server.Interfaces
{
    public class OnDispatchTraceEventArgs
    {
        public ITraceEventProvider FromProvider;
        public int EventType;
        public string EventCategory;
        public int EventId;
        public string Format;
        public object[] Args;
        public IDispatchTraceEventCache EventCache;
    }
}
