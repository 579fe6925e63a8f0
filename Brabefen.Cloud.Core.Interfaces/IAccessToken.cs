using System;

namespace Brabefen.Cloud.Core.Interfaces
{
    /// <summary>
    /// An access token issued by the cloud's sign-in service, with the refresh token and client it
    /// was issued to. Expiry is UTC.
    /// </summary>
    public interface IAccessToken
    {
        string Token { get; set; }

        string RefreshToken { get; set; }

        string ClientId { get; set; }

        DateTime Expiry { get; set; }

        bool IsExpired();
    }
}
