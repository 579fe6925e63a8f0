// Part of the stand-in for the cloud's services (see CloudServiceStandIn): a minimal HTTP/1.1 server on
// 127.0.0.1 over TcpListener, one request per connection. TcpListener rather than HttpListener, so requests
// with any Host header (a site's name sent to a web front end) reach it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace CloudStandIn
{
    /// <summary>
    /// The constructor binds a free loopback port and starts a background thread that accepts
    /// connections until Dispose stops the listener. Each connection is served on the thread pool:
    /// one request is read, passed to the subclass's Handle, and the reply is written. Read parses
    /// the head, answers Expect: 100-continue, and takes the body by Content-Length or by chunked
    /// encoding; with neither, the body stays empty. An exception from Handle becomes a 500 reply
    /// carrying the exception text, while an IOException during serving just drops the connection.
    /// Write adds Content-Length and Connection: close after the handler's own headers.
    /// </summary>
    public class StandInRequest
    {
        public string Method;
        public string Path;
        public string Query = string.Empty;
        public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public byte[] Body = new byte[0];

        public string Header(string name)
        {
            string value;
            return Headers.TryGetValue(name, out value) ? value : null;
        }

        public string BodyText => Encoding.UTF8.GetString(Body);
    }

    public class StandInResponse
    {
        public int Status = 200;
        public string Reason = "OK";
        public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public byte[] Body = new byte[0];

        public static StandInResponse Text(int status, string reason, string contentType, string text)
        {
            var response = new StandInResponse { Status = status, Reason = reason, Body = Encoding.UTF8.GetBytes(text ?? string.Empty) };
            if (contentType != null)
            {
                response.Headers["Content-Type"] = contentType;
            }
            return response;
        }
    }

    public abstract class HttpStandInServer : IDisposable
    {
        private readonly TcpListener listener;
        private readonly Thread acceptThread;
        private volatile bool running = true;

        protected HttpStandInServer()
        {
            listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            acceptThread = new Thread(Accept) { IsBackground = true, Name = "stand-in " + Port };
            acceptThread.Start();
        }

        public int Port { get; }

        protected abstract StandInResponse Handle(StandInRequest request);

        private void Accept()
        {
            while (running)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                try
                {
                    stream.ReadTimeout = 30000;
                    var request = Read(stream);
                    if (request == null)
                    {
                        return;
                    }
                    StandInResponse response;
                    try
                    {
                        response = Handle(request);
                    }
                    catch (Exception e)
                    {
                        response = StandInResponse.Text(500, "Internal Server Error", "text/plain", e.ToString());
                    }
                    Write(stream, response);
                }
                catch (IOException)
                {
                }
            }
        }

        private static StandInRequest Read(NetworkStream stream)
        {
            var head = ReadHead(stream);
            if (head == null)
            {
                return null;
            }
            var lines = head.Split(new[] { "\r\n" }, StringSplitOptions.None);
            var requestLine = lines[0].Split(' ');
            var request = new StandInRequest { Method = requestLine[0] };
            var target = requestLine[1];
            var queryStart = target.IndexOf('?');
            request.Path = Uri.UnescapeDataString(queryStart < 0 ? target : target.Substring(0, queryStart));
            request.Query = queryStart < 0 ? string.Empty : target.Substring(queryStart + 1);
            for (var i = 1; i < lines.Length; i++)
            {
                var colon = lines[i].IndexOf(':');
                if (colon > 0)
                {
                    request.Headers[lines[i].Substring(0, colon).Trim()] = lines[i].Substring(colon + 1).Trim();
                }
            }

            if (string.Equals(request.Header("Expect"), "100-continue", StringComparison.OrdinalIgnoreCase))
            {
                var proceed = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
                stream.Write(proceed, 0, proceed.Length);
            }

            var length = request.Header("Content-Length");
            if (length != null)
            {
                request.Body = ReadExactly(stream, int.Parse(length, CultureInfo.InvariantCulture));
            }
            else if (string.Equals(request.Header("Transfer-Encoding"), "chunked", StringComparison.OrdinalIgnoreCase))
            {
                var body = new MemoryStream();
                while (true)
                {
                    var size = int.Parse(ReadLine(stream).Split(';')[0].Trim(), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                    if (size == 0)
                    {
                        while (ReadLine(stream).Length > 0) { }
                        break;
                    }
                    var chunk = ReadExactly(stream, size);
                    body.Write(chunk, 0, chunk.Length);
                    ReadLine(stream);
                }
                request.Body = body.ToArray();
            }
            return request;
        }

        private static string ReadHead(Stream stream)
        {
            var head = new StringBuilder();
            while (true)
            {
                var line = ReadLine(stream);
                if (line == null)
                {
                    return head.Length == 0 ? null : head.ToString();
                }
                if (line.Length == 0)
                {
                    return head.ToString().TrimEnd('\r', '\n');
                }
                head.Append(line).Append("\r\n");
            }
        }

        private static string ReadLine(Stream stream)
        {
            var line = new MemoryStream();
            int b;
            while ((b = stream.ReadByte()) >= 0)
            {
                if (b == '\n')
                {
                    var text = Encoding.ASCII.GetString(line.ToArray());
                    return text.TrimEnd('\r');
                }
                line.WriteByte((byte)b);
            }
            return line.Length == 0 ? null : Encoding.ASCII.GetString(line.ToArray());
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            var buffer = new byte[count];
            var read = 0;
            while (read < count)
            {
                var n = stream.Read(buffer, read, count - read);
                if (n <= 0)
                {
                    throw new IOException("The request body ended early.");
                }
                read += n;
            }
            return buffer;
        }

        private static void Write(Stream stream, StandInResponse response)
        {
            var head = new StringBuilder();
            head.AppendFormat(CultureInfo.InvariantCulture, "HTTP/1.1 {0} {1}\r\n", response.Status, response.Reason);
            foreach (var header in response.Headers)
            {
                head.Append(header.Key).Append(": ").Append(header.Value).Append("\r\n");
            }
            head.AppendFormat(CultureInfo.InvariantCulture, "Content-Length: {0}\r\nConnection: close\r\n\r\n", response.Body.Length);
            var bytes = Encoding.ASCII.GetBytes(head.ToString());
            stream.Write(bytes, 0, bytes.Length);
            stream.Write(response.Body, 0, response.Body.Length);
            stream.Flush();
        }

        public void Dispose()
        {
            running = false;
            listener.Stop();
        }
    }
}
