/*
 * Tests entity synchronization end to end against the cloud service from Cloud.Start and the test
 * database. Collect builds a farm-and-servers EntityTree the way an agent would.
 * EntitySynchronizer.Synchronize pushes that tree over an ODataConnection and stores each entity's
 * checksum in the database. ServiceEntityTreesBuilder then reads the trees back from the service,
 * joined with the stored checksums, and a later Synchronize call compares against them. Further
 * tests cover how the builder handles stale or unreachable checksum storage, and how EntityTree
 * and EntityPath treat paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brabefen.Cloud.Monitor.Entities;
using Brabefen.Cloud.Monitor.EntitySync.Interface;
using Brabefen.Cloud.Monitor.EntitySync.Synchronizer;
using Brabefen.Cloud.Monitor.Job.Interfaces;
using Brabefen.Cloud.Monitor.OData.Client;
using CloudStandIn;
using Xunit;

namespace Cloud.Tests
{
    public class EntitySyncTests
    {
        /// <summary>
        /// Keeps only error messages, so a test can assert what the builder logged.
        /// </summary>
        private class Log : ILog
        {
            public readonly List<string> Errors = new List<string>();
            public void Debug(string message) { }
            public void Error(string message) { Errors.Add(message); }
        }

        private static readonly List<EntityType> Types = new List<EntityType>
        {
            new EntityType { EntityTypeId = MonitorEntityType.Farm, Type = "Farm" },
            new EntityType { EntityTypeId = MonitorEntityType.Server, Type = "Server" },
            new EntityType { EntityTypeId = MonitorEntityType.Page, Type = "Page" }
        };

        public EntitySyncTests()
        {
            // Instance is a shared singleton, and xUnit runs this constructor before every test.
            // The entity types are therefore set no matter which test runs first.
            EntitySynchronizer.Instance.EntityTypes = Types;
        }

        private static ODataConnection Connect(CloudServiceStandIn cloud)
        {
            // The final argument, 4, is the number of operations per batch, the same position as
            // the operationsPerBatch parameter in ODataTests.Connect.
            return new ODataConnection(cloud.ODataUri.AbsoluteUri, cloud.BaseUri.AbsoluteUri, Cloud.ClientId, Cloud.UserName, Cloud.Password,
                client => { client.For("Entities").Get().Wait(); return true; }, 4);
        }

        private static IEntityTree Collect(Guid appId, params Server[] servers)
        {
            var farm = new Farm { AppId = appId, Name = "Farm A", NaturalKey = "farm-a" };
            var root = new EntityTreeNode(farm, true);
            // AddDescendant changes the path it is called on; its result is not used here, yet the
            // root's path afterwards starts with the farm's type and natural key.
            root.Path.AddDescendant(farm.EntityType, farm.NaturalKey);
            // The type tree admits only Farm with Server children. SubmitEntity drops any path
            // that does not fit it, as
            // EntityTree_DropsPathsOutsideTheTypeTree_AndRejectsARepeatedPath shows.
            var tree = new EntityTree(root, new EntityTypeTree("Farm", new EntityTypeTree("Server")));
            foreach (var server in servers)
            {
                server.AppId = appId;
                // Each server gets its own copy of the root path, parsed from its string. Because
                // AddDescendant changes the path it is called on, appending a server to a copy
                // leaves root.Path untouched.
                var path = new EntityPath();
                path.FromString(root.Path.ToString());
                tree.SubmitEntity(path.AddDescendant(server.EntityType, server.NaturalKey), server);
            }
            return tree;
        }

        [Fact]
        public void BuilderReadsServiceTreesWithStoredChecksums_AndSynchronizerPushesOnlyTheDifferences()
        {
            using (var cloud = Cloud.Start())
            {
                var appId = Guid.NewGuid();
                var connection = Connect(cloud);
                var builder = new ServiceEntityTreesBuilder(connection, appId, Types, new Log(), Cloud.ConnectionString);
                // The service holds nothing yet for this new appId, so the builder returns no
                // trees.
                Assert.Empty(builder.GetEntityTrees());

                var first = EntitySynchronizer.Instance.Synchronize(connection, Cloud.ConnectionString,
                    Collect(appId, new Server { Name = "WFE1", NaturalKey = "wfe1", Model = "G9" }, new Server { Name = "SQL1", NaturalKey = "sql1", Model = "G9" }));
                // The farm and two servers make three entities, all reported Created on the first
                // run.
                Assert.All(first, node => Assert.Equal(EntityTreeNodeStatus.Created, node.Status));
                Assert.Equal(3, cloud.Entries("Entities").Count);

                var held = builder.GetEntityTrees().Single();
                Assert.Equal(3, held.Nodes.Count);
                // Node keys are path strings. Each segment carries an entity type number and a
                // natural key.
                var storedWfe1 = held.Nodes["-|-2-+-farm-a-|-3-+-wfe1"];
                Assert.Equal(first.Single(n => n.Path.ToString() == "-|-2-+-farm-a-|-3-+-wfe1").Checksum, storedWfe1.Checksum);

                var collected = Collect(appId, new Server { Name = "WFE1", NaturalKey = "wfe1", Model = "G10" }, new Server { Name = "APP1", NaturalKey = "app1", Model = "G9" });
                // Passing the held tree lets the synchronizer compare against it. WFE1's model
                // changed, APP1 is new and SQL1 is missing. The unchanged farm is not reported.
                var second = EntitySynchronizer.Instance.Synchronize(connection, Cloud.ConnectionString, collected, held);

                // APP1 is reported as UpdateCreation rather than Created, because it first appears
                // in a run that has a held tree to compare with.
                Assert.Equal(new[] { "WFE1 Updated", "APP1 UpdateCreation", "SQL1 Deleted" },
                    second.Select(node => ((MonitorEntity)node.Entity).Name + " " + node.Status));
                Assert.Equal(EntityTreeStatus.Synchronized, collected.Status);
                Assert.Equal(3, cloud.Entries("EntityMembership").Count);
                var wfe1 = cloud.Entries("Entities").Single(e => (string)e["Name"] == "WFE1");
                Assert.Equal("G10", (string)wfe1["Model"]);
                // The update keeps the EntityId of the stored node, so WFE1 is changed in place
                // rather than recreated.
                Assert.Equal(((MonitorEntity)storedWfe1.Entity).EntityId, (Guid)wfe1["EntityId"]);
                // The builder now sees the farm, app1 and wfe1; SQL1's deletion has reached the
                // service.
                Assert.Equal(new[] { "-|-2-+-farm-a", "-|-2-+-farm-a-|-3-+-app1", "-|-2-+-farm-a-|-3-+-wfe1" },
                    builder.GetEntityTrees().Single().Nodes.Keys.OrderBy(k => k));

                // The stored checksum, not the service's copy, is what the next run compares with.
                var app1 = ((MonitorEntity)second.Single(node => node.Status == EntityTreeNodeStatus.UpdateCreation).Entity).EntityId;
                using (var repository = EntitySynchronizer.GetRepository(Cloud.ConnectionString))
                {
                    // APP1's stored checksum is overwritten directly in the database, so it no
                    // longer matches the one a fresh collection computes.
                    var stored = repository.Select<EntityDTO>(app1);
                    stored.Checksum = "pushed by another agent";
                    repository.Update(stored);
                }
                var third = EntitySynchronizer.Instance.Synchronize(connection, Cloud.ConnectionString,
                    Collect(appId, new Server { Name = "WFE1", NaturalKey = "wfe1", Model = "G10" }, new Server { Name = "APP1", NaturalKey = "app1", Model = "G9" }),
                    builder.GetEntityTrees().Single());
                // Nothing in the collection changed, yet APP1 is pushed again because its stored
                // checksum differs. WFE1's stored checksum matches, so WFE1 is left alone.
                Assert.Equal(new[] { "APP1 Updated" }, third.Select(node => ((MonitorEntity)node.Entity).Name + " " + node.Status));
            }
        }

        [Fact]
        public void Builder_DropsStoredChecksumsOfEntitiesTheServiceNoLongerHolds()
        {
            using (var cloud = Cloud.Start())
            {
                var stale = Guid.NewGuid();
                using (var repository = EntitySynchronizer.GetRepository(Cloud.ConnectionString))
                {
                    // This EntityId belongs to no entity in the service, so its checksum row is
                    // stale.
                    repository.Insert(new EntityDTO { EntityId = stale, Checksum = "old" });
                }

                // Only the side effect of GetEntityTrees matters here: the builder removes stored
                // checksums whose entities the service no longer holds.
                new ServiceEntityTreesBuilder(Connect(cloud), Guid.NewGuid(), Types, new Log(), Cloud.ConnectionString).GetEntityTrees();

                using (var repository = EntitySynchronizer.GetRepository(Cloud.ConnectionString))
                {
                    // Selecting the removed row returns an entity whose EntityId is Guid.Empty.
                    Assert.Equal(Guid.Empty, repository.Select<EntityDTO>(stale).EntityId);
                }
            }
        }

        [Fact]
        public void Builder_OnAnUnreachableDatabase_LogsAndTreatsEveryEntityAsChanged()
        {
            using (var cloud = Cloud.Start())
            {
                var log = new Log();
                // Port 1 with a two-second timeout makes the database connection fail quickly.
                var builder = new ServiceEntityTreesBuilder(Connect(cloud), Guid.NewGuid(), Types, log, "Host=127.0.0.1;Port=1;Database=none;Username=none;Timeout=2");

                Assert.Empty(builder.GetEntityTrees());
                // The failure to reach the checksum store is logged rather than thrown, and an
                // empty result is returned.
                Assert.Contains(log.Errors, e => e.Contains("entity checksums"));
            }
        }

        [Fact]
        public void EntityTree_DropsPathsOutsideTheTypeTree_AndRejectsARepeatedPath()
        {
            var tree = Collect(Guid.NewGuid(), new Server { Name = "WFE1", NaturalKey = "wfe1" });
            var page = new EntityPath();
            page.FromString(tree.Root.Path.ToString());
            // A Page under the farm does not fit the Farm/Server type tree, so it is dropped
            // without any error.
            tree.SubmitEntity(page.AddDescendant(MonitorEntityType.Page, "home"), new Page { NaturalKey = "home" });
            var repeated = new EntityPath();
            // This path names the wfe1 server that Collect has already submitted.
            repeated.FromString(tree.Root.Path.ToString() + "-|-3-+-wfe1");

            // Only the farm and wfe1 remain: the page was dropped.
            Assert.Equal(2, tree.Nodes.Count);
            Assert.Throws<ArgumentException>(() => tree.SubmitEntity(repeated, new Server { NaturalKey = "wfe1" }));
            // Rejecting the repeat leaves the first wfe1 node's status at Created.
            Assert.Equal(EntityTreeNodeStatus.Created, tree.Nodes["-|-2-+-farm-a-|-3-+-wfe1"].Status);
        }

        [Fact]
        public void EntityPath_ReadsBackItsOwnString()
        {
            // AddAncestor puts its segment in front, so "group" ends up before farm-a in the
            // string.
            var path = new EntityPath().AddDescendant(2, "farm-a").AddDescendant(3, "wfe1").AddAncestor(1, "group");
            var copy = new EntityPath();

            copy.FromString(path.ToString());

            Assert.Equal("-|-1-+-group-|-2-+-farm-a-|-3-+-wfe1", copy.ToString());
            // Path holds one (type, key) tuple per segment, with the last added descendant at the
            // end.
            Assert.Equal(Tuple.Create(3, "wfe1"), copy.Path.Last());
        }
    }
}
