/*
 * Keeps a cloud service's host address, a table of named API routes and the session's credentials,
 * and turns a route name into a full address against the host. Each name holds one route; adding a
 * name again changes nothing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Brabefen.Cloud.Core.Server.Interfaces;

namespace Brabefen.CloudHelper.ServiceContext
{
    /// <summary>
    /// The address of a cloud service, its named API routes and the session's credentials; routes
    /// are resolved against ApiHostUri.
    /// </summary>
    public class RequestConfig : IRequestConfig
    {
        /// <summary>
        /// Route names are compared case-sensitively by the default comparer.
        /// </summary>
        private readonly Dictionary<string, string> _apiUris = new Dictionary<string, string>();

        public RequestConfig(Uri apiHostUri)
        {
            ApiHostUri = apiHostUri;
        }

        public Guid SessionId { get; set; }

        public Uri ApiHostUri { get; set; }

        public string ClientId { get; set; }

        public string ClientSecret { get; set; }

        public string AccessToken { get; set; }

        public string ThumbPrint { get; set; }

        public string RefreshToken { get; set; }

        /// <summary>
        /// Each read wraps the live table, so the view reflects routes added or removed afterwards.
        /// </summary>
        public IReadOnlyDictionary<string, string> ApiUris => new ReadOnlyDictionary<string, string>(_apiUris);

        /// <summary>
        /// Adds the route; a name already present keeps its route and false is returned.
        /// </summary>
        public bool AddApiUri(string name, string value)
        {
            if (_apiUris.ContainsKey(name))
            {
                return false;
            }
            _apiUris.Add(name, value);
            return true;
        }

        public bool AddApiUris(Dictionary<string, string> apiUris)
        {
            var allAdded = true;
            foreach (var apiUri in apiUris)
            {
                // The &= keeps the loop going past a duplicate, so the other routes are still
                // added; an empty dictionary returns true.
                allAdded &= AddApiUri(apiUri.Key, apiUri.Value);
            }
            return allAdded;
        }

        public bool RemoveApiUri(string name)
        {
            return _apiUris.Remove(name);
        }

        public Uri GetUri(string name)
        {
            string route;
            if (!_apiUris.TryGetValue(name, out route))
            {
                throw new KeyNotFoundException(string.Format("No API route named '{0}' is configured.", name));
            }
            return new Uri(ApiHostUri, route);
        }
    }
}
