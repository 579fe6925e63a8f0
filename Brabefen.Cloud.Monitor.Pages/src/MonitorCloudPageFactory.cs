using Brabefen.Cloud.Monitor.Pages.Provider;
using Brabefen.Cloud.Monitor.Pages.Provider.Brabefen;
using Brabefen.Cloud.Monitor.Pages.Provider.O365;
using Brabefen.Cloud.Monitor.Pages.Provider.SpOnPrem;

namespace Brabefen.Cloud.Monitor.Pages
{
    /// <summary>
    /// This Class provides the method to tests any given SP Url's 
    /// Accepts a parameter of MonitorPage type which holds the Web Url to be tested
    /// Returns the Time it took for the Page to Load and holds the Page Output 
    /// </summary>
    public class MonitorCloudPagesFactory
    {
        #region Properties

        public string PageOutput { get; set; }

        public long PageLoadTime { get; set; }

        public string AccessToken { get; set; }

        public bool Retry { get; set; }

        public string Errors { get; set; }

        /// <summary>
        /// True only when the last ProcessPage left non-empty output; it is reset to empty at the
        /// start of each call, so a failed call never reports the previous page as loaded.
        /// </summary>
        public bool PageLoaded => !string.IsNullOrEmpty(PageOutput);

        #endregion

        private IMonitorPageProviders monitorPageProvider { get; set; }

        #region CTOR's

        public MonitorCloudPagesFactory()
        { }

        #endregion

        #region Methods

        /// <summary>
        /// Loads the page held in the MonitorPage type through the provider for its page type,
        /// fetching an access token where the provider requires one
        /// </summary>
        /// <param name="monitorPage">MonitorPage Type that holds all the information related to web page being tested</param>
        /// <param name="retry">Boolean value to indicate if the test has been retried</param> 
        /// <returns>
        /// The time it took for the page to load
        /// </returns>
        public long ProcessPage(MonitorPage monitorPage, bool retry, System.Collections.Generic.List<string> hostsList = null)
        {
            long loadTime = 0;
            try
            {
                PageOutput = string.Empty;
                Retry = retry;

                if (monitorPage.PageType == MonitorPage.PageTypes.BrabefenCloud)
                {
                    monitorPageProvider = new BrabefenPageProvider();
                }
                else if (monitorPage.PageType == MonitorPage.PageTypes.SharePointOnline)
                {
                    monitorPageProvider = new O365Provider();
                }
                else if (monitorPage.PageType == MonitorPage.PageTypes.SharePoint)
                {
                    // Only on-premises pages receive the host list; other providers ignore it and
                    // it may be null.
                    monitorPageProvider = new SharePointOnPremProvider { WebFrontEndsList = hostsList };
                }
                else
                {
                    // GenericWeb and any unlisted page type fall through to the generic provider.
                    monitorPageProvider = new GenericProvider();
                }

                // The provider is new on every call, so any cached state is cleared before
                // credentials and URL are set.
                monitorPageProvider.ClearCache();
                monitorPageProvider.Username = monitorPage.Username;
                monitorPageProvider.Password = monitorPage.Password;
                monitorPageProvider.MonitorUrl = monitorPage.MonitorUrl;

                // When a token is needed and not cached, this pass only fetches it and loadTime
                // stays 0, so the block below does the load.
                if (!monitorPageProvider.isTokenCached && monitorPageProvider.RequiresToken)
                {
                    AccessToken = monitorPageProvider.GetAccessToken();
                }
                else
                {
                    loadTime = monitorPageProvider.GetPageLoadTime(monitorPage.MonitorUrl, AccessToken, true);
                }
                // A second load runs only when the first pass left loadTime at 0: either the token
                // was just fetched instead of loading, or the first load returned 0 after a
                // redirect or with a cached token.
                if (monitorPageProvider.isRedirected || monitorPageProvider.isTokenCached)
                {
                    if (loadTime == 0)
                    {
                        // Skips a second token request when the provider already fetched one
                        // during this call.
                        if (!monitorPageProvider.isTokenFetched) { AccessToken = monitorPageProvider.GetAccessToken(); }
                        loadTime = monitorPageProvider.GetPageLoadTime(monitorPage.MonitorUrl, AccessToken, false);
                    }
                }

                PageOutput = monitorPageProvider.PageOutput;
                PageLoadTime = loadTime;
                monitorPage.PageLoadTime = PageLoadTime;
            }
            catch (System.Exception ex)
            {
                // The message is kept for the caller, and the exception is still rethrown, so
                // PageLoadTime and the page's own PageLoadTime keep their earlier values.
                Errors = ex.Message;
                throw;
            }

            return loadTime;
        }



        #endregion

    }

    public class MonitorPage
    {

        #region Enums

        public enum PageTypes
        {
            SharePoint,
            SharePointOnline,
            GenericWeb,
            BrabefenCloud
        }

        #endregion

        #region Properties

        public string MonitorUrl { get; set; }

        public string PageOutput { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public PageTypes PageType { get; set; }

        public long PageLoadTime { get; set; }

        #endregion
    }

}
