// Stand-in for Simple.OData.Client's ODataBatch (the library is not served here): the actions added with +=
// run against a client that records their requests; ExecuteAsync sends them as one OData v4 multipart
// $batch request (each request its own part) and completes every action's task from its part of the reply.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Simple.OData.Client
{
    public class ODataBatch
    {
        private readonly ODataClient client;
        private readonly List<Func<IODataClient, Task>> actions = new List<Func<IODataClient, Task>>();

        public ODataBatch(ODataClient client)
        {
            this.client = client;
        }

        public static ODataBatch operator +(ODataBatch batch, Func<IODataClient, Task> action)
        {
            batch.actions.Add(action);
            return batch;
        }

        public async Task ExecuteAsync()
        {
            var recorder = new RecordingClient();
            var tasks = actions.Select(action => action(recorder)).ToList();
            if (recorder.Requests.Count == 0)
            {
                return;
            }

            var boundary = "batch_" + Guid.NewGuid().ToString("N");
            var body = new StringBuilder();
            foreach (var pending in recorder.Requests)
            {
                body.Append("--").Append(boundary).Append("\r\n")
                    .Append("Content-Type: application/http\r\nContent-Transfer-Encoding: binary\r\n\r\n")
                    .Append(pending.Request.Method.Method).Append(' ').Append(client.Resolve(pending.Request.RelativeUri).AbsoluteUri).Append(" HTTP/1.1\r\n")
                    .Append("Accept: application/json\r\n");
                if (pending.Request.Body != null)
                {
                    body.Append("Content-Type: application/json\r\n")
                        .Append("Prefer: ").Append(pending.Request.ResultRequired ? "return=representation" : "return=minimal").Append("\r\n\r\n")
                        .Append(pending.Request.Body);
                }
                else
                {
                    body.Append("\r\n");
                }
                body.Append("\r\n");
            }
            body.Append("--").Append(boundary).Append("--\r\n");

            string replyText;
            string replyType;
            using (var message = new HttpRequestMessage(HttpMethod.Post, client.Resolve("$batch")))
            {
                message.Content = new StringContent(body.ToString(), Encoding.UTF8);
                message.Content.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse("multipart/mixed; boundary=" + boundary);
                using (var response = await client.SendRawAsync(message).ConfigureAwait(false))
                {
                    replyText = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                    {
                        throw new WebRequestException(string.Format("{0} {1}", (int)response.StatusCode, response.ReasonPhrase), response.StatusCode, replyText);
                    }
                    replyType = response.Content.Headers.ContentType?.ToString() ?? string.Empty;
                }
            }

            var parts = SplitParts(replyText, replyType);
            for (var i = 0; i < recorder.Requests.Count; i++)
            {
                var pending = recorder.Requests[i];
                if (i >= parts.Count)
                {
                    pending.Reply.SetException(new InvalidOperationException("The batch reply has no part for request " + (i + 1) + "."));
                    continue;
                }
                try
                {
                    pending.Reply.SetResult(ReadPart(parts[i]));
                }
                catch (Exception e)
                {
                    pending.Reply.SetException(e);
                }
            }

            await Task.WhenAll(tasks).ConfigureAwait(false);
        }

        private static List<string> SplitParts(string text, string contentType)
        {
            var match = Regex.Match(contentType, "boundary=\"?([^\";]+)\"?");
            if (!match.Success)
            {
                throw new InvalidOperationException("The batch reply is not multipart: " + contentType);
            }
            var delimiter = "--" + match.Groups[1].Value;
            return text.Split(new[] { delimiter }, StringSplitOptions.None)
                .Skip(1)
                .TakeWhile(part => !part.StartsWith("--"))
                .ToList();
        }

        /// <summary>
        /// A part: its MIME headers, a blank line, then the HTTP reply (status line, headers, body).
        /// </summary>
        private static JToken ReadPart(string part)
        {
            var http = part.Substring(part.IndexOf("\r\n\r\n", StringComparison.Ordinal) + 4);
            var headerEnd = http.IndexOf("\r\n\r\n", StringComparison.Ordinal);
            var head = headerEnd < 0 ? http : http.Substring(0, headerEnd);
            var content = headerEnd < 0 ? string.Empty : http.Substring(headerEnd + 4).TrimEnd('\r', '\n');
            var status = head.Split(new[] { "\r\n" }, StringSplitOptions.None)[0].Split(new[] { ' ' }, 3);
            return Json.ReadReply(int.Parse(status[1]), status.Length > 2 ? status[2] : string.Empty, content);
        }

        private class Pending
        {
            public ODataRequest Request;
            public TaskCompletionSource<JToken> Reply = new TaskCompletionSource<JToken>();
        }

        private class RecordingClient : IODataClient, IRequestSender
        {
            public readonly List<Pending> Requests = new List<Pending>();

            public IBoundClient<IDictionary<string, object>> For(string collectionName)
            {
                return new BoundClient(this, collectionName);
            }

            public Task<JToken> SendAsync(ODataRequest request)
            {
                var pending = new Pending { Request = request };
                Requests.Add(pending);
                return pending.Reply.Task;
            }
        }
    }
}
