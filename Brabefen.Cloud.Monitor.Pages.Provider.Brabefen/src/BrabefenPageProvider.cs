/*
 * Runs a page monitor that signs in with a bearer token. CheckForRedirect compares a response
 * address with the requested one, storing AuthUrl and ClientId. GetAccessToken then uses them with
 * the stored username and password to fetch a token into AccessToken. SetAuthenticationTokens
 * attaches that token to requests. If AuthUrl is still empty, GetAccessToken first loads
 * MonitorUrl and then checks AuthUrl again.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using TracerX;
using Brabefen.Cloud.Client;

namespace Brabefen.Cloud.Monitor.Pages.Provider.Brabefen
{
    public class BrabefenPageProvider : BrabefenMonitorPageBase
    {
        #region Const
        /// <summary>
        /// Marks where the client id value starts in a redirect URL; its 10 characters are skipped
        /// when the value is cut out.
        /// </summary>
        private string CONST_CLIENT_START_TAG = "client_id=";
        private string CONST_CLIENT_END_TAG = "&";
        #endregion

        public override Boolean RequiresToken { get { return true; } }

        #region Methods
        public override string GetAccessToken()
        {
            string _Token = String.Empty;
            using (logX.DebugCall())
            {
                try
                {
                    // Set first, so the flag stays set even when the fetch below throws.
                    base.isTokenFetched = true;
                    if (String.IsNullOrEmpty(base.AuthUrl))
                    {
                        GetPageLoadTime(base.MonitorUrl, String.Empty, false);
                    }
                    // Tested again rather than with else, because the page load above may have
                    // filled AuthUrl.
                    if (!String.IsNullOrEmpty(base.AuthUrl))
                    {
                        Task<Core.Interfaces.IAccessToken> task = new AuthenticationServiceClient(base.ClientId, new Uri(base.AuthUrl), null, null).AuthenticateAsync(base.Username, base.Password, null);
                        // Blocks until sign-in finishes; a failure comes out as an
                        // AggregateException, whose inner messages the catch below collects.
                        task.Wait();
                        _Token = task.Result.Token;
                        base.AccessToken = _Token;
                    }
                }
                catch (Exception ex)
                {
                    logX.Error("Brabefen.Cloud.Monitor.Pages.Provider.Brabefen.BrabefenPageProvider.GetAccessToken", ex);
                    String str = ex.Message;
                    // Walks the inner-exception chain, adding each message on a new line with
                    // outer braces trimmed, so the rethrown message shows every cause.
                    for (Exception _E = ex; _E.InnerException != null; _E = _E.InnerException)
                    {
                        str += String.Format("{0}{1}", Environment.NewLine, _E.InnerException.Message.TrimStart('{').TrimEnd('}'));
                    }
                    throw new Exception(str, ex);
                }
            }
            return _Token;
        }
        public override void ClearCache()
        {
            base.ClearCache();
        }
        public override bool CheckForRedirect(Uri SourceUri, HttpWebResponse Repsonse)
        {
            // Reset first, so the result is false whenever the addresses match.
            base.isRedirected = false;
            using (logX.DebugCall())
            {
                String _RedirectUrl = Repsonse.ResponseUri.AbsoluteUri.ToString();
                String _RedirectEncoded = Uri.UnescapeDataString(Repsonse.ResponseUri.AbsoluteUri);
                if (!String.IsNullOrEmpty(Repsonse.ResponseUri.Query))
                {
                    _RedirectUrl = _RedirectUrl.Replace(Repsonse.ResponseUri.Query, "");
                }

                String _SourceUrl = SourceUri.AbsoluteUri.ToString();
                if (!String.IsNullOrEmpty(SourceUri.Query))
                {
                    _SourceUrl = _SourceUrl.Replace(SourceUri.Query, "");
                }
                 // Runs before the comparison, so ClientId is read from the unescaped response URL
                 // whether or not a redirect happened.
                 getClientId(_RedirectEncoded);
                if (_SourceUrl != _RedirectUrl)
                {
                    if (!String.IsNullOrEmpty(Repsonse.ResponseUri.LocalPath) && Repsonse.ResponseUri.LocalPath != "/")
                    {
                        _RedirectUrl = _RedirectUrl.Replace(Repsonse.ResponseUri.LocalPath, "");                        
                    }
                    base.isRedirected = true;
                }
                // Also set without a redirect, then to the response URL minus its query.
                base.AuthUrl = _RedirectUrl;
            }
            return base.isRedirected;
        }       
        public override void SetAuthenticationTokens(HttpWebRequest request)
        {
            // No header is added until a token has been fetched.
            if (!String.IsNullOrEmpty(base.AccessToken))
            {
                request.Headers.Add(HttpRequestHeader.Authorization, String.Format("Bearer {0}", base.AccessToken));
            }
        }
        #endregion

        #region Helper
        private void getClientId(String QueryString)
        {
            if (!String.IsNullOrEmpty(QueryString))
            {
                Int32 _Start = QueryString.IndexOf(CONST_CLIENT_START_TAG);
                // A match at index 0 is ignored, and a value is taken only when an & follows it,
                // so a trailing client_id leaves ClientId unchanged.
                if (_Start > 0)
                {
                    Int32 _End = QueryString.IndexOf(CONST_CLIENT_END_TAG, _Start);
                    if (_End > 0)
                    {
                        base.ClientId = QueryString.Substring(_Start + CONST_CLIENT_START_TAG.Length, _End - _Start - CONST_CLIENT_START_TAG.Length);
                    }
                }                
            }
        }
        #endregion

        private static Logger logX = Logger.GetLogger("Brabefen.Cloud.Monitor.Pages.Provider.Brabefen.BrabefenPageProvider");
    }
}
