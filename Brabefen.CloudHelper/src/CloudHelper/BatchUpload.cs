/*
 * Packs every queued SendFile into one zip archive in a temporary file and posts it as multipart
 * form data to a file upload service. Each file becomes a zip entry named by a fresh Guid, and a
 * Manifest.txt entry holds one line of parameters per file, tied to that name. Both SendFileBatch
 * overloads follow the same path and differ only in route version and in returning body text or
 * the HttpResponseMessage. Files are queued with AddFiletoBatch first; this class never clears the
 * list, so a batch can be sent again.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Net.Http.Headers;
using System.IO.Compression;
using System.IO;
using System.Text;
using System.Net;
using System.Net.Http;

namespace Brabefen.CloudHelper
{
    [Obsolete("Please use Brabefen.Cloud.FileUpload.Client NuGet instead")]
    public class BatchUpload
    {
        /// <summary>
        /// Header name under which a new correlation Guid goes with every upload request.
        /// </summary>
        private const string WellKnownCorrelationScopeKey = "x-mcs-correlation";

        public List<SendFile> UploadBatch { get; set; }

        public string UploadURI { get; set; }

        public string OAuthtoken { get; set; }

        /// <summary>
        /// Guid.Empty until a send starts, then the Guid sent in the latest request's correlation
        /// header, readable by the caller after the call.
        /// </summary>
        public Guid CorrelationID { get; set; }

        /// <summary>
        /// Constructor to initialize the batch items.
        /// </summary>
        public BatchUpload()
        {
            UploadBatch = new List<SendFile>();
            CorrelationID = Guid.Empty;
        }

        /// <summary>
        /// No null or duplicate checks; the same instance added twice is zipped twice under two
        /// Guids.
        /// </summary>
        public void AddFiletoBatch(SendFile File)
        {
            UploadBatch.Add(File);
        }


        /// <summary>
        /// Method to send the batch file transfer request.
        /// </summary>
        /// <param name="UploadEndpoint">The fileupload service Service endpoint</param>
        /// <param name="Authtoken">The token to be passed in order to communicate with the file upload service</param>
        public async Task<string> SendFileBatch(string UploadEndpoint, string Authtoken)
        {
            // A call with two arguments binds to this overload, because the other one would need
            // its optional endPointVersion filled in; pass a version to get the
            // HttpResponseMessage overload.
            Console.WriteLine("Started - Send request to file upload service.");
            UploadURI = UploadEndpoint;
            OAuthtoken = Authtoken;
            // GetTempFileName creates an empty file on disk; the archive is built in it, and it is
            // deleted only when the upload stream below is closed.
            string tempFile = Path.GetTempFileName();
            // The archive must be disposed at the end of this block before the file is reopened,
            // because the zip's closing records are written on dispose.
            using (ZipArchive archive = ZipFile.Open(tempFile, ZipArchiveMode.Update))
            {
                StringBuilder ParameterString = new StringBuilder();
                foreach (var file in UploadBatch)
                {
                    // A null UploadFile makes the MemoryStream constructor throw here.
                    MemoryStream memStreamFile = new MemoryStream(file.UploadFile);
                    // One Guid G per file names its entry and ends its manifest line; with empty
                    // parameters the line starts ",BatchFileName:G", and TrimStart leaves
                    // "BatchFileName:G".
                    Guid newbatchid = Guid.NewGuid();
                    // Manifest lines follow the same order as the zip entries, one line per file
                    // in the form name:value,name2:value2. BatchFileName is added to the line
                    // only, not to the file's parameters, so the batch can be sent again.
                    ParameterString.AppendLine((file.parameters + ",BatchFileName:" + newbatchid).TrimStart(','));
                    ZipArchiveEntry zipArchiveEntry = archive.CreateEntry(newbatchid.ToString());
                    using (var entryStream = zipArchiveEntry.Open())
                    {
                        await memStreamFile.CopyToAsync(entryStream, 4096).ConfigureAwait(false);
                    }
                }

                // ASCII encoding turns any non-ASCII character in a name or value into '?'.
                MemoryStream memStream = new MemoryStream(Encoding.ASCII.GetBytes(ParameterString.ToString()));
                // The manifest is added last, after all file entries.
                var manifest = archive.CreateEntry("Manifest.txt");

                using (var entryStream = manifest.Open())
                    memStream.CopyTo(entryStream);
            }
            string resultContents = "";
            using (HttpClientHandler requestHandler = new HttpClientHandler())
            {
                // Sends the process's Windows credentials if the server challenges, alongside the
                // bearer header set below.
                requestHandler.UseDefaultCredentials = true;
                // A redirect response is handed back as-is instead of being followed.
                requestHandler.AllowAutoRedirect = false;
                using (HttpClient client = new HttpClient(requestHandler))
                using (MultipartFormDataContent content = new MultipartFormDataContent())
                {

                    client.BaseAddress = new Uri(UploadEndpoint);
                    client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", Authtoken);
                    // A new Guid per send overwrites CorrelationID, so it reflects only the latest
                    // call.
                    CorrelationID = Guid.NewGuid();
                    client.DefaultRequestHeaders.Add(WellKnownCorrelationScopeKey, CorrelationID.ToString());

                    // DeleteOnClose removes the temp zip when this stream is disposed;
                    // FileShare.Delete lets that deletion go ahead while the file is open.
                    using (var fileStream = new FileStream(tempFile, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Delete, 4096, FileOptions.DeleteOnClose))
                    {

                        // The zip is streamed from disk as the only multipart part, with no part
                        // name or file name.
                        StreamContent data = new StreamContent(fileStream);
                        content.Add(data);
                        try
                        {
                            // Ten minutes (0 hours, 10 minutes, 0 seconds), set before the request
                            // goes out.
                            client.Timeout = new TimeSpan(0, 10, 0);
                            // Non-success status codes do not throw; their body text is returned
                            // like any other.
                            HttpResponseMessage response = await client.PostAsync("/api/v1.1/batchfileupload", content).ConfigureAwait(false);
                            resultContents = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                            return resultContents;
                        }
                        catch
                        {
                            // Any exception, including a timeout, yields this fixed text instead
                            // of propagating, so the caller sees a string either way.
                            return "An error occured while uploading batch files from web api";
                        }
                        finally
                        {
                            // Runs on both paths; after a failure resultContents is still empty,
                            // so an empty line is written.
                            Console.WriteLine(resultContents);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Method to send the batch file transfer request.
        /// </summary>
        /// <param name="UploadEndpoint">The fileupload service Service endpoint</param>
        /// <param name="Authtoken">The token to be passed in order to communicate with the file upload service</param>
        public async Task<HttpResponseMessage> SendFileBatch(string UploadEndpoint, string Authtoken, string endPointVersion = null)
        {
            // Builds the same zip and manifest as the overload above; only the route and the
            // result type differ.
            Console.WriteLine("Started - Send request to file upload service.");
            UploadURI = UploadEndpoint;
            OAuthtoken = Authtoken;
            string tempFile = Path.GetTempFileName();
            using (ZipArchive archive = ZipFile.Open(tempFile, ZipArchiveMode.Update))
            {
                StringBuilder ParameterString = new StringBuilder();
                foreach (var file in UploadBatch)
                {
                    MemoryStream memStreamFile = new MemoryStream(file.UploadFile);
                    Guid newbatchid = Guid.NewGuid();
                    ParameterString.AppendLine((file.parameters + ",BatchFileName:" + newbatchid).TrimStart(','));
                    ZipArchiveEntry zipArchiveEntry = archive.CreateEntry(newbatchid.ToString());
                    using (var entryStream = zipArchiveEntry.Open())
                    {
                        await memStreamFile.CopyToAsync(entryStream, 4096).ConfigureAwait(false);
                    }
                }

                MemoryStream memStream = new MemoryStream(Encoding.ASCII.GetBytes(ParameterString.ToString()));
                var manifest = archive.CreateEntry("Manifest.txt");

                using (var entryStream = manifest.Open())
                    memStream.CopyTo(entryStream);
            }
            using (HttpClientHandler requestHandler = new HttpClientHandler())
            {
                requestHandler.UseDefaultCredentials = true;
                requestHandler.AllowAutoRedirect = false;
                using (HttpClient client = new HttpClient(requestHandler))
                using (MultipartFormDataContent content = new MultipartFormDataContent())
                {

                    client.BaseAddress = new Uri(UploadEndpoint);
                    client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", Authtoken);
                    CorrelationID = Guid.NewGuid();
                    client.DefaultRequestHeaders.Add(WellKnownCorrelationScopeKey, CorrelationID.ToString());

                    using (var fileStream = new FileStream(tempFile, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Delete, 4096, FileOptions.DeleteOnClose))
                    {

                        StreamContent data = new StreamContent(fileStream);
                        content.Add(data);
                        try
                        {
                            client.Timeout = new TimeSpan(0, 10, 0);
                            // A null or empty endPointVersion gives "1.1"; any other value goes
                            // into the route as given, e.g. "2.0" posts to
                            // /api/v2.0/batchfileupload.
                            return await client.PostAsync($"/api/v{(string.IsNullOrEmpty(endPointVersion) ? "1.1" : endPointVersion)}/batchfileupload", content).ConfigureAwait(false);
                        }
                        catch
                        {
                            // Any exception becomes a built 500 response with a fixed message, so
                            // callers check StatusCode instead of catching.
                            HttpResponseMessage message = new HttpResponseMessage(HttpStatusCode.InternalServerError);
                            message.Content = new StringContent("An error occured while uploading batch files from web api");
                            return message;
                        }
                        finally
                        {
                            Console.WriteLine("Ended- Successfully uploaded the files.");
                        }
                    }
                }
            }
        }

    }
}
