/*
 * Describes a token issuer: its Guid id and name, token and authorize endpoints as strings,
 * registered client id, secret and redirect URI, default token scope and platform number.
 */
using System;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
    public interface ICloudConnectionIssuer
    {
        Guid Id { get; set; }

        string Name { get; set; }

        string TokenUri { get; set; }

        string AuthorizeUri { get; set; }

        string RegisteredClientId { get; set; }

        string RegisteredClientSecret { get; set; }

        string RegisteredRedirectUri { get; set; }

        string Note { get; set; }

        string DefaultTokenScope { get; set; }

        int Platform { get; set; }        
    }
}
