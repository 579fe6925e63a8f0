/*
 * Declares the contract a monitor page provider meets: settable URL, credential and page state,
 * token fetching and caching, and GetPageLoadTime with its request and redirect hooks.
 */
using System;
using System.Net;


namespace Brabefen.Cloud.Monitor.Pages.Provider
{
    public interface IMonitorPageProviders
    {
        String MonitorUrl { get; set; }
        String PageOutput { get; set; }
        String Username { get; set; }
        String Password { get; set; }
        String AuthUrl { get; set; }
        Boolean isRedirected { get; set; }
        String AccessToken { get; set; }
        Boolean isTokenFetched { get; set; }
        String ClientId { get; set; }
        Boolean isTokenCached { get; set; }


        String GetAccessToken();

        /// <summary>
        /// Returns elapsed milliseconds, or 0 when no timing was taken.
        /// </summary>
        Int64 GetPageLoadTime(String pageURL, String AccessToken, bool retry);

        void SetAuthenticationTokens(HttpWebRequest request);

        Boolean CheckForRedirect(Uri SourceUri, HttpWebResponse Repsonse);

        Boolean RequiresToken { get; }

        void ClearCache();
    }
}
