/*
 * Manages application sessions keyed by Guid: create one from tokens, an app name and an optional
 * UTC expiry, then store, find, remove or end it. Refresh and ensure run asynchronously, and one
 * ensure overload also takes a TimeSpan.
 */
using System;
using System.Threading.Tasks;
using Brabefen.Cloud.Core.Server.Models;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
    public interface IAppLocalSessionManager
    {
        /// <summary>
        /// The expiry is nullable, so a session can be created with no known expiry.
        /// </summary>
        ApplicationSession CreateNewSession(Guid sessionId, string accessToken, string refreshToken,
            string appName, DateTime? accessTokenExpiryUTC);

        void StoreSession(ApplicationSession session);

        void RemoveSession(Guid sessionId);

        void EndInteractiveSession(Guid sessionId);

        ApplicationSession FindSessionById(Guid sessionId);

        Task<ApplicationSession> RefreshSessionAsync(Guid sessionId);

        Task<ApplicationSession> EnsureSessionAsync(Guid sessionId);

        Task<ApplicationSession> EnsureSessionAsync(Guid sessionId, TimeSpan remainingTime);
    }
}
