/*
 * Splits an address into a host, a path and query parameters that callers can edit before sending,
 * and rebuilds the address from them on demand. Headers, body parts, method, timeout, session and
 * bearer token travel with it for the handler that sends it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Web;
using Brabefen.Cloud.Core.Server.Interfaces;

namespace Brabefen.Cloud.Core.Web
{
    /// <summary>
    /// One HTTP call to a cloud service. The given address is split into Host, Path and
    /// Parameters; Uri and AbsoluteUri are built back from them.
    /// </summary>
    public class Request : IRequest
    {
        public Request(Uri uri)
        {
            if (uri == null)
            {
                throw new ArgumentNullException(nameof(uri));
            }

            Host = new Uri(uri.GetLeftPart(UriPartial.Authority));
            Path = uri.AbsolutePath;
            HttpHeaders = new Dictionary<string, string>();
            Parameters = new Dictionary<string, string>();
            ContentParameters = new Dictionary<string, string>();
            Method = HttpMethod.Get;
            ContentEncoding = Encoding.UTF8;

            // The query is decoded here. A name that occurs twice keeps one entry with its values
            // joined by a comma, so "?a=1&a=2" gives a = "1,2". An item with no "=" has a null
            // name and is dropped.
            var query = HttpUtility.ParseQueryString(uri.Query);
            foreach (string name in query.AllKeys.Where(name => name != null))
            {
                Parameters[name] = query[name];
            }
        }

        public Uri Host { get; }

        public string Path { get; }

        public Dictionary<string, string> HttpHeaders { get; }

        public Dictionary<string, string> Parameters { get; }

        public Dictionary<string, string> ContentParameters { get; }

        public string ContentType { get; set; }

        public Encoding ContentEncoding { get; set; }

        public HttpContent Content { get; set; }

        public string Authorization { get; set; }

        public Guid SessionId { get; set; }

        public HttpMethod Method { get; set; }

        /// <summary>
        /// Path is absolute, so it replaces any path of Host; a fragment of the original address is
        /// not kept.
        /// </summary>
        public Uri Uri => new Uri(Host, Path);

        public Uri AbsoluteUri
        {
            get
            {
                var query = GetQueryString();
                return string.IsNullOrEmpty(query) ? Uri : new Uri(Uri + "?" + query);
            }
        }

        public TimeSpan? Timeout { get; set; }

        public bool AutoDetectContentType { get; set; }

        public string ThumbPrint { get; set; }

        public string GetQueryString()
        {
            // Keys and values are escaped again here and null values are written as empty, so
            // Parameters["q"] = "a b" gives "q=a%20b".
            return string.Join("&", Parameters.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? string.Empty)));
        }
    }
}
