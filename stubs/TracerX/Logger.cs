// Stand-in for the TracerX logging library (not served here), written from its callers:
// named loggers under a Root logger, level filtering per destination (console, log file,
// event log), call scopes (InfoCall/DebugCall), and configuration from the "TracerX"
// section of the application's .config file (LogFile/Directory and Logger/level).
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Xml;

namespace TracerX
{
    /// <summary>Levels from the most to the least severe; a destination writes a message whose level is at or above its own.</summary>
    public enum TraceLevel { Inherited = 0, Off, Fatal, Error, Warn, Info, Debug, Verbose }

    /// <summary>Section handler for &lt;TracerX&gt; in the .config file: gives the section as the root element of its own document.</summary>
    public class XmlConfigSectionHandler : IConfigurationSectionHandler
    {
        public object Create(object parent, object configContext, XmlNode section)
        {
            var doc = new XmlDocument();
            doc.AppendChild(doc.ImportNode(section, true));
            return doc.DocumentElement;
        }
    }

    public class Logger
    {
        private static readonly Dictionary<string, Logger> loggers = new Dictionary<string, Logger>();
        private static readonly object sync = new object();
        [ThreadStatic] private static int depth;

        private TraceLevel consoleLevel, fileLevel, eventLogLevel;

        public string Name { get; private set; }

        private Logger(string name) { Name = name; }

        public static Logger Root { get { return GetLogger("Root"); } }

        public static Logger GetLogger(string name)
        {
            lock (sync)
            {
                Logger logger;
                if (!loggers.TryGetValue(name, out logger))
                {
                    logger = new Logger(name);
                    if (name == "Root")
                    {
                        logger.consoleLevel = TraceLevel.Off;
                        logger.fileLevel = TraceLevel.Info;
                        logger.eventLogLevel = TraceLevel.Off;
                    }
                    loggers[name] = logger;
                }
                return logger;
            }
        }

        /// <summary>Level for the console; Inherited takes the Root logger's.</summary>
        public TraceLevel ConsoleTraceLevel
        {
            get { return consoleLevel == TraceLevel.Inherited && this != Root ? Root.ConsoleTraceLevel : consoleLevel; }
            set { consoleLevel = value; }
        }

        public TraceLevel BinaryFileTraceLevel
        {
            get { return fileLevel == TraceLevel.Inherited && this != Root ? Root.BinaryFileTraceLevel : fileLevel; }
            set { fileLevel = value; }
        }

        public TraceLevel EventLogTraceLevel
        {
            get { return eventLogLevel == TraceLevel.Inherited && this != Root ? Root.EventLogTraceLevel : eventLogLevel; }
            set { eventLogLevel = value; }
        }

        public static class Xml
        {
            /// <summary>Applies the TracerX section of the .config file: the log directory and the Root logger's file level.</summary>
            public static bool Configure()
            {
                // This stub reads only the log directory and the Root logger's file level from the
                // section, while TracerX's XML configuration also sets other logger and file
                // options.
                var root = ConfigurationManager.GetSection("TracerX") as XmlElement;
                if (root == null)
                    return false;
                var dir = root.SelectSingleNode("LogFile/Directory/@value");
                if (dir != null)
                    DefaultBinaryFile.Directory = Environment.ExpandEnvironmentVariables(dir.Value);
                var level = root.SelectSingleNode("Logger/level/@value");
                TraceLevel parsed;
                if (level != null && Enum.TryParse(level.Value, out parsed))
                    Logger.Root.BinaryFileTraceLevel = parsed;
                return true;
            }
        }

        public static class EventLogging
        {
            public static System.Diagnostics.EventLog EventLog { get; set; }
            /// <summary>Message layout for event log entries; {msg} is the message text.</summary>
            public static string FormatString { get; set; }
        }

        /// <summary>The log file every logger writes to once it is open.</summary>
        public class BinaryFile
        {
            private StreamWriter writer;

            public string Directory { get; set; }
            public string Name { get; set; }
            /// <summary>
            /// This stub writes plain text lines to a .log file, while the TracerX BinaryFile
            /// writes its own binary log format for the TracerX viewer.
            /// </summary>
            public string FullPath { get { return Path.Combine(Directory, Name + ".log"); } }

            public bool Open()
            {
                try
                {
                    System.IO.Directory.CreateDirectory(Directory);
                    writer = new StreamWriter(new FileStream(FullPath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite)) { AutoFlush = true };
                    return true;
                }
                catch (Exception)
                {
                    writer = null;
                    return false;
                }
            }

            internal void Write(string line)
            {
                lock (this)
                {
                    if (writer != null) writer.WriteLine(line);
                }
            }
        }

        public static readonly BinaryFile DefaultBinaryFile = new BinaryFile
        {
            Directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TracerX"),
            Name = Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName)
        };

        private void Write(TraceLevel level, string message)
        {
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1,-5} {2} [{3}] {4}{5}", DateTime.Now, level, Name,
                Thread.CurrentThread.Name ?? Thread.CurrentThread.ManagedThreadId.ToString(), new string(' ', 2 * Math.Max(depth, 0)), message);
            if (level <= ConsoleTraceLevel)
                lock (sync) Console.WriteLine(line);
            if (level <= BinaryFileTraceLevel)
                DefaultBinaryFile.Write(line);
            if (level <= EventLogTraceLevel && EventLogging.EventLog != null)
            {
                try
                {
                    EventLogging.EventLog.WriteEntry((EventLogging.FormatString ?? "{msg}").Replace("{msg}", message),
                        level <= TraceLevel.Error ? System.Diagnostics.EventLogEntryType.Error : System.Diagnostics.EventLogEntryType.Information);
                }
                catch (Exception e)
                {
                    DefaultBinaryFile.Write("Event log write failed: " + e.Message);
                }
            }
        }

        private bool IsOn(TraceLevel level)
        {
            return level <= ConsoleTraceLevel || level <= BinaryFileTraceLevel || level <= EventLogTraceLevel;
        }

        private void Log(TraceLevel level, object[] parts)
        {
            if (IsOn(level)) Write(level, string.Concat(parts));
        }

        private void LogFormat(TraceLevel level, string format, object[] args)
        {
            if (IsOn(level)) Write(level, string.Format(format, args));
        }

        public void Error(params object[] msg) { Log(TraceLevel.Error, msg); }
        public void Warn(params object[] msg) { Log(TraceLevel.Warn, msg); }
        public void Info(params object[] msg) { Log(TraceLevel.Info, msg); }
        public void Debug(params object[] msg) { Log(TraceLevel.Debug, msg); }
        public void ErrorFormat(string format, params object[] args) { LogFormat(TraceLevel.Error, format, args); }
        public void InfoFormat(string format, params object[] args) { LogFormat(TraceLevel.Info, format, args); }
        public void DebugFormat(string format, params object[] args) { LogFormat(TraceLevel.Debug, format, args); }

        public IDisposable InfoCall([CallerMemberName] string method = null) { return Call(TraceLevel.Info, method); }
        public IDisposable DebugCall([CallerMemberName] string method = null) { return Call(TraceLevel.Debug, method); }

        private IDisposable Call(TraceLevel level, string method)
        {
            if (!IsOn(level))
                return new CallScope(null, level, method);
            Write(level, "{" + method);
            depth++;
            return new CallScope(this, level, method);
        }

        /// <summary>Logs the exit of a call and restores the indentation when disposed.</summary>
        private sealed class CallScope : IDisposable
        {
            private Logger logger;
            private readonly TraceLevel level;
            private readonly string method;

            public CallScope(Logger logger, TraceLevel level, string method)
            {
                this.logger = logger; this.level = level; this.method = method;
            }

            public void Dispose()
            {
                if (logger == null) return;
                depth--;
                logger.Write(level, "}" + method);
                logger = null;
            }
        }
    }
}
