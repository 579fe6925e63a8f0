// Example: the cloud client library against a local stand-in of the cloud's services (stubs/CloudServices):
// sign in, upload files, push and list entities, evaluate job triggers, probe a page behind the sign-in.
// PostgreSQL stands in for the monitor's SQL Server database (./build.sh db starts it).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Brabefen.Cloud.Client;
using Brabefen.Cloud.Monitor.Entities;
using Brabefen.Cloud.Monitor.EntitySync.Interface;
using Brabefen.Cloud.Monitor.EntitySync.Synchronizer;
using Brabefen.Cloud.Monitor.Job.Interfaces;
using Brabefen.Cloud.Monitor.Job.Scheduler;
using Brabefen.Cloud.Monitor.OData.Client;
using Brabefen.Cloud.Monitor.Pages;
using Brabefen.CloudHelper;
using CloudStandIn;

namespace CloudExample
{
    /// <summary>
    /// Debug messages are dropped and Error messages are echoed with an indent, so only errors from
    /// the tree builder reach the console.
    /// </summary>
    internal class ConsoleLog : ILog
    {
        public void Debug(string message) { }
        public void Error(string message) { Console.WriteLine("  log error: " + message); }
    }

    internal static class Program
    {
        /// <summary>
        /// These three values are registered with cloud at the start of Main and then reused by
        /// sign-in, the OData connection and the page probe, so they must stay in step with each
        /// other.
        /// </summary>
        private const string ClientId = "monitor-agent";
        private const string UserName = "agent@example.test";
        private const string Password = "agent-password";

        private static int Main()
        {
            // The database name comes from CLOUD_EXAMPLE_DB and the user from PGUSER, each with a
            // fallback when unset. The same connection string reaches the tree builder, the
            // synchronizer and the trigger repository.
            var database = Environment.GetEnvironmentVariable("CLOUD_EXAMPLE_DB") ?? "brabefen_cloud_example";
            var connectionString = "Host=127.0.0.1;Database=" + database + ";Username=" + (Environment.GetEnvironmentVariable("PGUSER") ?? Environment.UserName);

            // No step below catches exceptions. A failure anywhere leaves Main with that exception
            // instead of returning 0, and cloud is disposed on the way out either way.
            using (var cloud = new CloudServiceStandIn())
            {
                cloud.AddClient(ClientId);
                cloud.AddUser(UserName, Password);
                cloud.AddCollection("Entities", "EntityId");
                cloud.AddCollection("EntityMembership", "EntityMembershipId");
                Console.WriteLine("Cloud stand-in at " + cloud.BaseUri);

                // 1. Sign in and discover the services.
                var auth = AuthenticationServiceFactory.CreateClient(new AuthenticationClientOptions(cloud.BaseUri, ClientId));
                // GetAwaiter().GetResult() blocks on the async call and rethrows its original
                // exception rather than an AggregateException. token.Token is what both uploads
                // send.
                var token = auth.AuthenticateAsync(UserName, Password).GetAwaiter().GetResult();
                Console.WriteLine("Signed in; token expires " + token.Expiry.ToString("u"));
                foreach (var service in auth.DiscoverServicesAsync().GetAwaiter().GetResult().Values)
                {
                    Console.WriteLine("  service " + service.Name + " " + service.Version + " at " + service.Url);
                }

                // 2. Upload a file, then a batch of two.
                var file = new SendFile();
                // The single transfer is built on one SendFile in this order (payload bytes,
                // FileName parameter, event name) and only then sent.
                file.PrepareSingleFileTransfer(Encoding.UTF8.GetBytes("farm inventory"));
                file.AddParametertoSingleFile("FileName", "inventory.txt");
                file.AddEventtoSingleFile("InventoryCollected");
                var single = file.SendSingleFile(cloud.BaseUri.AbsoluteUri, token.Token, "1.1");
                // StatusCode is cast to int so the numeric HTTP code prints.
                // Content.ReadAsStringAsync().Result blocks until the body is read.
                Console.WriteLine("Uploaded a file: " + (int)single.StatusCode + " " + single.Content.ReadAsStringAsync().Result);

                // Each batch part gets its own SendFile with payload and FileName but no event,
                // unlike the single upload. The batch is sent once, after both parts are added.
                var batch = new BatchUpload();
                foreach (var name in new[] { "servers.csv", "sites.csv" })
                {
                    var part = new SendFile();
                    part.PrepareSingleFileTransfer(Encoding.UTF8.GetBytes("rows of " + name));
                    part.AddParametertoSingleFile("FileName", name);
                    batch.AddFiletoBatch(part);
                }
                Console.WriteLine("Uploaded a batch: " + batch.SendFileBatch(cloud.BaseUri.AbsoluteUri, token.Token).Result);

                // 3. Push a collected farm to the OData service, push it again unchanged, then change one server and push.
                var connection = new ODataConnection(cloud.ODataUri.AbsoluteUri, cloud.BaseUri.AbsoluteUri, ClientId, UserName, Password,
                    client => { client.For("Entities").Get().Wait(); return true; }, 10);
                // A fresh id per run. The same value goes to the tree builder and to every entity
                // CollectFarm creates, so they agree within one run.
                var appId = Guid.NewGuid();
                // The list is set on the shared EntitySynchronizer.Instance and also handed to the
                // builder, so both work from the same Farm and Server types that CollectFarm
                // produces.
                var entityTypes = new List<EntityType>
                {
                    new EntityType { EntityTypeId = MonitorEntityType.Farm, Type = "Farm" },
                    new EntityType { EntityTypeId = MonitorEntityType.Server, Type = "Server" }
                };
                EntitySynchronizer.Instance.EntityTypes = entityTypes;
                var builder = new ServiceEntityTreesBuilder(connection, appId, entityTypes, new ConsoleLog(), connectionString);

                // The first two passes collect identical farms, with SP-WFE1 at model G9. The
                // third changes it to G10, while SP-SQL1 stays G9. Before each push the service
                // tree is found by comparing root path strings, so service is null when no tree
                // matches yet.
                foreach (var wfeModel in new[] { "G9", "G9", "G10" })
                {
                    var collected = CollectFarm(appId, wfeModel);
                    var service = builder.GetEntityTrees().FirstOrDefault(tree => tree.Root.Path.ToString() == collected.Root.Path.ToString());
                    var pushed = EntitySynchronizer.Instance.Synchronize(connection, connectionString, collected, service);
                    // An empty result prints "nothing to push", otherwise each node prints as
                    // entity Name plus Status. node.Entity is cast to MonitorEntity, so an entity
                    // of another type would throw InvalidCastException.
                    Console.WriteLine("Entity sync: " + (pushed.Count == 0 ? "nothing to push" : string.Join(", ", pushed.Select(node => ((MonitorEntity)node.Entity).Name + " " + node.Status))));
                }
                // Single throws unless the service holds exactly one tree, which means all three
                // pushes must have landed under the same root path.
                var serviceTree = builder.GetEntityTrees().Single();
                Console.WriteLine("The service holds " + serviceTree.Nodes.Count + " entities: " + string.Join(", ", serviceTree.Nodes.Keys));

                // 4. Job triggers: when does a daily 02:00 trigger fire; store it and read it back.
                var daily = new JobTrigger(JobTriggerType.Daily) { Start = new DateTime(2024, 3, 1, 2, 0, 0) };
                // The trigger is tested at its own time of day on a later day, twelve hours after
                // that, and at its time of day on the following day. Each result prints as True or
                // False.
                foreach (var at in new[] { new DateTime(2024, 3, 4, 2, 0, 0), new DateTime(2024, 3, 4, 14, 0, 0), new DateTime(2024, 3, 5, 2, 0, 0) })
                {
                    Console.WriteLine("Daily trigger at " + at.ToString("yyyy-MM-dd HH:mm") + ": " + daily.IsTimeToTrigger(at));
                }
                // Random.Next excludes int.MaxValue, so the id lies from 1000000 up to
                // int.MaxValue - 1, which makes a clash with rows from earlier runs unlikely. Load
                // is expected to return exactly one trigger for that id, otherwise Single throws.
                using (var repository = EntitySynchronizer.GetRepository(connectionString))
                {
                    var jobId = new Random().Next(1000000, int.MaxValue);
                    JobTrigger.Save(repository, new List<IJobTrigger> { daily }, jobId);
                    var loaded = JobTrigger.Load(repository, jobId).Single();
                    Console.WriteLine("Stored trigger reads back as " + loaded.Type + " from " + loaded.Start.ToString("yyyy-MM-dd HH:mm"));
                }

                // 5. Probe a page of the cloud that sits behind its sign-in.
                cloud.AddPage("/portal/dashboard", "<html><head><title>Dashboard</title></head><body>ok</body></html>", "portal-web");
                // The URL joins BaseUri with the path registered just above, and the credentials
                // are the ones used for sign-in. PageLoaded and PageOutput are read from the same
                // probe after ProcessPage, so they describe this call.
                var probe = new MonitorCloudPagesFactory();
                var loadTime = probe.ProcessPage(new MonitorPage
                {
                    MonitorUrl = cloud.BaseUri.AbsoluteUri + "portal/dashboard",
                    PageType = MonitorPage.PageTypes.BrabefenCloud,
                    Username = UserName,
                    Password = Password
                }, true);
                Console.WriteLine("Page loaded after sign-in in " + loadTime + " ms: " + probe.PageLoaded + ", " + probe.PageOutput.Length + " characters");
            }
            return 0;
        }

        /// <summary>
        /// The type tree nests Server under Farm, matching the two levels submitted below: the farm
        /// root, then two servers.
        /// </summary>
        private static IEntityTree CollectFarm(Guid appId, string wfeModel)
        {
            var farm = new Farm { AppId = appId, Name = "Farm A", NaturalKey = "farm-a", FarmNameFriendly = "Production" };
            var root = new EntityTreeNode(farm, true);
            root.Path.AddDescendant(farm.EntityType, farm.NaturalKey);
            var tree = new EntityTree(root, new EntityTypeTree("Farm", new EntityTypeTree("Server")));
            foreach (var server in new[]
            {
                new Server { AppId = appId, Name = "SP-WFE1", NaturalKey = "sp-wfe1", Model = wfeModel },
                new Server { AppId = appId, Name = "SP-SQL1", NaturalKey = "sp-sql1", Model = "G9" }
            })
            {
                // Parsing the root path's string into a new EntityPath means AddDescendant extends
                // this copy and leaves root.Path unchanged. For example, the farm-a path plus a
                // Server step keyed sp-wfe1.
                var path = new EntityPath();
                path.FromString(root.Path.ToString());
                tree.SubmitEntity(path.AddDescendant(server.EntityType, server.NaturalKey), server);
            }
            return tree;
        }
    }
}
