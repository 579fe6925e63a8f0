/*
 * Checks file uploads against a local cloud service that Cloud.Start sets up with one client and
 * one user, and that records each upload it receives. Each test signs in for a bearer token, sends
 * one file or a batch, then inspects the recorded path, token, correlation header, parameters and
 * files. The batch test also resends the same batch to check that its manifest is not doubled. The
 * last test shows that a failed connection comes back as a built 500 reply.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using Brabefen.Cloud.Client;
using Brabefen.CloudHelper;
using CloudStandIn;
using Xunit;

namespace Cloud.Tests
{
    public class UploadTests
    {
        private static string SignIn(CloudServiceStandIn cloud)
        {
            // Signs in through the authentication client and blocks on the task. The token it
            // returns is passed to each upload.
            var client = AuthenticationServiceFactory.CreateClient(new AuthenticationClientOptions(cloud.BaseUri, Cloud.ClientId));
            return client.AuthenticateAsync(Cloud.UserName, Cloud.Password).Result.Token;
        }

        [Fact]
        public void SendFile_And_BatchUpload_PostTheFilesWithBearerTokenAndCorrelationHeader()
        {
            using (var cloud = Cloud.Start())
            {
                var token = SignIn(cloud);
                var file = new SendFile();
                file.PrepareSingleFileTransfer(Encoding.UTF8.GetBytes("farm inventory"));
                file.AddParametertoSingleFile("FileName", "inventory.txt");
                // The event is sent as a Workflow parameter, as the assertion below shows.
                file.AddEventtoSingleFile("InventoryCollected");

                // The version text selects the API path, so 1.1 posts to /api/v1.1/FileUpload.
                var reply = file.SendSingleFile(cloud.BaseUri.AbsoluteUri, token, "1.1");

                Assert.Equal(HttpStatusCode.OK, reply.StatusCode);
                var single = cloud.Uploads.Single();
                Assert.Equal("/api/v1.1/FileUpload", single.Path);
                Assert.Equal(token, single.Token);
                // The correlation header carries the sender's CorrelationID, so an upload can be
                // matched to the object that sent it.
                Assert.Equal(file.CorrelationID.ToString(), single.CorrelationId);
                Assert.Equal("farm inventory", Encoding.UTF8.GetString(single.Files.Single()));
                Assert.Contains("FileName:inventory.txt", single.Parameters);
                Assert.Contains("Workflow:InventoryCollected", single.Parameters);

                var batch = new BatchUpload();
                foreach (var name in new[] { "servers.csv", "sites.csv" })
                {
                    var part = new SendFile();
                    part.PrepareSingleFileTransfer(Encoding.UTF8.GetBytes("rows of " + name));
                    part.AddParametertoSingleFile("FileName", name);
                    batch.AddFiletoBatch(part);
                }

                // SendFileBatch returns a task, and the reply text reports the number of files
                // received.
                var batchReply = batch.SendFileBatch(cloud.BaseUri.AbsoluteUri, token).Result;

                Assert.Contains("\"files\":2", batchReply);
                var posted = cloud.Uploads.Last();
                Assert.Equal(token, posted.Token);
                Assert.Equal(batch.CorrelationID.ToString(), posted.CorrelationId);
                // Manifest.txt lists one line per file, each made of comma-separated Name:value
                // pairs. BatchFileName names the batch entry that holds the file, and FileName is
                // the parameter set above.
                var manifest = Encoding.ASCII.GetString(posted.BatchEntries["Manifest.txt"]).Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                Assert.Equal(2, manifest.Length);
                foreach (var line in manifest)
                {
                    var entryName = line.Split(',').Single(p => p.StartsWith("BatchFileName:")).Substring("BatchFileName:".Length);
                    var fileName = line.Split(',').Single(p => p.StartsWith("FileName:")).Substring("FileName:".Length);
                    Assert.Equal("rows of " + fileName, Encoding.UTF8.GetString(posted.BatchEntries[entryName]));
                }

                // The same batch is sent again, as after a failed try: one BatchFileName a line.
                batch.SendFileBatch(cloud.BaseUri.AbsoluteUri, token).Wait();
                var again = Encoding.ASCII.GetString(cloud.Uploads.Last().BatchEntries["Manifest.txt"]).Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                Assert.Equal(2, again.Length);
                Assert.All(again, line => Assert.Single(line.Split(','), p => p.StartsWith("BatchFileName:")));
            }
        }

        [Fact]
        public void SendFile_UnknownEndpointVersion_FallsBackToVersion11()
        {
            using (var cloud = Cloud.Start())
            {
                var file = new SendFile();
                file.PrepareSingleFileTransfer(new byte[] { 1, 2, 3 });

                // 2.5 is not a known version, yet the post still goes to the 1.1 path.
                file.SendSingleFile(cloud.BaseUri.AbsoluteUri, SignIn(cloud), "2.5");

                Assert.Equal("/api/v1.1/FileUpload", cloud.Uploads.Single().Path);
            }
        }

        [Fact]
        public void SendFile_ServiceUnreachable_ReturnsABuilt500Reply()
        {
            // The service is disposed after its address is taken, so nothing listens at that
            // endpoint.
            var closed = new CloudServiceStandIn();
            var endpoint = closed.BaseUri.AbsoluteUri;
            closed.Dispose();
            var file = new SendFile();
            file.PrepareSingleFileTransfer(new byte[] { 1 });

            // SendSingleFile does not throw here. It returns a reply built with status 500 and an
            // error message.
            var reply = file.SendSingleFile(endpoint, "token", "1.1");

            Assert.Equal(HttpStatusCode.InternalServerError, reply.StatusCode);
            Assert.Contains("error occured while uploading", reply.Content.ReadAsStringAsync().Result);
        }
    }
}
