// Stand-in for xsp4, Mono's small ASP.NET server: the mono-xsp4 package of this system (4.2) cannot
// start on Mono 6.8 (its Server and XSPWebSource classes refer to Mono.Security TLS types that
// Mono.Security no longer holds). This serves one ASP.NET application folder over HttpListener:
//   mono AspNetHost.exe --port 8093 --root <folder>      (AspNetHost.exe must also be in <folder>/bin)
// Stop it with Enter, or end the process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace AspNetHost
{
    /// <summary>
    /// Starts the ASP.NET runtime in an application domain for one folder, listens with
    /// HttpListener on every host name at the given port, and hands each request on a pool thread
    /// to HttpRuntime through a worker request that buffers the whole request and response bodies.
    /// Unlike xsp4, it reads only --port and --root, serves a single application at "/", and skips
    /// any other option.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 8080;
            string root = Directory.GetCurrentDirectory();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--root") root = Path.GetFullPath(args[i + 1]);
            }
            var host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", root);
            host.Start(port);
            Console.WriteLine("Serving {0} on http://localhost:{1}/ (Enter stops)", root, port);
            if (Console.ReadLine() == null)
                Thread.Sleep(Timeout.Infinite);
            host.Stop();
            return 0;
        }
    }

    /// <summary>Lives in the application's domain: listens and hands each request to the ASP.NET runtime.</summary>
    public class Host : MarshalByRefObject
    {
        private HttpListener listener;

        public override object InitializeLifetimeService()
        {
            return null;
        }

        public void Start(int port)
        {
            listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://*:{0}/", port));
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Stop();
        }

        private void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (HttpListenerException) { return; }
                catch (ObjectDisposedException) { return; }
                ThreadPool.QueueUserWorkItem(_ => HttpRuntime.ProcessRequest(new ListenerWorkerRequest(context)));
            }
        }
    }

    /// <summary>One HttpListener request as the ASP.NET runtime sees it; the response is sent at the end of the request.</summary>
    internal class ListenerWorkerRequest : SimpleWorkerRequest
    {
        private readonly HttpListenerContext context;
        private readonly byte[] body;
        private readonly MemoryStream output = new MemoryStream();

        public ListenerWorkerRequest(HttpListenerContext context)
            : base(Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/'), context.Request.Url.Query.TrimStart('?'), TextWriter.Null)
        {
            this.context = context;
            using (var buffer = new MemoryStream())
            {
                context.Request.InputStream.CopyTo(buffer);
                body = buffer.ToArray();
            }
        }

        // Mono's SimpleWorkerRequest takes what follows the page's first folder as path info: here the whole path is the file.
        public override string GetUriPath() { return Uri.UnescapeDataString(context.Request.Url.AbsolutePath); }
        public override string GetFilePath() { return GetUriPath(); }
        public override string GetPathInfo() { return string.Empty; }
        public override string GetFilePathTranslated() { return Path.Combine(HttpRuntime.AppDomainAppPath, GetUriPath().TrimStart('/')); }
        public override string GetHttpVerbName() { return context.Request.HttpMethod; }
        public override string GetHttpVersion() { return "HTTP/" + context.Request.ProtocolVersion; }
        public override string GetRawUrl() { return context.Request.RawUrl; }
        public override string GetRemoteAddress() { return context.Request.RemoteEndPoint.Address.ToString(); }
        public override int GetRemotePort() { return context.Request.RemoteEndPoint.Port; }
        public override string GetLocalAddress() { return context.Request.LocalEndPoint.Address.ToString(); }
        public override int GetLocalPort() { return context.Request.LocalEndPoint.Port; }
        public override string GetServerName() { return context.Request.Url.Host; }

        public override string GetKnownRequestHeader(int index)
        {
            return context.Request.Headers[GetKnownRequestHeaderName(index)];
        }

        public override string GetUnknownRequestHeader(string name)
        {
            return context.Request.Headers[name];
        }

        public override string[][] GetUnknownRequestHeaders()
        {
            var headers = new List<string[]>();
            foreach (string name in context.Request.Headers.AllKeys)
                if (GetKnownRequestHeaderIndex(name) < 0)
                    headers.Add(new[] { name, context.Request.Headers[name] });
            return headers.ToArray();
        }

        public override byte[] GetPreloadedEntityBody() { return body; }
        public override int GetPreloadedEntityBodyLength() { return body.Length; }
        public override int GetTotalEntityBodyLength() { return body.Length; }
        public override bool IsEntireEntityBodyIsPreloaded() { return true; }
        public override int ReadEntityBody(byte[] buffer, int size) { return 0; }

        public override void SendStatus(int statusCode, string statusDescription)
        {
            context.Response.StatusCode = statusCode;
            context.Response.StatusDescription = statusDescription;
        }

        public override void SendKnownResponseHeader(int index, string value)
        {
            switch (index)
            {
                case HeaderContentType: context.Response.ContentType = value; break;
                case HeaderContentLength: case HeaderTransferEncoding: case HeaderConnection: case HeaderKeepAlive: break;
                default: context.Response.AddHeader(GetKnownResponseHeaderName(index), value); break;
            }
        }

        public override void SendUnknownResponseHeader(string name, string value)
        {
            context.Response.AddHeader(name, value);
        }

        public override void SendResponseFromMemory(byte[] data, int length)
        {
            output.Write(data, 0, length);
        }

        public override void SendResponseFromFile(string filename, long offset, long length)
        {
            using (var file = File.OpenRead(filename))
            {
                file.Seek(offset, SeekOrigin.Begin);
                var buffer = new byte[length < 0 ? file.Length - offset : length];
                int read = 0, n;
                while (read < buffer.Length && (n = file.Read(buffer, read, buffer.Length - read)) > 0)
                    read += n;
                output.Write(buffer, 0, read);
            }
        }

        /// <summary>
        /// This overload always throws here, whereas HttpWorkerRequest expects it to send that
        /// range of the file.
        /// </summary>
        public override void SendResponseFromFile(IntPtr handle, long offset, long length)
        {
            throw new NotSupportedException("File handles are not sent by this host.");
        }

        /// <summary>
        /// FlushResponse does nothing in this host, so no output reaches the client before
        /// EndOfRequest, whereas the ASP.NET runtime expects a host to send pending data to the
        /// client on a flush.
        /// </summary>
        public override void FlushResponse(bool finalFlush)
        {
        }

        public override void EndOfRequest()
        {
            context.Response.ContentLength64 = output.Length;
            output.WriteTo(context.Response.OutputStream);
            context.Response.Close();
        }
    }
}
