/*
 * Describes one HTTP request: host, path, headers, query and content parameters, body content with
 * type and encoding, method, authorization, session, optional timeout and thumbprint. Host, Path,
 * Uri and AbsoluteUri have only getters. The header and parameter dictionaries are get-only, so
 * callers fill them in place rather than replacing them. GetQueryString returns the query as a
 * string.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using Brabefen.Cloud.Core.Server.Constants;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
    public interface IRequest
    {
        /// <summary>
        /// The fully-qualified location of the Request
        /// </summary>
        Uri Host { get;}

        string Path { get; }

        Dictionary<string, string> HttpHeaders { get; }

        Dictionary<string, string> Parameters { get; }

        Dictionary<string, string> ContentParameters { get; }

        // the following 4 fields will be used to configure the httpClient
        string ContentType { get; set; }

        Encoding ContentEncoding { get; set; }

        HttpContent Content { get; set; }

        string Authorization { get; set; }

        Guid SessionId { get; set; }

        HttpMethod Method { get; set; }

        Uri AbsoluteUri { get; }

        Uri Uri { get; }

        TimeSpan? Timeout { get; set; }

        bool AutoDetectContentType { get; set; }

        string GetQueryString();

        string ThumbPrint { get; set; }
    }
}
