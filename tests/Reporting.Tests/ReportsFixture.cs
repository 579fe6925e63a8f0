/*
 * Sets up the collection service's engine for report tests against a dedicated repository
 * database, then points the remote-control API at it. It stores the repository host and database
 * in the static CoreGlobals and picks a loopback port that the OS reports as free. It then runs
 * the seed SQL from farm-data.sql, which sits beside the test assembly, through a repository
 * connection, starts the engine singleton, and sets API to that host and port. The globals must be
 * set before the connection is opened and the engine is started. Dispose stops the engine.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Brabefen.DiagnosticManager.ServerAPI;
using Melretro.SharePoint.DiagnosticManager.CoreServices;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Database;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service;

namespace Reporting.Tests
{
    /// <summary>
    /// The collection service's engine on a free port with its own repository, loaded with the
    /// example's farm data; API.RemoteControl points at it.
    /// </summary>
    public sealed class ReportsFixture : IDisposable
    {
        /// <summary>
        /// Fixed once, when the fixture is built, so End and Start give every test the same
        /// seven-day window instead of one that moves between calls.
        /// </summary>
        public readonly DateTime End = DateTime.UtcNow;
        public DateTime Start { get { return End.AddDays(-7); } }

        public ReportsFixture()
        {
            CoreGlobals.RepositoryHost = "localhost";
            CoreGlobals.RepositoryDatabase = "DiagnosticManager_ReportingTests";
            // Port 0 makes the OS choose an unused port. The listener is stopped at once so the
            // engine can bind that port, and API.Port below reads the same global.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            CoreGlobals.CollectionService_DefaultTcpPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            string seed = Path.Combine(Path.GetDirectoryName(typeof(ReportsFixture).Assembly.Location), "farm-data.sql");
            using (var connection = Repository.OpenConnection())
                Repository.Command(connection, File.ReadAllText(seed)).ExecuteNonQuery();

            ServiceEngine.Instance.Start();
            API.ServerName = "localhost";
            API.Port = CoreGlobals.CollectionService_DefaultTcpPort;
        }

        public void Dispose()
        {
            ServiceEngine.Instance.Stop();
        }
    }
}
