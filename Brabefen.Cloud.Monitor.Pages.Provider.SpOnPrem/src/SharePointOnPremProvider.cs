/*
 * Measures page load time for an on-premises SharePoint site without a bearer token.
 * GetAccessToken signs in through WebsiteHelper.Authenticate and stores the resulting cookies,
 * which SetAuthenticationTokens later attaches to requests. GetPageLoadTime signs in on its own
 * inside WebsiteHelper and sends its request to the first web front end when one is configured.
 */
using System.Collections.Generic;
using System;
using System.Net;
using System.Net.Security;
using TracerX;

namespace Brabefen.Cloud.Monitor.Pages.Provider.SpOnPrem
{
    public class SharePointOnPremProvider : BrabefenMonitorPageBase
    {
        private static Logger logX = Logger.GetLogger("Brabefen.Cloud.Monitor.Pages.Provider.SharePointOnPremProvider");

        #region Gets/Sets

        /// <summary>
        /// Gets/Sets a list containing all available WFE Urls 
        /// </summary>
        public List<string> WebFrontEndsList { get; set; }        

        /// <summary>
        /// Overriden base property
        /// </summary>
        public override bool RequiresToken
        {
            get
            {
                // Authentication here is cookie based, so GetAccessToken fills Cookies and returns
                // no token string.
                return false;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// If credentials are not available, then an Exception is thrown
        /// </summary>
        public override string GetAccessToken()
        {
            using (logX.DebugCall())
            {
                try
                {
                    isTokenFetched = true;
                    CookieContainer cookies = WebsiteHelper.Authenticate(MonitorUrl, Username, Password, "/15");
                    cookies.GetCookieHeader(new Uri(BaseUrl));
                    Cookies = cookies;
                }                  
                catch (Exception e)
                {
                    logX.Error("Brabefen.Cloud.Monitor.Pages.Provider.Brabefen.SharePointOnPremProvider.GetAccessToken", e);
                    throw;
                }
            }
            return string.Empty;
        }


        /// <summary>
        /// Calculates the page load time for a SharePoint on-premises url
        /// </summary>
        public override long GetPageLoadTime(string pageURL, string accessToken, bool retry)
        {
            try
            {
                string output;
                
                Uri url = new Uri(pageURL);

                if (string.IsNullOrEmpty(url.Query) && url.Fragment.StartsWith("#"))
                {
                    pageURL = pageURL.Replace(url.PathAndQuery + "#", string.Empty);
                }

                // When WebFrontEndsList is set, only its first entry is used, as the host the
                // request is sent to, so the list must then hold at least one entry. When the list
                // is null, no host is passed.
                var loadTime = WebsiteHelper.GetUrlResponseTimeEx(pageURL, Username, Password, true, out output, WebFrontEndsList == null ? null : WebFrontEndsList[0]);

                PageOutput = output;
                isPageLoaded = true;                        

                return loadTime;
            }
            catch (Exception e)
            {
                logX.Error("Brabefen.Cloud.Monitor.Pages.Provider.SharePointOnPremProvider.GetPageLoadTime", e);
                isRedirected = false;
                throw;
            }            
        }

        /// <summary>
        /// Overriden method
        /// </summary>
        public override void SetAuthenticationTokens(HttpWebRequest request)
        {
            // Attaches the cookies captured by GetAccessToken, so that call must come first for
            // the request to carry the sign-in.
            request.CookieContainer = Cookies;
        }

        #endregion
    }
}
