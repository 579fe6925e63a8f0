/*
 * Starts the collection service in three ways, as a console program under mono, as a daemon under
 * mono-service, and as CoreService inside separate AppDomains. It then checks log text,
 * CoreGlobals values, exit codes and error messages. In-domain starts run inside WithStubsOnPath,
 * so the stub sc on PATH answers the service, and its exit code can be set through SC_EXIT_CODE.
 * Each test builds its own ServiceRun, so ports, config and log folders are not shared.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using System.Threading;
using Melretro.SharePoint.DiagnosticManager.CollectionService;
using Xunit;

namespace Service.Tests
{
    public class StartTests
    {
        [Fact]
        public void ConsoleStartRunsUntilEnterAndStopsCleanly()
        {
            // The negative AddFarmTimeout is expected to show in the log as 60, so an invalid
            // value is replaced on start.
            using (var run = new ServiceRun(new Dictionary<string, string> { { "AddFarmTimeout", "-5" } }))
            {
                string exe = run.CopyProgram();
                using (var p = Process.Start(ServiceRun.Mono("\"" + exe + "\" true")))
                {
                    var output = new System.Text.StringBuilder();
                    string line;
                    // Reads output until the "Press Enter" prompt or the end of the stream; the
                    // prompt line itself is not kept.
                    while ((line = p.StandardOutput.ReadLine()) != null && !line.Contains("Press Enter"))
                        output.AppendLine(line);
                    Assert.Contains("CoreService started and Scheduler is active.", output.ToString());
                    Assert.Contains("Remote control published at tcp://", output.ToString());
                    // Answering the prompt should end the program within 30 seconds with exit code
                    // 0.
                    p.StandardInput.WriteLine();
                    Assert.True(p.WaitForExit(30000));
                    Assert.Equal(0, p.ExitCode);
                }
                Assert.Contains("Started Brabefen Diagnostic Manager Collection Service, Version 1.0.0.0, as a Console application", run.LogText);
                Assert.Contains("Property DefaultTcpPort = " + run.Port, run.LogText);
                Assert.Contains("Property AddFarmTimeout = 60", run.LogText);
                Assert.Contains("}OnStop", run.LogText);
            }
        }

        [Fact]
        public void ServiceModeUnderMonoServiceStopsThroughOnStop()
        {
            using (var run = new ServiceRun())
            {
                string exe = run.CopyProgram();
                // mono-service writes the daemon's process id to this lock file; it is read below
                // to signal the daemon.
                string lockFile = Path.Combine(run.Dir, "service.lock");
                var info = ServiceRun.Mono("");
                info.FileName = "mono-service";
                info.Arguments = "-l:\"" + lockFile + "\" \"" + exe + "\"";
                // The launcher returns while the service keeps running in the background, so the
                // log is polled for "}OnStart" afterwards.
                using (var p = Process.Start(info)) p.WaitForExit(30000);
                Assert.True(WaitFor(() => run.LogText.Contains("}OnStart")), run.LogText);
                Assert.Contains("as a Windows Service", run.LogText);
                // A plain kill sends SIGTERM, which is expected to end in OnStop.
                Process.Start("kill", File.ReadAllText(lockFile).Trim()).WaitForExit();
                Assert.True(WaitFor(() => run.LogText.Contains("}OnStop")), run.LogText);
            }
        }

        [Fact]
        public void PageRequestTimeoutIsHeldInMsAndTracerXSectionReachesGlobals()
        {
            using (var run = new ServiceRun(null, "Debug"))
            {
                var svc = run.CreateService();
                ServiceRun.WithStubsOnPath(() =>
                {
                    // Read before Start: 30000 means the timeout is held in milliseconds, that is
                    // 30 seconds.
                    Assert.Equal("30000", svc.Global("PageRequestTimeout"));
                    svc.Start();
                    // Checked after Start: LogDirectory and LogLevel must match the TracerX values
                    // ServiceRun wrote into the config.
                    Assert.Equal(run.LogDir, svc.Global("LogDirectory"));
                    Assert.Equal("Debug", svc.Global("LogLevel"));
                    svc.Stop();
                });
            }
        }

        [Fact]
        public void UnknownLogLevelFallsBackToError()
        {
            // "Loud" is no level name, and the service is expected to fall back to "Error".
            using (var run = new ServiceRun(null, "Loud"))
            {
                var svc = run.CreateService();
                ServiceRun.WithStubsOnPath(() =>
                {
                    svc.Start();
                    Assert.Equal("Error", svc.Global("LogLevel"));
                    svc.Stop();
                });
            }
        }

        [Fact]
        public void AnScExitCodeOtherThan0And1060AbortsStart()
        {
            using (var run = new ServiceRun())
            {
                var svc = run.CreateService();
                ServiceRun.WithStubsOnPath(() =>
                {
                    // The stub sc exits with 5; InDomain's "TypeName: message" format lets the
                    // type be checked by prefix.
                    var e = Assert.Throws<Exception>(() => svc.Start());
                    Assert.StartsWith("InvalidOperationException", e.Message);
                }, "5");
                Assert.Contains("OnStart() failed.", run.LogText);
            }
        }

        [Fact]
        public void SecondInstanceIsRefusedWhileTheFirstHoldsTheMutex()
        {
            // Two runs with their own folders and ports, each in its own AppDomain; the second
            // must still be refused while the first is running.
            using (var first = new ServiceRun())
            using (var second = new ServiceRun())
            {
                var a = first.CreateService();
                var b = second.CreateService();
                Exception refused = null, holderError = null;
                ServiceRun.WithStubsOnPath(() =>
                {
                    var started = new ManualResetEvent(false);
                    var done = new ManualResetEvent(false);
                    var holder = new Thread(() =>
                    {
                        // started is set even if Start failed, so the main thread never waits
                        // forever. Start and Stop stay on this one thread, because a mutex can be
                        // released only by the thread that owns it.
                        try { a.Start(); } catch (Exception e) { holderError = e; }
                        started.Set();
                        done.WaitOne();
                        a.Stop();
                    });
                    holder.Start();
                    started.WaitOne();
                    // The second start runs and finishes before done releases the first instance,
                    // so the first instance is still running during it.
                    var other = new Thread(() => { try { b.Start(); } catch (Exception e) { refused = e; } });
                    other.Start();
                    other.Join();
                    done.Set();
                    holder.Join();
                });
                Assert.Null(holderError);
                Assert.NotNull(refused);
                Assert.Contains("Another instance of the Collection Service is already running.", refused.Message);
            }
        }

        [Fact]
        public void InteractWithDesktopReachesItsOwnErrorWithoutWmi()
        {
            // Only the wrapping message is fixed; InnerException just has to be present.
            var e = Assert.Throws<Exception>(() => ServiceOptions.InteractWithDesktop(new ServiceController("CollectionService")));
            Assert.Equal("Interaction with desktop request failed", e.Message);
            Assert.NotNull(e.InnerException);
        }

        private static bool WaitFor(Func<bool> condition)
        {
            // Polls up to 300 times at 100 ms intervals, about 30 seconds, then returns one final
            // check of the condition.
            for (int i = 0; i < 300 && !condition(); i++) Thread.Sleep(100);
            return condition();
        }
    }
}
