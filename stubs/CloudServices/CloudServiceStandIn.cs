// Stand-in for the cloud's sign-in, upload and OData services, which are not rebuilt here, and for the pages
// served behind its sign-in. It answers the calls the clients make, on 127.0.0.1 at a free port:
//   POST /token (password and refresh_token grants), GET api/service-discovery, GET api/v1.0/users/current
//   and api/v1.0/users/{id}, the upload endpoints (api/v1.x/fileupload, api/v1.1/batchfileupload),
//   the OData collections under odata/ (GET with "eq ... and ..." filters, POST, PATCH/PUT, DELETE by key)
//   and odata/$batch, the pages added with AddPage, and the sign-in page those redirect to.
// Everything is kept in memory; what arrived is recorded (Requests, Uploads) for the caller to inspect.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CloudStandIn
{
    /// <summary>
    /// Runs an in-memory fake of the token, user, upload and OData endpoints. Handle records every
    /// request and answers /token, /login and added pages without a token; everything else needs a
    /// bearer access token that has not expired. Users, clients, tokens, collections and pages are
    /// kept in collections guarded by one lock, and Token replaces the refresh token each time it
    /// is used. Upload bodies are split by Multipart, and batch uploads are unzipped into
    /// Upload.BatchEntries. Each $batch part is run through the same OData handler as a direct
    /// request.
    /// </summary>
    public class Upload
    {
        public string Path;
        public string Token;
        public string CorrelationId;
        public string Parameters;
        public List<byte[]> Files = new List<byte[]>();
        public Dictionary<string, byte[]> BatchEntries = new Dictionary<string, byte[]>();
    }

    public class CloudServiceStandIn : HttpStandInServer
    {
        private class User
        {
            public Guid Id;
            public string Name;
            public string Password;
        }

        private class Session
        {
            public User User;
            public string ClientId;
            public DateTime Expiry;
        }

        private class Collection
        {
            public string Key;
            public List<JObject> Entries = new List<JObject>();
        }

        private class Page
        {
            public string Html;
            public bool SignInRequired;
            public string Host;
        }

        private readonly object sync = new object();
        private readonly List<User> users = new List<User>();
        private readonly HashSet<string> clients = new HashSet<string>();
        private readonly Dictionary<string, Session> accessTokens = new Dictionary<string, Session>();
        private readonly Dictionary<string, Session> refreshTokens = new Dictionary<string, Session>();
        private readonly Dictionary<string, Collection> collections = new Dictionary<string, Collection>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Page> pages = new Dictionary<string, Page>(StringComparer.OrdinalIgnoreCase);

        public CloudServiceStandIn()
        {
            TokenLifetimeSeconds = 3600;
            Requests = new List<StandInRequest>();
            Uploads = new List<Upload>();
        }

        public Uri BaseUri => new Uri("http://127.0.0.1:" + Port + "/");

        public Uri ODataUri => new Uri(BaseUri, "odata/");

        /// <summary>The expires_in of the tokens issued from now on.</summary>
        public int TokenLifetimeSeconds { get; set; }

        public List<StandInRequest> Requests { get; }

        public List<Upload> Uploads { get; }

        public Guid AddUser(string userName, string password)
        {
            var user = new User { Id = Guid.NewGuid(), Name = userName, Password = password };
            lock (sync) users.Add(user);
            return user.Id;
        }

        public void AddClient(string clientId)
        {
            lock (sync) clients.Add(clientId);
        }

        /// <summary>Every access token issued so far stops being accepted (refresh tokens stay valid).</summary>
        public void ExpireAccessTokens()
        {
            lock (sync) accessTokens.Clear();
        }

        public void AddCollection(string name, string keyProperty)
        {
            lock (sync) collections[name] = new Collection { Key = keyProperty };
        }

        public IList<JObject> Entries(string collection)
        {
            lock (sync) return collections[collection].Entries.Select(entry => (JObject)entry.DeepClone()).ToList();
        }

        /// <summary>
        /// Serves html at path; a page that needs sign-in redirects to the sign-in page (naming
        /// the given client) unless the request carries a valid bearer token; a page bound to a host
        /// is found only when the request's Host header names it.
        /// </summary>
        public void AddPage(string path, string html, string signInClientId = null, string host = null)
        {
            lock (sync) pages[path] = new Page { Html = html, SignInRequired = signInClientId != null, Host = host };
            if (signInClientId != null)
            {
                AddClient(signInClientId);
                pageClientId = signInClientId;
            }
        }

        private string pageClientId;

        protected override StandInResponse Handle(StandInRequest request)
        {
            lock (sync) Requests.Add(request);
            var path = request.Path;

            if (path.Equals("/token", StringComparison.OrdinalIgnoreCase) && request.Method == "POST")
            {
                return Token(HttpUtility.ParseQueryString(request.BodyText));
            }
            if (path.Equals("/login", StringComparison.OrdinalIgnoreCase))
            {
                // The sign-in page is a fixed form with no fields, and any method gets it back, so
                // posting to it signs no one in, unlike a real sign-in page.
                return StandInResponse.Text(200, "OK", "text/html; charset=utf-8", "<html><body><form method=\"post\">Sign in</form></body></html>");
            }
            Page page;
            lock (sync) pages.TryGetValue(path, out page);
            if (page != null)
            {
                return ServePage(request, page);
            }

            var session = Authenticated(request);
            if (session == null)
            {
                return StandInResponse.Text(401, "Unauthorized", "application/json", "{\"error\":\"invalid_token\"}");
            }
            if (path.StartsWith("/odata", StringComparison.OrdinalIgnoreCase))
            {
                return OData(request.Method, path.Substring("/odata".Length).TrimStart('/'), request.Query, request);
            }
            if (path.Equals("/api/service-discovery", StringComparison.OrdinalIgnoreCase))
            {
                var catalog = new JArray(
                    new JObject { ["name"] = "auth-service", ["version"] = "1.0", ["url"] = BaseUri.AbsoluteUri },
                    new JObject { ["name"] = "fileupload-service", ["version"] = "1.1", ["url"] = BaseUri.AbsoluteUri },
                    new JObject { ["name"] = "odata-service", ["version"] = "4.0", ["url"] = ODataUri.AbsoluteUri });
                return Json(200, new JObject { ["serviceCatalog"] = catalog });
            }
            var user = Regex.Match(path, "^/api/v1\\.0/users/(current|[0-9a-fA-F-]{36})$", RegexOptions.IgnoreCase);
            if (user.Success)
            {
                User found;
                lock (sync) found = user.Groups[1].Value == "current" ? session.User : users.FirstOrDefault(u => u.Id.ToString() == user.Groups[1].Value.ToLowerInvariant());
                return found == null
                    ? StandInResponse.Text(404, "Not Found", "application/json", "null")
                    : Json(200, new JObject { ["id"] = found.Id, ["userName"] = found.Name, ["active"] = true });
            }
            if (Regex.IsMatch(path, "^/api/v1\\.[0-2]/(batch)?fileupload$", RegexOptions.IgnoreCase) && request.Method == "POST")
            {
                return Receive(request, path.EndsWith("batchfileupload", StringComparison.OrdinalIgnoreCase));
            }
            return StandInResponse.Text(404, "Not Found", "text/plain", "Not found: " + path);
        }

        private StandInResponse Token(System.Collections.Specialized.NameValueCollection form)
        {
            Session session;
            lock (sync)
            {
                if (!clients.Contains(form["client_id"] ?? string.Empty))
                {
                    return Json(400, new JObject { ["error"] = "invalid_client" });
                }
                if (form["grant_type"] == "password")
                {
                    var user = users.FirstOrDefault(u => u.Name == form["username"] && u.Password == form["password"]);
                    if (user == null)
                    {
                        return Json(400, new JObject { ["error"] = "invalid_grant", ["error_description"] = "The user name or password is incorrect." });
                    }
                    session = new Session { User = user, ClientId = form["client_id"] };
                }
                else if (form["grant_type"] == "refresh_token" && form["refresh_token"] != null && refreshTokens.TryGetValue(form["refresh_token"], out session))
                {
                    refreshTokens.Remove(form["refresh_token"]);
                }
                else
                {
                    return Json(400, new JObject { ["error"] = "invalid_grant" });
                }

                session = new Session { User = session.User, ClientId = session.ClientId, Expiry = DateTime.UtcNow.AddSeconds(TokenLifetimeSeconds) };
                var access = Guid.NewGuid().ToString("N");
                var refresh = Guid.NewGuid().ToString("N");
                accessTokens[access] = session;
                refreshTokens[refresh] = session;
                return Json(200, new JObject { ["access_token"] = access, ["token_type"] = "bearer", ["expires_in"] = TokenLifetimeSeconds, ["refresh_token"] = refresh });
            }
        }

        private Session Authenticated(StandInRequest request)
        {
            var authorization = request.Header("Authorization") ?? string.Empty;
            if (!authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            Session session;
            lock (sync)
            {
                return accessTokens.TryGetValue(authorization.Substring(7).Trim(), out session) && session.Expiry > DateTime.UtcNow ? session : null;
            }
        }

        private StandInResponse ServePage(StandInRequest request, Page page)
        {
            var host = (request.Header("Host") ?? string.Empty).Split(':')[0];
            if (page.Host != null && !string.Equals(host, page.Host, StringComparison.OrdinalIgnoreCase))
            {
                return StandInResponse.Text(404, "Not Found", "text/html; charset=utf-8", "<html>No such site on this server</html>");
            }
            if (page.SignInRequired && Authenticated(request) == null)
            {
                var response = StandInResponse.Text(302, "Found", "text/html; charset=utf-8", string.Empty);
                response.Headers["Location"] = new Uri(BaseUri, "login").AbsoluteUri + "?client_id=" + Uri.EscapeDataString(pageClientId)
                                               + "&ReturnUrl=" + Uri.EscapeDataString(request.Path);
                return response;
            }
            return StandInResponse.Text(200, "OK", "text/html; charset=utf-8", page.Html);
        }

        private StandInResponse Receive(StandInRequest request, bool batch)
        {
            var upload = new Upload
            {
                Path = request.Path,
                Token = (request.Header("Authorization") ?? string.Empty).Substring(7),
                CorrelationId = request.Header("x-mcs-correlation")
            };
            foreach (var part in Multipart.Split(request.Body, request.Header("Content-Type")))
            {
                var contentType = part.Item1.ContainsKey("Content-Type") ? part.Item1["Content-Type"] : string.Empty;
                if (contentType.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase))
                {
                    upload.Parameters = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(part.Item2))["parameters"];
                }
                else if (batch)
                {
                    using (var zip = new ZipArchive(new MemoryStream(part.Item2), ZipArchiveMode.Read))
                    {
                        foreach (var entry in zip.Entries)
                        {
                            using (var content = new MemoryStream())
                            using (var entryStream = entry.Open())
                            {
                                entryStream.CopyTo(content);
                                upload.BatchEntries[entry.FullName] = content.ToArray();
                            }
                        }
                    }
                }
                else
                {
                    upload.Files.Add(part.Item2);
                }
            }
            lock (sync) Uploads.Add(upload);
            return Json(200, new JObject { ["status"] = "Accepted", ["correlationId"] = upload.CorrelationId, ["files"] = batch ? upload.BatchEntries.Count - 1 : upload.Files.Count });
        }

        #region OData

        private StandInResponse OData(string method, string resource, string query, StandInRequest request)
        {
            if (resource.Length == 0 && method == "GET")
            {
                lock (sync)
                {
                    return Json(200, new JObject { ["value"] = new JArray(collections.Keys.Select(name => new JObject { ["name"] = name, ["kind"] = "EntitySet", ["url"] = name })) });
                }
            }
            if (resource == "$batch" && method == "POST")
            {
                return Batch(request);
            }

            var target = Regex.Match(resource, "^([^(]+)(?:\\((.*)\\))?$");
            Collection collection;
            lock (sync)
            {
                if (!target.Success || !collections.TryGetValue(target.Groups[1].Value, out collection))
                {
                    return ODataError(404, "Not Found", "No collection " + resource);
                }
                // The text in parentheses is taken as one literal, so a composite key such as
                // (A=1,B=2), which OData allows, is matched against that whole string.
                var key = target.Groups[2].Success ? Literal(target.Groups[2].Value) : null;
                var existing = key == null ? null : collection.Entries.FirstOrDefault(entry => Matches(entry[collection.Key], key));

                switch (method)
                {
                    case "GET":
                        var filter = HttpUtility.ParseQueryString(query)["$filter"];
                        // A lookup by key also returns a "value" array holding zero or one entry,
                        // whereas an OData service answers such a request with the entity itself,
                        // or 404 when it is missing.
                        var found = key != null ? (existing == null ? new List<JObject>() : new List<JObject> { existing }) : collection.Entries.Where(entry => Filter(entry, filter)).ToList();
                        return Json(200, new JObject { ["value"] = new JArray(found.Select(entry => entry.DeepClone())) });
                    case "POST":
                        var posted = Parse(request.BodyText) as JObject;
                        if (posted == null || posted[collection.Key] == null || posted[collection.Key].Type == JTokenType.Null)
                        {
                            return ODataError(400, "Bad Request", "The entry has no " + collection.Key);
                        }
                        if (collection.Entries.Any(entry => Matches(entry[collection.Key], Text(posted[collection.Key]))))
                        {
                            return ODataError(409, "Conflict", "An entry with this key exists");
                        }
                        collection.Entries.Add(posted);
                        return Representation(request, 201, "Created", posted);
                    case "PATCH":
                    case "PUT":
                    case "MERGE":
                        if (existing == null)
                        {
                            return ODataError(404, "Not Found", "No entry " + resource);
                        }
                        var changes = (JObject)Parse(request.BodyText);
                        if (method == "PUT")
                        {
                            existing.RemoveAll();
                        }
                        existing.Merge(changes, new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
                        return Representation(request, 200, "OK", existing);
                    case "DELETE":
                        if (existing == null)
                        {
                            return ODataError(404, "Not Found", "No entry " + resource);
                        }
                        collection.Entries.Remove(existing);
                        return new StandInResponse { Status = 204, Reason = "No Content" };
                }
            }
            return ODataError(405, "Method Not Allowed", method);
        }

        private StandInResponse Batch(StandInRequest request)
        {
            var boundary = "batchresponse_" + Guid.NewGuid().ToString("N");
            var body = new StringBuilder();
            // Each part is read as a single application/http request, but OData also allows
            // changesets, which are nested multipart parts. This stub does not unpack them.
            foreach (var part in Multipart.Split(request.Body, request.Header("Content-Type")))
            {
                var http = Encoding.UTF8.GetString(part.Item2);
                var headEnd = http.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                var head = (headEnd < 0 ? http : http.Substring(0, headEnd)).Split(new[] { "\r\n" }, StringSplitOptions.None);
                var inner = new StandInRequest { Body = Encoding.UTF8.GetBytes(headEnd < 0 ? string.Empty : http.Substring(headEnd + 4)) };
                var requestLine = head[0].Split(' ');
                inner.Method = requestLine[0];
                foreach (var line in head.Skip(1).Where(line => line.Contains(":")))
                {
                    inner.Headers[line.Substring(0, line.IndexOf(':'))] = line.Substring(line.IndexOf(':') + 1).Trim();
                }
                var url = new Uri(new Uri(BaseUri, "odata/"), requestLine[1]);
                var resource = Uri.UnescapeDataString(url.AbsolutePath).Substring("/odata/".Length);
                var reply = OData(inner.Method, resource, url.Query.TrimStart('?'), inner);

                body.Append("--").Append(boundary).Append("\r\nContent-Type: application/http\r\nContent-Transfer-Encoding: binary\r\n\r\n")
                    .AppendFormat(CultureInfo.InvariantCulture, "HTTP/1.1 {0} {1}\r\n", reply.Status, reply.Reason);
                foreach (var header in reply.Headers)
                {
                    body.Append(header.Key).Append(": ").Append(header.Value).Append("\r\n");
                }
                body.Append("\r\n").Append(Encoding.UTF8.GetString(reply.Body)).Append("\r\n");
            }
            body.Append("--").Append(boundary).Append("--\r\n");
            return StandInResponse.Text(200, "OK", "multipart/mixed; boundary=" + boundary, body.ToString());
        }

        private static StandInResponse Representation(StandInRequest request, int status, string reason, JObject entry)
        {
            if ((request.Header("Prefer") ?? string.Empty).Contains("return=minimal"))
            {
                return new StandInResponse { Status = 204, Reason = "No Content" };
            }
            return Json(status, entry);
        }

        /// <summary>
        /// Only "Property eq literal" clauses joined by "and" are understood.
        /// </summary>
        private static bool Filter(JObject entry, string filter)
        {
            if (string.IsNullOrWhiteSpace(filter))
            {
                return true;
            }
            foreach (var clause in Regex.Split(filter.Trim(), "\\s+and\\s+", RegexOptions.IgnoreCase))
            {
                var match = Regex.Match(clause.Trim(), "^(\\w+)\\s+eq\\s+(.+)$");
                if (!match.Success)
                {
                    throw new NotSupportedException("Filter clause not understood by the stand-in: " + clause);
                }
                if (!Matches(entry[match.Groups[1].Value], Literal(match.Groups[2].Value.Trim())))
                {
                    return false;
                }
            }
            return true;
        }

        private static string Literal(string literal)
        {
            if (literal == "null")
            {
                return null;
            }
            if (literal.Length >= 2 && literal.StartsWith("'") && literal.EndsWith("'"))
            {
                return literal.Substring(1, literal.Length - 2).Replace("''", "'");
            }
            return literal;
        }

        private static string Text(JToken token)
        {
            if (token == null || token.Type == JTokenType.Null)
            {
                return null;
            }
            return token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None);
        }

        private static bool Matches(JToken token, string literal)
        {
            // Both sides are compared as text, ignoring case, so the number 5 matches both the
            // literal 5 and '5', and 'ABC' matches 'abc'. OData's eq compares typed values
            // instead.
            return string.Equals(Text(token), literal, StringComparison.OrdinalIgnoreCase);
        }

        private static JToken Parse(string text)
        {
            using (var reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None })
            {
                return JToken.ReadFrom(reader);
            }
        }

        private static StandInResponse ODataError(int status, string reason, string message)
        {
            return Json(status, new JObject { ["error"] = new JObject { ["code"] = status.ToString(CultureInfo.InvariantCulture), ["message"] = message } }, reason);
        }

        #endregion

        private static StandInResponse Json(int status, JToken json, string reason = null)
        {
            return StandInResponse.Text(status, reason ?? (status == 200 ? "OK" : status == 201 ? "Created" : "Bad Request"), "application/json; charset=utf-8", json.ToString(Formatting.None));
        }
    }

    /// <summary>
    /// Splits a multipart body into its parts: headers and content bytes.
    /// </summary>
    internal static class Multipart
    {
        private static readonly Encoding Latin1 = Encoding.GetEncoding("ISO-8859-1");

        public static List<Tuple<Dictionary<string, string>, byte[]>> Split(byte[] body, string contentType)
        {
            var boundary = Regex.Match(contentType ?? string.Empty, "boundary=\"?([^\";]+)\"?").Groups[1].Value;
            var parts = new List<Tuple<Dictionary<string, string>, byte[]>>();
            if (boundary.Length == 0)
            {
                return parts;
            }
            var text = Latin1.GetString(body);
            foreach (var raw in text.Split(new[] { "--" + boundary }, StringSplitOptions.None).Skip(1))
            {
                if (raw.StartsWith("--"))
                {
                    break;
                }
                var part = raw.StartsWith("\r\n") ? raw.Substring(2) : raw;
                if (part.EndsWith("\r\n"))
                {
                    part = part.Substring(0, part.Length - 2);
                }
                var headEnd = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (var line in (headEnd < 0 ? string.Empty : part.Substring(0, headEnd)).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var colon = line.IndexOf(':');
                    if (colon > 0)
                    {
                        headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                    }
                }
                parts.Add(Tuple.Create(headers, Latin1.GetBytes(headEnd < 0 ? part : part.Substring(headEnd + 4))));
            }
            return parts;
        }
    }
}
