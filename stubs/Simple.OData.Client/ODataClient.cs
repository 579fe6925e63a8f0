// Stand-in for Simple.OData.Client (not served here): ODataClient, ODataClientSettings, IODataClient,
// IBoundClient<T>, WebRequestException. Entries are IDictionary<string, object>; they go out as OData v4
// JSON, with "@odata.type" annotations for values JSON cannot tell apart (Guid, DateTimeOffset, Int64 ...),
// and come back converted by those annotations. Updates use PATCH, as the library does by default.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Simple.OData.Client
{
    public class ODataClientSettings
    {
        public Uri BaseUri { get; set; }

        /// <summary>Called with every request before it is sent.</summary>
        public Action<HttpRequestMessage> BeforeRequest { get; set; }

        public TimeSpan RequestTimeout { get; set; } = TimeSpan.FromSeconds(100);
    }

    /// <summary>A failed call: the status the service answered and its reply.</summary>
    public class WebRequestException : Exception
    {
        public WebRequestException(string message, HttpStatusCode code, string response) : base(message)
        {
            Code = code;
            Response = response;
        }

        public HttpStatusCode Code { get; }

        public string Response { get; }
    }

    public interface IODataClient
    {
        IBoundClient<IDictionary<string, object>> For(string collectionName);
    }

    public interface IBoundClient<T> where T : class
    {
        IBoundClient<T> Set(IDictionary<string, object> value);

        IBoundClient<T> Key(object key);

        IBoundClient<T> Filter(string filter);

        Task<T> InsertEntryAsync(bool resultRequired = true);

        Task<IEnumerable<T>> FindEntriesAsync();

        Task<T> UpdateEntryAsync(bool resultRequired = true);

        Task DeleteEntryAsync();
    }

    /// <summary>
    /// One request the client makes: method, address relative to the base URI, JSON body.
    /// </summary>
    internal class ODataRequest
    {
        public HttpMethod Method;
        public string RelativeUri;
        public string Body;
        public bool ResultRequired;
    }

    /// <summary>
    /// Sends requests; the batch client records them instead.
    /// </summary>
    internal interface IRequestSender
    {
        Task<JToken> SendAsync(ODataRequest request);
    }

    public class ODataClient : IODataClient, IRequestSender
    {
        private readonly HttpClient httpClient;

        public ODataClient(ODataClientSettings settings)
        {
            Settings = settings;
            httpClient = new HttpClient { Timeout = settings.RequestTimeout };
        }

        public ODataClientSettings Settings { get; }

        public IBoundClient<IDictionary<string, object>> For(string collectionName)
        {
            return new BoundClient(this, collectionName);
        }

        internal Uri Resolve(string relativeUri)
        {
            var baseUri = Settings.BaseUri.AbsoluteUri.TrimEnd('/') + "/";
            return new Uri(new Uri(baseUri), relativeUri);
        }

        internal async Task<HttpResponseMessage> SendRawAsync(HttpRequestMessage message)
        {
            Settings.BeforeRequest?.Invoke(message);
            return await httpClient.SendAsync(message).ConfigureAwait(false);
        }

        async Task<JToken> IRequestSender.SendAsync(ODataRequest request)
        {
            using (var message = new HttpRequestMessage(request.Method, Resolve(request.RelativeUri)))
            {
                message.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                if (request.Body != null)
                {
                    message.Content = new StringContent(request.Body, Encoding.UTF8, "application/json");
                    message.Headers.TryAddWithoutValidation("Prefer", request.ResultRequired ? "return=representation" : "return=minimal");
                }
                using (var response = await SendRawAsync(message).ConfigureAwait(false))
                {
                    var text = response.Content == null ? string.Empty : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    return Json.ReadReply((int)response.StatusCode, response.ReasonPhrase, text);
                }
            }
        }
    }

    internal class BoundClient : IBoundClient<IDictionary<string, object>>
    {
        private readonly IRequestSender sender;
        private readonly string collection;
        private IDictionary<string, object> entry;
        private object key;
        private string filter;

        public BoundClient(IRequestSender sender, string collection)
        {
            this.sender = sender;
            this.collection = collection;
        }

        public IBoundClient<IDictionary<string, object>> Set(IDictionary<string, object> value)
        {
            entry = value;
            return this;
        }

        public IBoundClient<IDictionary<string, object>> Key(object key)
        {
            this.key = key;
            return this;
        }

        public IBoundClient<IDictionary<string, object>> Filter(string filter)
        {
            this.filter = filter;
            return this;
        }

        public async Task<IDictionary<string, object>> InsertEntryAsync(bool resultRequired = true)
        {
            var reply = await sender.SendAsync(new ODataRequest { Method = HttpMethod.Post, RelativeUri = Uri.EscapeDataString(collection), Body = Json.WriteEntry(entry), ResultRequired = resultRequired }).ConfigureAwait(false);
            return resultRequired && reply is JObject ? Json.ReadEntry((JObject)reply) : null;
        }

        public async Task<IEnumerable<IDictionary<string, object>>> FindEntriesAsync()
        {
            var uri = Uri.EscapeDataString(collection) + (string.IsNullOrEmpty(filter) ? string.Empty : "?$filter=" + Uri.EscapeDataString(filter));
            var reply = await sender.SendAsync(new ODataRequest { Method = HttpMethod.Get, RelativeUri = uri }).ConfigureAwait(false);
            var values = reply?["value"] as JArray ?? new JArray();
            return values.OfType<JObject>().Select(Json.ReadEntry).ToList();
        }

        public async Task<IDictionary<string, object>> UpdateEntryAsync(bool resultRequired = true)
        {
            var reply = await sender.SendAsync(new ODataRequest { Method = new HttpMethod("PATCH"), RelativeUri = KeyedUri(), Body = Json.WriteEntry(entry), ResultRequired = resultRequired }).ConfigureAwait(false);
            return resultRequired && reply is JObject ? Json.ReadEntry((JObject)reply) : null;
        }

        public Task DeleteEntryAsync()
        {
            return sender.SendAsync(new ODataRequest { Method = HttpMethod.Delete, RelativeUri = KeyedUri() });
        }

        private string KeyedUri()
        {
            if (key == null)
            {
                throw new InvalidOperationException("No key was given for the entry of " + collection + ".");
            }
            return Uri.EscapeDataString(collection) + "(" + Uri.EscapeDataString(Json.KeyLiteral(key)) + ")";
        }
    }

    /// <summary>
    /// OData v4 JSON: entries out with type annotations, entries and errors back.
    /// </summary>
    internal static class Json
    {
        private const string TypeAnnotation = "@odata.type";

        public static string KeyLiteral(object key)
        {
            if (key is string)
            {
                return "'" + ((string)key).Replace("'", "''") + "'";
            }
            // Keys other than strings and Guids are written with invariant-culture
            // Convert.ToString. So true becomes "True" and a DateTime becomes month/day/year text,
            // whereas OData v4 literals, as Simple.OData.Client writes them, are "true" and ISO
            // 8601.
            return Convert.ToString(key is Guid ? key.ToString() : key, CultureInfo.InvariantCulture);
        }

        public static string WriteEntry(IDictionary<string, object> entry)
        {
            var json = new JObject();
            foreach (var property in entry ?? new Dictionary<string, object>())
            {
                var value = property.Value;
                string type = null;
                JToken token;
                if (value == null)
                {
                    token = JValue.CreateNull();
                }
                else if (value is string || value is char)
                {
                    token = new JValue(value.ToString());
                }
                else if (value is bool)
                {
                    token = new JValue((bool)value);
                }
                else if (value is Enum || value is int)
                {
                    // Enums go out as their underlying number with no annotation. OData v4 JSON,
                    // which Simple.OData.Client writes from metadata, gives an enum value as its
                    // member name.
                    token = new JValue(Convert.ToInt32(value));
                }
                else if (value is Guid)
                {
                    token = new JValue(value.ToString());
                    type = "#Guid";
                }
                else if (value is DateTime || value is DateTimeOffset)
                {
                    token = new JValue(ToDateTimeOffset(value).ToString("o", CultureInfo.InvariantCulture));
                    type = "#DateTimeOffset";
                }
                else if (value is long || value is short || value is byte || value is double || value is float || value is decimal)
                {
                    token = new JValue(value);
                    type = value is long ? "#Int64" : value is short ? "#Int16" : value is byte ? "#Byte" : value is double ? "#Double" : value is float ? "#Single" : "#Decimal";
                }
                else
                {
                    // Navigation and complex values are not written: without metadata only the
                    // entry's primitive properties go out.
                    continue;
                }
                json[property.Key] = token;
                if (type != null)
                {
                    json[property.Key + TypeAnnotation] = type;
                }
            }
            return json.ToString(Formatting.None);
        }

        private static DateTimeOffset ToDateTimeOffset(object value)
        {
            if (value is DateTimeOffset)
            {
                return (DateTimeOffset)value;
            }
            var dateTime = (DateTime)value;
            if (dateTime.Kind == DateTimeKind.Local)
            {
                dateTime = dateTime.ToUniversalTime();
            }
            return new DateTimeOffset(dateTime.Ticks, TimeSpan.Zero);
        }

        public static IDictionary<string, object> ReadEntry(JObject json)
        {
            var entry = new Dictionary<string, object>();
            foreach (var property in json.Properties().Where(p => !p.Name.Contains("@")))
            {
                var type = (string)json[property.Name + TypeAnnotation];
                entry[property.Name] = ReadValue(property.Value, type);
            }
            return entry;
        }

        private static object ReadValue(JToken token, string type)
        {
            if (token.Type == JTokenType.Null)
            {
                return null;
            }
            var text = token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None);
            switch ((type ?? string.Empty).TrimStart('#').Replace("Edm.", string.Empty))
            {
                case "Guid": return Guid.Parse(text);
                case "DateTimeOffset": return DateTimeOffset.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                case "Int64": return long.Parse(text, CultureInfo.InvariantCulture);
                case "Int16": return short.Parse(text, CultureInfo.InvariantCulture);
                case "Byte": return byte.Parse(text, CultureInfo.InvariantCulture);
                case "Double": return double.Parse(text, CultureInfo.InvariantCulture);
                case "Single": return float.Parse(text, CultureInfo.InvariantCulture);
                case "Decimal": return decimal.Parse(text, CultureInfo.InvariantCulture);
            }
            // Without an annotation, the type comes from the JSON token alone. For example, 5
            // becomes an int, 3000000000 becomes a long, and 2.5 becomes a double.
            // Simple.OData.Client would take each property's type from the service's metadata
            // instead.
            switch (token.Type)
            {
                case JTokenType.Integer:
                    var number = (long)token;
                    return number >= int.MinValue && number <= int.MaxValue ? (object)(int)number : number;
                case JTokenType.Float: return (double)token;
                case JTokenType.Boolean: return (bool)token;
                case JTokenType.String: return text;
            }
            return token.ToString(Formatting.None);
        }

        /// <summary>
        /// The reply's JSON, or a WebRequestException for a status outside 2xx.
        /// </summary>
        public static JToken ReadReply(int status, string reason, string text)
        {
            if (status < 200 || status > 299)
            {
                throw new WebRequestException(string.Format("{0} {1}", status, reason), (HttpStatusCode)status, text);
            }
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }
            using (var reader = new JsonTextReader(new System.IO.StringReader(text)) { DateParseHandling = DateParseHandling.None })
            {
                return JToken.ReadFrom(reader);
            }
        }
    }
}
