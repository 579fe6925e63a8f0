/*
 * Tests ODataConnection against the cloud service from Cloud.Start. It covers single operations
 * through Execute, batched operations through ExecuteBatch, sign-in on first use and again after
 * the service expires tokens, and the failure on wrong credentials. The service's recorded
 * Requests let tests count token and batch calls. The last test uses SimpleODataClient on its own,
 * with no reachable server, to check that an operation held for later serializes to text and back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brabefen.Cloud.Monitor.OData.Client;
using Brabefen.Cloud.Monitor.OData.Interfaces;
using CloudStandIn;
using Xunit;

namespace Cloud.Tests
{
    public class ODataTests
    {
        private static ODataConnection Connect(CloudServiceStandIn cloud, int operationsPerBatch = 10, string password = Cloud.Password)
        {
            // The lambda issues one GET of Entities, and operationsPerBatch caps how many
            // operations go into a single batch request.
            return new ODataConnection(cloud.ODataUri.AbsoluteUri, cloud.BaseUri.AbsoluteUri, Cloud.ClientId, Cloud.UserName, password,
                client => { client.For("Entities").Get().Wait(); return true; }, operationsPerBatch);
        }

        private static object Entity(Guid id, string name)
        {
            // The anonymous object's properties become the entity's fields; EntityType and
            // HeartBeat are read back below.
            return new { EntityId = id, Name = name, EntityType = 3, HeartBeat = new DateTime(2024, 5, 1, 12, 0, 0) };
        }

        [Fact]
        public void GetInsertUpdateDelete_SignInOnFirstUse_AndAgainAfterTheTokenExpires()
        {
            using (var cloud = Cloud.Start())
            {
                var connection = Connect(cloud);
                var id = Guid.NewGuid();

                connection.Execute(c => c.For("Entities").Set(Entity(id, "SP-WFE1")).Post().Wait());
                // Expiring the tokens between the two calls forces the connection to sign in again
                // before the Put.
                cloud.ExpireAccessTokens();
                connection.Execute(c => c.For("Entities").Key(id).Set(new { Name = "SP-WFE1b" }).Put().Wait());

                IDictionary<string, object> found = null;
                connection.Execute(c => found = c.For("Entities").Filter("EntityId eq " + id).Get().Result.Single());
                Assert.Equal(id, found["EntityId"]);
                Assert.Equal("SP-WFE1b", found["Name"]);
                Assert.Equal(3, found["EntityType"]);
                // HeartBeat comes back as a DateTimeOffset. Comparing its DateTime checks that the
                // stored clock time survived.
                Assert.Equal(new DateTime(2024, 5, 1, 12, 0, 0), ((DateTimeOffset)found["HeartBeat"]).DateTime);
                // Two token requests: one on first use and one after the tokens expired.
                Assert.Equal(2, cloud.Requests.Count(r => r.Path == "/token"));

                connection.Execute(c => c.For("Entities").Key(id).Delete().Wait());
                Assert.Empty(cloud.Entries("Entities"));
            }
        }

        [Fact]
        public void ExecuteBatch_SendsBatchesOfN_AndGetSuccessfullyPostedConfirmsThem()
        {
            using (var cloud = Cloud.Start())
            {
                var connection = Connect(cloud, operationsPerBatch: 2);
                connection.RenewToken();
                var operations = new List<IOperation>();
                var queue = new Queue<Action<IBatch>>();
                foreach (var id in Enumerable.Range(0, 5).Select(_ => Guid.NewGuid()))
                {
                    queue.Enqueue(batch => batch.AddOperation(c =>
                    {
                        // PostOnHold builds the operation without sending it; the batch sends it.
                        // The list keeps each operation for the GetSuccessfullyPosted check.
                        var operation = c.For("Entities").Set(Entity(id, "server")).Key("EntityId eq " + id).PostOnHold();
                        operations.Add(operation);
                        return operation;
                    }));
                }

                connection.ExecuteBatch(queue);

                // Five operations at two per batch give batches of 2, 2 and 1, which is three
                // batch requests.
                Assert.Equal(3, cloud.Requests.Count(r => r.Path == "/odata/$batch"));
                Assert.Equal(5, cloud.Entries("Entities").Count);
                Assert.Equal(5, connection.GetSuccessfullyPosted(operations).Count());
            }
        }

        [Fact]
        public void ExecuteBatch_OnAnExpiredToken_SignsInAgainAndSendsTheFailedBatchAgain()
        {
            using (var cloud = Cloud.Start())
            {
                var connection = Connect(cloud, operationsPerBatch: 2);
                connection.RenewToken();
                // The tokens expire right after sign-in, so the first batch goes out with a token
                // the service no longer accepts.
                cloud.ExpireAccessTokens();
                var operations = new List<IOperation>();
                var queue = new Queue<Action<IBatch>>();
                foreach (var id in Enumerable.Range(0, 4).Select(_ => Guid.NewGuid()))
                {
                    queue.Enqueue(batch => batch.AddOperation(c =>
                    {
                        var operation = c.For("Entities").Set(Entity(id, "server")).Key("EntityId eq " + id).PostOnHold();
                        operations.Add(operation);
                        return operation;
                    }));
                }

                connection.ExecuteBatch(queue);

                // The first batch is built again after signing in, so all four entities reach the service.
                Assert.Equal(6, operations.Count);
                // GetSuccessfullyPosted returns all six operations, including the two built for
                // the failed first attempt.
                Assert.Equal(operations, connection.GetSuccessfullyPosted(operations));
            }
        }

        [Fact]
        public void Execute_WithWrongCredentials_ReportsThatSignInFailed()
        {
            using (var cloud = Cloud.Start())
            {
                var connection = Connect(cloud, password: "wrong");

                // The sign-in failure surfaces as a plain Exception whose message says
                // authentication was not possible.
                var error = Assert.Throws<Exception>(() => connection.Execute(c => c.For("Entities").Get().Wait()));

                Assert.Contains("It was not possible authenticating", error.Message);
                Assert.False(connection.IsAuthenticated());
            }
        }

        [Fact]
        public void PersistableOperation_RoundTripsThroughItsText_ButAGetCannotBeStored()
        {
            // Nothing is contacted at this address; the operations are only built and serialized.
            var client = new SimpleODataClient("http://127.0.0.1:1/odata/", string.Empty);
            var id = Guid.NewGuid();
            // For with true yields operations of the persistable type, which is why this cast
            // succeeds.
            var stored = (PersistableSimpleODataOperation<IDictionary<string, object>>)client.For("Entities", true).Key(id).Set(new { Name = "farm", EntityType = 2 }).PutOnHold();

            var restored = new PersistableSimpleODataOperation<IDictionary<string, object>>(client);
            // Deserialize restores the operation from the text Serialize produced. Serializing the
            // restored operation must give the same text again.
            restored.Deserialize(stored.Serialize());

            Assert.Equal(OperationType.PUT, restored.OperationType);
            Assert.Equal(stored.Serialize(), restored.Serialize());
            // A GET held for later has no stored form, so Serialize throws NotSupportedException.
            Assert.Throws<NotSupportedException>(() => ((PersistableSimpleODataOperation<IDictionary<string, object>>)client.For("Entities", true).GetOnHold()).Serialize());
        }
    }
}
