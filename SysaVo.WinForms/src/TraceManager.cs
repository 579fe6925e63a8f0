using System;
using System.Diagnostics;
using System.Globalization;

namespace SysaVo.WinForms.Internal
{
    public static class TraceManager
    {
        /// <summary>
        /// Without the TRACE symbol the compiler drops calls to these methods, arguments included.
        /// </summary>
        [Conditional("TRACE")]
        public static void Initialize(string name)
        {
            // A name set here replaces the default source; call it before the first trace to avoid
            // mixing sources.
            source = new TraceSource(name);
        }

        [Conditional("TRACE")]
        public static void TraceEvent(TraceEventType eventType, int id, string format, params object[] args)
        {
            Source.TraceEvent(eventType, id, format, args);
        }

        /// <summary>
        /// Traces an event.
        /// </summary>
        /// <param name="eventType">Event type.</param>
        /// <param name="format">Format string.</param>
        /// <param name="args">Parameters.</param>
        [Conditional("TRACE")]
        public static void TraceEvent(TraceEventType eventType, string format, params object[] args)
        {
            TraceEvent(eventType, 0, format, args);
        }

        /// <summary>
        /// Traces an event.
        /// </summary>
        /// <param name="eventType">Event type.</param>
        /// <param name="id">Event ID</param>
        /// <param name="e">Exception data.</param>
        /// <param name="titleFormat">Source format.</param>
        /// <param name="args">Parameters.</param>
        [Conditional("TRACE")]
        public static void TraceEvent(TraceEventType eventType, int id, Exception e, string titleFormat, params object[] args)
        {
            // The title is formatted with args first; the exception text is passed as an argument so
            // braces inside it are not read as format items.
            string title = args == null ? titleFormat : string.Format(CultureInfo.InvariantCulture, titleFormat, args);
            TraceEvent(eventType, id, "{0}\n{1}", title, e.ToString());
        }

        /// <summary>
        /// Traces an event.
        /// </summary>
        /// <param name="eventType">Event type.</param>        
        /// <param name="e">Exception data.</param>
        /// <param name="titleFormat">Source format.</param>
        /// <param name="args">Parameters.</param>
        [Conditional("TRACE")]
        public static void TraceEvent(TraceEventType eventType, Exception e, string titleFormat, params object[] args)
        {
            TraceEvent(eventType, 0, e, titleFormat, args);
        }

        private static volatile TraceSource source;
        private static TraceSource Source
        {
            get
            {
                // Two threads may each create a source here; the last write wins, which only
                // duplicates a source object.
                if (source == null)
                {
                    // The default source passes only warnings and worse, so trace messages of
                    // lower levels are dropped unless configuration says otherwise.
                    source = new TraceSource("SysaVo", SourceLevels.Warning);                   
                }
                return source;
            }
        }
    }
}
