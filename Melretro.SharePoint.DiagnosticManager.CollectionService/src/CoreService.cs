/*
 * Runs the collection engine either as a Windows service or, when started interactively or with a
 * first argument of "true", as a console program that waits for Enter. Logging is set up during
 * type initialisation, and the constructor then copies application settings into CoreGlobals
 * before taking the shared ServiceEngine. OnStart registers a crash handler, sets service recovery
 * options via sc, logs the environment and TracerX settings, and takes a machine-wide named mutex
 * so only one instance runs before starting the engine. OnStop stops the engine and releases the
 * mutex, and a terminating unhandled exception writes a full-memory dump next to the binary log.
 */
using Melretro.SharePoint.DiagnosticManager.CoreServices;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Database;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service;


using System;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using System.Threading;
using System.Xml;
using System.Runtime.InteropServices;

using TracerX;

namespace Melretro.SharePoint.DiagnosticManager.CollectionService
{
    public class CoreService : ServiceBase
    {
        /// <summary>
        /// Bit flags matching the DbgHelp MINIDUMP_TYPE values; each member is a distinct power of
        /// two, so values can be OR-ed together.
        /// </summary>
        private enum MiniDumpType
        {
            Normal = 0,
            WithDataSegs = 1,
            WithFullMemory = 2,
            WithHandleData = 4,
            FilterMemory = 8,
            ScanMemory = 16,
            WithUnloadedModules = 32,
            WithIndirectlyReferencedMemory = 64,
            FilterModulePaths = 128,
            WithProcessThreadData = 256,
            WithPrivateReadWriteMemory = 512,
            WithoutOptionalData = 1024,
            WithFullMemoryInfo = 2048,
            WithThreadInfo = 4096,
            WithCodeSegs = 8192,
            WithoutAuxiliaryState = 16384,
            WithFullAuxiliaryState = 32768,
        }

        /// <summary>
        /// Wraps the native MiniDumpWriteDump call so that a terminating crash can leave a dump
        /// file of this process beside the log.
        /// </summary>
        private sealed class MiniDump
        {
            /// <summary>
            /// Sequential layout with 4-byte packing mirrors the native
            /// MINIDUMP_EXCEPTION_INFORMATION struct that MiniDumpWriteDump reads by reference.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Pack = 4)]
            private struct MiniDumpExceptionInformation
            {
                public Int32 ThreadId;
                public IntPtr ExceptionPointers;
                [MarshalAs(UnmanagedType.Bool)]
                public bool ClientPointers;
            }

            [DllImport("DbgHelp.dll", EntryPoint = "MiniDumpWriteDump", SetLastError = true)]
            private static extern bool MiniDumpWriteDump(IntPtr hProcess, Int32 processId, IntPtr fileHandle, MiniDumpType dumpType, ref MiniDumpExceptionInformation expParam, IntPtr userInfo, IntPtr extInfo);

            [DllImport("kernel32.dll")]
            private static extern int GetCurrentThreadId();

            /// <summary>
            /// Builds the dump path, attempts the dump and logs one error either way, so the
            /// exception details are recorded even if no dump is written.
            /// </summary>
            public static void FatalCrashDump(Logger logger, string applicationName, object exceptionObject)
            {
                string sFilePath = string.Empty;

                var sAsmName = System.Reflection.Assembly.GetEntryAssembly().GetName().Name;
                var asmVer = Brabefen.DiagnosticManager.DiagnosticManagerWeb.GetDiagnosticManagerVersion(System.Reflection.Assembly.GetEntryAssembly());

                // The file name is entry-assembly name, version and local time as yyyyMMddHHmmss
                // (14 digits), joined by underscores with a .dmp extension and placed in the
                // binary log file's directory.
                sFilePath = Logger.DefaultBinaryFile.Directory + string.Format(@"\{0}_{1}_{2}.dmp", sAsmName, asmVer, DateTime.Now.ToString("yyyyMMddHHmmss"));
                if(TryDump(logger, sFilePath, MiniDumpType.WithFullMemory))
                {
                    logger.ErrorFormat("An unrecoverable error has occured in the {0}.  A memory dump was written to {1}.\nDiagnostic information follows.\n{2}", applicationName, sFilePath, exceptionObject);
                }
                else
                {
                    logger.ErrorFormat("An unrecoverable error has occured in the {0}.  A memory dump could not be written to {1}.\nDiagnostic information follows.\n{2}", applicationName, sFilePath, exceptionObject);
                }
            }

            /// <summary>
            /// Returns false, after logging why, if the file cannot be created, the native call
            /// fails or anything throws; it never lets an exception escape to the crash handler.
            /// </summary>
            private static bool TryDump(Logger logger, string dmpPath, MiniDumpType dmpType)
            {
                bool bOk = true;

                try
                {
                    // FileMode.Create overwrites any file of the same name; the stream stays open
                    // until MiniDumpWriteDump has finished writing through its raw handle.
                    using (var fs = new FileStream(dmpPath, FileMode.Create))
                    {
                        Process proc = Process.GetCurrentProcess();
                        MiniDumpExceptionInformation exp;

                        exp.ThreadId = GetCurrentThreadId();
                        // Passes the current thread's exception pointers so the dump can record
                        // the exception context; ClientPointers false says the pointers refer to
                        // memory in this process.
                        exp.ExceptionPointers = Marshal.GetExceptionPointers();
                        exp.ClientPointers = false;

                        if (!MiniDumpWriteDump(proc.Handle, proc.Id, fs.SafeFileHandle.DangerousGetHandle(), dmpType, ref exp, IntPtr.Zero, IntPtr.Zero))
                        {
                            bOk = false;
                            // Read straight after the failed call, since SetLastError = true on
                            // the import is what makes the Win32 error available here.
                            int error = Marshal.GetLastWin32Error();
                            logger.ErrorFormat("MiniDumpWriteDump call failed, rc = {0}", error);
                        }
                    }
                }
                catch (Exception e)
                {
                    bOk = false;
                    logger.ErrorFormat("An error occured while generating a mini-dump for this process.  {0}", e.Message);
                }

                return bOk;
            }
        }


        #region Declarations
        /// <summary>
        /// Set by the static field initialiser, so InitLogging runs once per process as part of
        /// CoreService type initialisation; the value records whether the binary log file opened.
        /// </summary>
        private static bool LogFileOpened = InitLogging();
        private TracerX.Logger logX;

        /// <summary>
        /// Static and shared by all instances; the constructor fills it and OnStop clears it.
        /// </summary>
        private static ServiceEngine serviceEngine = null;
        /// <summary>
        /// Held from OnStart until OnStop to keep a second copy of the service from starting.
        /// </summary>
        private System.Threading.Mutex serverMutex;
        private System.ComponentModel.IContainer components;

        #endregion

        /// <summary>
        /// Handles any unhandled exceptions to ensure error messages are written to the log file and core dumps are generated (as necessary).
        /// Unless an exception is terminating, the processing for the Collection Service is expected to continue uninterrupted.
        /// </summary>
        /// <param name="sender">The source of the unhandled exception.</param>
        /// <param name="e">Information pertaining to the unhandled exception.</param>
        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var logger = TracerX.Logger.GetLogger("CurrentDomain_UnhandledException");

            // Only terminating exceptions get a memory dump; others are logged and the process
            // keeps going.
            if (e.IsTerminating)
            {
                MiniDump.FatalCrashDump(logger, "Brabefen Diagnostic Manager Collection Service", e.ExceptionObject);
            }
            else
            {
                logger.ErrorFormat("An unhandled exception occured in {0}.  Diagnostic information follows.\n{1}",
                                   "Brabefen Diagnostic Manager Collection Service", e.ExceptionObject);
            }
        }


        /// <summary>
        /// Sets up TracerX from XML configuration and routes only Fatal messages from the root
        /// logger to the Windows Application event log, then opens the default binary log file.
        /// </summary>
        private static bool InitLogging()
        {
            // Names whichever thread triggers type initialisation, which in practice is the thread
            // running Main.
            Thread.CurrentThread.Name = "Main";
            Logger.Xml.Configure();

            #region special logging config
            Logger.EventLogging.EventLog = new System.Diagnostics.EventLog("Application", ".", "Brabefen Diagnostic Manager");
            Logger.EventLogging.FormatString = "{msg}";  // Have to do this before setting TraceLevel.
            Logger root = Logger.GetLogger("Root");
            root.EventLogTraceLevel = TracerX.TraceLevel.Fatal;
            #endregion

            return (Logger.DefaultBinaryFile.Open());
        }

        /// <summary>
        /// Interactive mode runs OnStart and OnStop directly on this thread; service mode hands the
        /// instance to the Service Control Manager and blocks in ServiceBase.Run until the service
        /// stops.
        /// </summary>
        private static void Main(string[] args)
        {
            Logger log = Logger.GetLogger("Main");
            using (log.InfoCall("Main"))
            {
                // check for command line arg that allows us to execute interactively
                bool interactive = (Environment.UserInteractive || (args.Length > 0 && args[0].ToLower().Equals("true")));

                log.InfoFormat("Started {0}, Version {1}, {2}", "Brabefen Diagnostic Manager Collection Service",
                                Brabefen.DiagnosticManager.DiagnosticManagerWeb.GetDiagnosticManagerVersionAsString(),
                                (interactive ? "as a Console application" : "as a Windows Service"));

                try
                {
                    using (CoreService svc = new CoreService())
                    {
                        if (interactive)
                        {
                            Logger.GetLogger("Root").ConsoleTraceLevel = TracerX.TraceLevel.Debug;  // Have to do this AFTER creating a console logger.
                            try
                            {
                                svc.OnStart(args);
                                Console.WriteLine("CoreService started and Scheduler is active.");
                                Console.WriteLine(Environment.NewLine + "Press Enter to exit...");
                                Console.ReadLine();
                            }
                            finally
                            {
                                // In a finally so the engine is stopped and the mutex released
                                // even if OnStart or the console wait throws.
                                svc.OnStop();
                            }
                        }
                        else
                        {
                            // Assumes we're launching as a Windows Service
                            ServiceBase.Run(svc);
                        }
                    }
                }
                catch (Exception e)
                {
                    log.ErrorFormat("{0} launch encountered an exception.  \nDetails: {1}\n{2}\n{3}",
                                    "Brabefen Diagnostic Manager Collection Service", e.Message, e.StackTrace, e.Source);
                    // Rethrown after logging so the process exits with the failure rather than
                    // continuing silently.
                    throw;
                }
            }
        }

        /// <summary>
        /// Logs machine, account, time zone, CLR, Windows version and hardware details once at
        /// startup; any failure is logged and swallowed so startup carries on.
        /// </summary>
        private static void displayEnvironment(Logger logX)
        {
            using (logX.InfoCall("Environment"))
            {
                try
                {
                    var sysMetrics = SystemMetrics.Current;
                    logX.InfoFormat("Running on {0} as {1}\\{2} (PID {3})", sysMetrics.MachineName, sysMetrics.Process.UserDomainName, sysMetrics.Process.UserName, sysMetrics.Process.Id);
                    logX.InfoFormat("System time is {0} {1} ({2}); {3} {4} (UTC)", sysMetrics.ApplicationTimeZone.ToLocalTime(sysMetrics.TimeStamp).ToShortDateString(), sysMetrics.ApplicationTimeZone.ToLocalTime(sysMetrics.TimeStamp).ToShortTimeString(),
                        (sysMetrics.ApplicationTimeZone.IsDaylightSavingTime(sysMetrics.TimeStamp) ? sysMetrics.ApplicationTimeZone.DaylightName : sysMetrics.ApplicationTimeZone.StandardName), sysMetrics.TimeStamp.ToShortDateString(), sysMetrics.TimeStamp.ToShortTimeString());
                    logX.InfoFormat("CLR {0} {1}", (sysMetrics.CLR.Is32Bit ? "32-bit" : (sysMetrics.CLR.Is64Bit ? "64-bit" : "?-bit")), sysMetrics.CLR.Version);
                    logX.InfoFormat("Microsoft {0} [{1}.{2}.{3}: {4}]",
                                    WindowsVersion.Name + " " + WindowsVersion.Edition + " (" + sysMetrics.OperatingSystem.Architecture.Replace("AMD64", "x64") + ")",
                                    WindowsVersion.Version.Major, WindowsVersion.Version.Minor,
                                    WindowsVersion.Version.Build, string.IsNullOrEmpty(WindowsVersion.ServicePack) ? "RTM" : WindowsVersion.ServicePack);

                    var systemInfo = SystemMetrics.GetSystemInfo();
                    logX.InfoFormat("System Manufacturer: {0}, System Model: {1}.", systemInfo.Manufacturer.Trim(), systemInfo.Model.Trim());
                    logX.InfoFormat("Processor: {0}", systemInfo.CPU);
                    logX.InfoFormat("{0} logical processors, {1} (Level {2}, Revision {3}).", Environment.ProcessorCount, Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER"), Environment.GetEnvironmentVariable("PROCESSOR_LEVEL"), Environment.GetEnvironmentVariable("PROCESSOR_REVISION"));
                    // The cast to float prevents integer division, which would print 0% whenever
                    // any memory is in use; for example 2 GB free of 8 GB gives 0.25, formatted as
                    // "25%".
                    logX.InfoFormat("{1} physical memory, {0} free ({2:0%}).", SystemMetrics.GetSizeString(sysMetrics.OperatingSystem.MemPhysicalAvailable), SystemMetrics.GetSizeString(sysMetrics.OperatingSystem.MemPhysicalTotal), (((float)sysMetrics.OperatingSystem.MemPhysicalAvailable) / sysMetrics.OperatingSystem.MemPhysicalTotal));
                }
                catch (Exception e)
                {
                    logX.ErrorFormat("{0} environment display encountered an exception.  \nDetails: {1}\n{2}\n{3}",
                                    "Brabefen Diagnostic Manager Collection Service", e.Message, e.StackTrace, e.Source);
                }
            }
        }

        /// <summary>
        /// Copies each setting into CoreGlobals, logs the resulting values and then builds the CSOM
        /// retry options; it runs from the constructor, before the ServiceEngine instance is taken.
        /// </summary>
        private static void loadProperties(Logger logX)
        {
            using (logX.InfoCall("Configuration"))
            {
                // Make sure Reload() works if the user messed up the .config file by hand.
                Melretro.SharePoint.DiagnosticManager.CollectionService.Properties.Settings.Default.Reload();

                CoreGlobals.RepositoryDatabase = Melretro.SharePoint.DiagnosticManager.CollectionService.Properties.Settings.Default.RepositoryDatabase;
                CoreGlobals.RepositoryHost = Melretro.SharePoint.DiagnosticManager.CollectionService.Properties.Settings.Default.RepositoryHost;
                CoreGlobals.CollectionService_DefaultTcpPort = Melretro.SharePoint.DiagnosticManager.CollectionService.Properties.Settings.Default.DefaultTcpPort;
                CoreGlobals.CollectionService_DefaultTcpPortSecure = Melretro.SharePoint.DiagnosticManager.CollectionService.Properties.Settings.Default.DefaultTcpPortSecure;
                CoreGlobals.CollectionService_MaxJobThreads = Melretro.SharePoint.DiagnosticManager.CollectionService.Properties.Settings.Default.MaxJobThreads;
                CoreGlobals.CollectionService_MaxServerPerfThreads = Melretro.SharePoint.DiagnosticManager.CollectionService.Properties.Settings.Default.MaxServerPerfThreads;
                CoreGlobals.CollectionService_JobTimeout = Melretro.SharePoint.DiagnosticManager.CollectionService.Properties.Settings.Default.JobTimeout;
                CoreGlobals.CollectionService_DBFragmentationTimeout = Melretro.SharePoint.DiagnosticManager.CollectionService.Properties.Settings.Default.DBFragmentationTimeout;
                CoreGlobals.CollectionService_SharePointObjectJobTimeout = Melretro.SharePoint.DiagnosticManager.CollectionService.Properties.Settings.Default.SharePointObjectJobTimeout;
                CoreGlobals.CollectionService_AddFarmTimeout = Melretro.SharePoint.DiagnosticManager.CollectionService.Properties.Settings.Default.AddFarmTimeout;
                CoreGlobals.CollectionService_SqlCommandTimeout = Melretro.SharePoint.DiagnosticManager.CollectionService.Properties.Settings.Default.SqlCommand_Timeout;
                CoreGlobals.WebServiceTimeout = Melretro.SharePoint.DiagnosticManager.CollectionService.Properties.Settings.Default.WebServiceTimeout;
                // The setting is in seconds and stored in milliseconds, so 30 becomes 30000.
                CoreGlobals.PageRequestTimeout =  Melretro.SharePoint.DiagnosticManager.CollectionService.Properties.Settings.Default.PageRequestTimeout * 1000; //Convert to miliseconds
                CoreGlobals.CSOMTimeout = Melretro.SharePoint.DiagnosticManager.CollectionService.Properties.Settings.Default.CSOMTimeout;
				// Runs after the assignment and before the log lines, so a setting of 0 or less is
				// both used and logged as 60.
				if (CoreGlobals.CollectionService_AddFarmTimeout < 1)
					CoreGlobals.CollectionService_AddFarmTimeout = 60;
                CoreGlobals.CollectionService_ListItemsRowLimit = Melretro.SharePoint.DiagnosticManager.CollectionService.Properties.Settings.Default.ListItemsRowLimit;
                CoreGlobals.InstAndServerNameMatch = Melretro.SharePoint.DiagnosticManager.CollectionService.Properties.Settings.Default.InstAndServerNameMatch;
                CoreGlobals.CollectionService_EnforceRecoveryModel = Melretro.SharePoint.DiagnosticManager.CollectionService.Properties.Settings.Default.EnforceRecoveryModel;
                CoreGlobals.CollectionService_DisableContentSummaryAAMapping = Melretro.SharePoint.DiagnosticManager.CollectionService.Properties.Settings.Default.DisableContentSummaryAAMapping;
                logX.InfoFormat("Property RepositoryDatabase = {0}", CoreGlobals.RepositoryDatabase);
                logX.InfoFormat("Property RepositoryHost = {0}", CoreGlobals.RepositoryHost);
                logX.InfoFormat("Property DefaultTcpPort = {0}", CoreGlobals.CollectionService_DefaultTcpPort);
                logX.InfoFormat("Property DefaultTcpPortSecure = {0}", CoreGlobals.CollectionService_DefaultTcpPortSecure);
                logX.InfoFormat("Property MaxJobThreads = {0}", CoreGlobals.CollectionService_MaxJobThreads);
                logX.InfoFormat("Property MaxServerPerfThreads = {0}", CoreGlobals.CollectionService_MaxServerPerfThreads);
                logX.InfoFormat("Property JobTimeout = {0}", CoreGlobals.CollectionService_JobTimeout);
                logX.InfoFormat("Property DBFragmentationTimeout = {0}", CoreGlobals.CollectionService_DBFragmentationTimeout);
                logX.InfoFormat("Property SharePointObjectJobTimeout = {0}", CoreGlobals.CollectionService_SharePointObjectJobTimeout);
                logX.InfoFormat("Property SqlCommandTimeout = {0}", CoreGlobals.CollectionService_SqlCommandTimeout);
                logX.InfoFormat("Property WebServiceTimeout = {0}", CoreGlobals.WebServiceTimeout);
                logX.InfoFormat("Property CSOMTimeout = {0}", CoreGlobals.CSOMTimeout);
                logX.InfoFormat("Property AddFarmTimeout = {0}", CoreGlobals.CollectionService_AddFarmTimeout);
                logX.InfoFormat("Property InstAndServerNameMatch = \"{0}\"", CoreGlobals.InstAndServerNameMatch);
                logX.InfoFormat("Property ListItemsRowLimit = \"{0}\"", CoreGlobals.CollectionService_ListItemsRowLimit);
                logX.InfoFormat("Property EnforceRecoveryModel = \"{0}\"", CoreGlobals.CollectionService_EnforceRecoveryModel);
                logX.InfoFormat("Property DisableContentSummaryAAMapping = \"{0}\"", CoreGlobals.CollectionService_DisableContentSummaryAAMapping);

                // The retry options must be loaded before SystemHealthMonitor.Initialize, which
                // receives this same object.
                CoreGlobals.RetryOptions = new Brabefen.DiagnosticManager.Libraries.Entity.RetryAndDelayOptions();
                CoreGlobals.RetryOptions.LoadSettings(Melretro.SharePoint.DiagnosticManager.CollectionService.Properties.Settings.Default.CsomRetryAndDelayOptions);

                Brabefen.DiagnosticManager.Libraries.Helpers.SystemHealthMonitor.Initialize(CoreGlobals.RetryOptions);
                CoreGlobals.HealthAnalysisRunInterval = Melretro.SharePoint.DiagnosticManager.CollectionService.Properties.Settings.Default.HealthAnalysisRunningInterval;
            }
        }

        /// <summary>
        /// Order matters: the logger must exist for loadProperties to log, and settings are in
        /// CoreGlobals before ServiceEngine.Instance is read. Any failure is logged and rethrown,
        /// so no service object is created.
        /// </summary>
        public CoreService()
        {
            try
            {
                logX = Logger.GetLogger("CoreService");
                loadProperties(logX);
                InitializeComponent();
                CoreService.serviceEngine = ServiceEngine.Instance;
                // With AutoLog off the base class writes no start/stop entries to the event log;
                // start and stop are logged through TracerX instead.
                AutoLog = false;  // turn off internal log-writer, which wants to write to event log.
            }
            catch (Exception e)
            {
                logX.Error(string.Format("CoreService() failed.  \nDetails: {0}\n{1}\n{2}", e.Message,
                    e.StackTrace, e.Source));
                throw;
            }
        }

        protected override void OnStart(string[] args)
        {
            // Registered here, not in Main, so the handler is in place in both console and service
            // modes before any engine work starts.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            try
            {
                // Throws if sc reports an unexpected exit code, which aborts startup through the
                // catch below.
                SetRecoveryOptions();

                using (logX.InfoCall())
                {
                    //log startup environment
                    displayEnvironment(logX);

                    //reload TracerX settings
                    var root = ConfigurationManager.GetSection("TracerX") as System.Xml.XmlElement;
                    if (root != null)
                    {
                        try
                        {
                            // A missing attribute or any XPath error falls back to the default log
                            // directory; only a value read from the file has environment variables
                            // expanded.
                            var node = root.SelectSingleNode("/TracerX/LogFile/Directory/@value");
                            CoreGlobals.LogDirectory = (node != null) ? Environment.ExpandEnvironmentVariables(node.Value) : @"%LOCALAPPDATA%\Brabefen\DiagnosticManager\Logs";
                        }
                        catch
                        {
                            CoreGlobals.LogDirectory = @"%LOCALAPPDATA%\Brabefen\DiagnosticManager\Logs";
                        }

                        try
                        {
                            var node = root.SelectSingleNode("/TracerX/Logger/level/@value");
                            // Enum.Parse is case-sensitive here, so a level name that does not
                            // exactly match a TracerX.TraceLevel member throws and the level falls
                            // back to Error.
                            CoreGlobals.LogLevel = (node != null) ? (TracerX.TraceLevel)Enum.Parse(typeof(TracerX.TraceLevel), node.Value) : TracerX.TraceLevel.Error;
                        }
                        catch
                        {
                            CoreGlobals.LogLevel = TracerX.TraceLevel.Error;
                        }
                    }

                    Boolean createdNew;

                    // The named mutex is machine-wide and requested with initial ownership;
                    // createdNew is false when another process already has a mutex of this name.
                    serverMutex = new Mutex(true, "Brabefen Diagnostic Manager Collection Service", out createdNew);

                    if (!createdNew)
                    {
                        // Waits up to 5 seconds for the other holder to release it, so an instance
                        // that is just shutting down does not block a restart.
                        createdNew = serverMutex.WaitOne(5000, false);

                        if (!createdNew)
                        {
                            throw new Exception("Another instance of the Collection Service is already running. Only one instance may be run at a time. Aborting service startup.");
                        }
                    }

                    // Reached only once this process owns the mutex.
                    serviceEngine.Start();
                }
            }
            catch (Exception e)
            {
                logX.Error(string.Format("OnStart() failed.  \nDetails: {0}\n{1}\n{2}", e.Message,
                        e.StackTrace, e.Source));
                throw;
            }
        }

        protected override void OnStop()
        {
            using (logX.InfoCall())
            {
                // The engine is stopped before the mutex is released, so a new instance cannot
                // start while this one is still stopping.
                serviceEngine.Stop();

                try
                {
                    serverMutex.Close();
                    serverMutex = null;
                }
                catch (Exception) { }

                serviceEngine = null;
            }
        }

        /// <summary>
        /// Runs sc to make the Service Control Manager restart the service 60000 ms (one minute)
        /// after a failure, with a reset period of 0 seconds; it blocks until sc exits.
        /// </summary>
        private static void SetRecoveryOptions()
        {
            int exitCode;
            using (Process process = new Process())
            {
                var startInfo = process.StartInfo;
                startInfo.FileName = "sc";
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                startInfo.Arguments = string.Format(
                              @"failure ""{0}"" reset= 0 actions= restart/60000", "Brabefen Diagnostic Manager Collection Service");

                process.Start();
                process.WaitForExit();

                exitCode = process.ExitCode;
            }

            switch (exitCode)
            {
                // 0 is success and 1060 is the Win32 code for a service that is not installed, as
                // when running from the console without installing; any other code throws
                // InvalidOperationException.
                case 0:
                case 1060:
                    break;
                default:
                    throw new InvalidOperationException();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The container created here is what Dispose releases.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ServiceName = "CollectionService";
        }

    }
}
