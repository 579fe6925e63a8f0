/*
 * Prepares one isolated run of the collection service and offers three ways to drive it. The
 * constructor copies the test assembly's config into a fresh temp folder and writes the setting
 * overrides into it. It also writes a free TCP port unless the caller gave one, plus a TracerX log
 * folder and level, and saves the result under the service executable's config name. A run then
 * either copies the binaries beside that config to start as a mono program, or builds CoreService
 * inside a separate AppDomain through the InDomain proxy. Mono and WithStubsOnPath put the
 * repository's stubs folder first on PATH, for a child process or for this process. Dispose
 * unloads the domain and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Xml;
using Melretro.SharePoint.DiagnosticManager.CollectionService;
using Melretro.SharePoint.DiagnosticManager.CoreServices;

namespace Service.Tests
{
    /// <summary>
    /// A copy of the collection service's configuration in a temp folder (free port, own log
    /// folder, any settings changed), and ways to run the service with it.
    /// </summary>
    public sealed class ServiceRun : IDisposable
    {
        public static readonly string BinDir = Path.GetDirectoryName(typeof(ServiceRun).Assembly.Location);
        /// <summary>
        /// Static initializers run in textual order, so BinDir must stay above this line;
        /// FindRepoRoot reads it. A failure here reaches callers as a TypeInitializationException
        /// for ServiceRun.
        /// </summary>
        public static readonly string RepoRoot = FindRepoRoot();

        public string Dir { get; private set; }
        public string ConfigFile { get; private set; }
        public string LogDir { get { return Path.Combine(Dir, "logs"); } }
        public int Port { get; private set; }

        public ServiceRun(IDictionary<string, string> settings = null, string logLevel = "Info")
        {
            // The "N" format gives 32 hex digits without hyphens, so each run gets its own folder.
            Dir = Path.Combine(Path.GetTempPath(), "svc-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            Port = FreePort();
            var doc = new XmlDocument();
            doc.Load(Path.Combine(BinDir, "Service.Tests.dll.config"));
            // Copies the caller's dictionary so that adding DefaultTcpPort leaves their object
            // unchanged; null counts as no overrides.
            var all = new Dictionary<string, string>(settings ?? new Dictionary<string, string>());
            // A caller's DefaultTcpPort wins. Port still holds the free port picked above, so in
            // that case the two can differ.
            if (!all.ContainsKey("DefaultTcpPort")) all["DefaultTcpPort"] = Port.ToString();
            // Each key is placed into the XPath as it stands. It must name an existing setting and
            // contain no single quote, or SelectSingleNode returns null and setting InnerText
            // throws.
            foreach (var pair in all)
                doc.SelectSingleNode("//setting[@name='" + pair.Key + "']/value").InnerText = pair.Value;
            ((XmlElement)doc.SelectSingleNode("//TracerX/LogFile/Directory")).SetAttribute("value", LogDir);
            ((XmlElement)doc.SelectSingleNode("//TracerX/Logger/level")).SetAttribute("value", logLevel);
            // Saved under the executable's name so that CollectionService.exe, once copied here by
            // CopyProgram, loads this file as its app config.
            ConfigFile = Path.Combine(Dir, "CollectionService.exe.config");
            doc.Save(ConfigFile);
        }

        /// <summary>
        /// Joins the text of every *.log file in LogDir, or returns an empty string when the folder
        /// does not exist yet.
        /// </summary>
        public string LogText
        {
            get
            {
                var text = new System.Text.StringBuilder();
                if (Directory.Exists(LogDir))
                    foreach (var file in Directory.GetFiles(LogDir, "*.log"))
                        using (var s = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            text.Append(new StreamReader(s).ReadToEnd());
                return text.ToString();
            }
        }

        /// <summary>Copies the service's binaries beside the config, for runs as a program.</summary>
        public string CopyProgram()
        {
            // Skips .config files so the run's own config is not overwritten by the one in BinDir;
            // true overwrites any other file already copied.
            foreach (var f in Directory.GetFiles(BinDir))
                if (!f.EndsWith(".config")) File.Copy(f, Path.Combine(Dir, Path.GetFileName(f)), true);
            return Path.Combine(Dir, "CollectionService.exe");
        }

        public static ProcessStartInfo Mono(string args, string scExitCode = null)
        {
            // UseShellExecute must be false both for redirection and for the environment changes
            // below to take effect.
            var info = new ProcessStartInfo("mono", args)
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true
            };
            // The stubs folder comes first so that its sc is found before any other; the ':'
            // separator assumes a Unix PATH.
            info.EnvironmentVariables["PATH"] = Path.Combine(RepoRoot, "stubs") + ":" + Environment.GetEnvironmentVariable("PATH");
            // When no code is given, the child inherits whatever SC_EXIT_CODE the current process
            // has.
            if (scExitCode != null) info.EnvironmentVariables["SC_EXIT_CODE"] = scExitCode;
            return info;
        }

        /// <summary>
        /// Creates CoreService inside an AppDomain whose config file is this run's. Mono's settings
        /// provider finds no entry assembly in such a domain and keeps the settings' defaults, so the
        /// run's port is given to the service's globals directly; the TracerX section is read from the file.
        /// </summary>
        public InDomain CreateService()
        {
            // ApplicationBase lets the new domain resolve assemblies from the test output, while
            // its configuration comes from this run's file.
            var setup = new AppDomainSetup { ApplicationBase = BinDir, ConfigurationFile = ConfigFile };
            domain = AppDomain.CreateDomain("svc-" + Port, null, setup);
            // InDomain derives from MarshalByRefObject, so runner is a proxy and its calls run
            // inside the new domain, against that domain's own static CoreGlobals.
            var runner = (InDomain)domain.CreateInstanceAndUnwrap(typeof(InDomain).Assembly.FullName, typeof(InDomain).FullName);
            runner.Create(Port);
            return runner;
        }

        private AppDomain domain;

        public void Dispose()
        {
            // Unloading the domain drops the service instance and the static state it set.
            if (domain != null) AppDomain.Unload(domain);
            // An IOException, for example from a file still held open, leaves the folder behind
            // instead of failing the test.
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }

        /// <summary>
        /// Environment variables are process-wide, so this also reaches code running in the
        /// service's AppDomain. A null scExitCode removes the variable.
        /// </summary>
        public static void WithStubsOnPath(Action action, string scExitCode = null)
        {
            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", Path.Combine(RepoRoot, "stubs") + ":" + path);
            Environment.SetEnvironmentVariable("SC_EXIT_CODE", scExitCode);
            try { action(); }
            finally
            {
                // Runs even when action throws. SC_EXIT_CODE is then cleared, not restored to any
                // earlier value.
                Environment.SetEnvironmentVariable("PATH", path);
                Environment.SetEnvironmentVariable("SC_EXIT_CODE", null);
            }
        }

        private static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        private static string FindRepoRoot()
        {
            // Walks upward from BinDir, then from the current directory, and returns the first
            // folder holding stubs/sc. For example, a BinDir of /r/tests/bin finds /r when
            // /r/stubs/sc exists.
            foreach (var start in new[] { BinDir, Environment.CurrentDirectory })
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                    if (File.Exists(Path.Combine(dir.FullName, "stubs", "sc")))
                        return dir.FullName;
            throw new InvalidOperationException("stubs/sc not found above " + BinDir);
        }
    }

    /// <summary>Lives in the service's AppDomain: creates CoreService and calls its start and stop as the service host does.</summary>
    public class InDomain : MarshalByRefObject
    {
        private CoreService service;

        /// <summary>On a thread of its own: CoreService's static start names its thread "Main", which a thread allows once.</summary>
        public void Create(int port)
        {
            Exception error = null;
            // The exception is caught inside the thread because it cannot surface through Join;
            // only its message is rethrown below, so its type and stack trace are lost.
            var t = new Thread(() => { try { service = new CoreService(); } catch (Exception e) { error = e; } });
            t.Start();
            t.Join();
            if (error != null) throw new Exception(error.Message);
            // Set after construction, so this port replaces whatever value construction left
            // before OnStart reads the globals.
            CoreGlobals.CollectionService_DefaultTcpPort = port;
        }

        /// <summary>
        /// OnStart takes a string[] parameter, so the empty array is wrapped as the single element
        /// of the object[] argument list.
        /// </summary>
        public void Start() { Call("OnStart", new object[] { new string[0] }); }
        public void Stop() { Call("OnStop", new object[0]); }

        private void Call(string method, object[] args)
        {
            try
            {
                // Both methods are non-public instance members and are reached by reflection; any
                // exception they throw arrives wrapped in TargetInvocationException.
                typeof(CoreService).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(service, args);
            }
            catch (TargetInvocationException e)
            {
                // Rewrapped as "TypeName: message", a plain Exception with only text, so callers
                // in the test domain can check the original type with StartsWith.
                throw new Exception(e.InnerException.GetType().Name + ": " + e.InnerException.Message);
            }
        }

        public string Global(string name)
        {
            // name must be a public static property of CoreGlobals. Convert.ToString turns a null
            // value into an empty string.
            return Convert.ToString(typeof(CoreGlobals).GetProperty(name).GetValue(null));
        }
    }
}
