using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Melretro.SharePoint.DiagnosticManager.CoreServices;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Database;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service;

namespace Pages.Tests
{
    /// <summary>Runs PageUtil.exe as a program in a temp folder of its own, optionally with a stand-in farm file.</summary>
    public sealed class PageUtilRun : IDisposable
    {
        public static readonly string BinDir = Path.GetDirectoryName(new Uri(typeof(PageUtilRun).Assembly.CodeBase).LocalPath);
        public static readonly string ExampleDir = Path.Combine(BinDir, "ComponentAnalysisPage");

        public string Dir { get; private set; }

        public PageUtilRun()
        {
            Dir = Path.Combine(Path.GetTempPath(), "pageutil-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
        }

        public string PathOf(string name)
        {
            return Path.Combine(Dir, name);
        }

        public string Run(string farmFile, params string[] args)
        {
            var info = new ProcessStartInfo("mono", "\"" + Path.Combine(BinDir, "PageUtil.exe") + "\" " + string.Join(" ", args))
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = Dir
            };
            info.EnvironmentVariables.Remove("DM_SHAREPOINT_FARM");
            if (farmFile != null) info.EnvironmentVariables["DM_SHAREPOINT_FARM"] = farmFile;
            using (var p = Process.Start(info))
            {
                string output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
                p.WaitForExit();
                return output;
            }
        }

        public void Dispose()
        {
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }

        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }
    }

    /// <summary>
    /// The collection service's engine, started in this process on the port PageUtil calls (5292),
    /// with a repository database of the tests' own.
    /// </summary>
    public sealed class CollectionServiceFixture : IDisposable
    {
        public CollectionServiceFixture()
        {
            CoreGlobals.RepositoryHost = "localhost";
            CoreGlobals.RepositoryDatabase = "DiagnosticManager_PagesTests";
            CoreGlobals.CollectionService_DefaultTcpPort = 5292;
            StartEngine();
        }

        /// <summary>Starts the engine; the port may still be held a moment after a stop.</summary>
        public void StartEngine()
        {
            for (int attempt = 0; ; attempt++)
            {
                try { ServiceEngine.Instance.Start(); return; }
                catch (SocketException) when (attempt < 20) { Thread.Sleep(500); }
            }
        }

        /// <summary>A farm row of its own for a test, so tests don't see each other's pages.</summary>
        public int NewFarm()
        {
            return (int)Repository.Scalar("INSERT INTO SPFarm (SPID, FarmName, FarmNameFriendly) VALUES (@spid, @name, @friendly) RETURNING SPFarmID",
                "spid", Guid.NewGuid().ToString(), "name", "SharePoint_Config", "friendly", "Test Farm");
        }

        public void Dispose()
        {
            ServiceEngine.Instance.Stop();
        }
    }
}
