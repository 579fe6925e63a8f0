using System;
using CloudStandIn;

namespace Cloud.Tests
{
    /// <summary>
    /// A stand-in of the cloud's services with one client and one user, and the monitor's test
    /// database (PostgreSQL, started by ./build.sh db).
    /// </summary>
    internal static class Cloud
    {
        public const string ClientId = "monitor-agent";
        public const string UserName = "agent@example.test";
        public const string Password = "agent-password";

        public static CloudServiceStandIn Start()
        {
            var cloud = new CloudServiceStandIn();
            cloud.AddClient(ClientId);
            cloud.AddUser(UserName, Password);
            cloud.AddCollection("Entities", "EntityId");
            cloud.AddCollection("EntityMembership", "EntityMembershipId");
            return cloud;
        }

        public static string ConnectionString =>
            "Host=127.0.0.1;Database=brabefen_cloud_tests;Username=" + (Environment.GetEnvironmentVariable("PGUSER") ?? Environment.UserName);
    }
}
