/*
 * Holds API client settings for one session: host, client id and secret, tokens, thumbprint and
 * named API URIs. That URI map is read-only, so it changes only through the bool-returning add and
 * remove methods, and GetUri looks up one entry by name.
 */
using System;
using System.Collections.Generic;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
    public interface IRequestConfig
    {
        Guid SessionId { get; set; }

        Uri ApiHostUri { get; set; }

        string ClientId { get; set; }

        string ClientSecret { get; set; }

        string AccessToken { get; set; }

        string ThumbPrint { get; set; }

        string RefreshToken { get; set; }

        IReadOnlyDictionary<string, string> ApiUris { get; }

        bool AddApiUri(string name, string value);

        bool AddApiUris(Dictionary<string, string> apiUris);

        bool RemoveApiUri(string name);

        Uri GetUri(string name);
    }
}
