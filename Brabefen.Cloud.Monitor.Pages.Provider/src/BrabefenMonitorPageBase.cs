/*
 * Measures how long a web page takes to fetch and read, keeping the page text and auth state on
 * the instance. GetPageLoadTime builds the request and lets the SetAuthenticationTokens hook add
 * credentials. It times the response through the end of the body and consults the CheckForRedirect
 * hook, which can signal a redirect by setting isRedirected. BaseUrl derives a scheme-and-host
 * root from MonitorUrl through getBaseUrl. The base hooks do nothing, so only subclasses add
 * tokens or redirect handling.
 */
using System;
using System.Text;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Diagnostics;
using System.IO;
using Brabefen.Cloud.Monitor.Pages.Provider;

namespace Brabefen.Cloud.Monitor.Pages.Provider
{
    public class BrabefenMonitorPageBase : IMonitorPageProviders
    {
        public string PageOutput { get; set; }
        public string MonitorUrl { get; set; }
        public string AuthUrl { get; set; }
        public Boolean isRedirected { get; set; }
        public string AccessToken { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string ClientId { get; set; }
        public Boolean isPageLoaded { get; set; }
        public Boolean isTokenFetched { get; set; }
        public CookieContainer Cookies { get; set; }

        /// <summary>
        /// Returns the root of MonitorUrl ending in a slash, or just "/" when MonitorUrl is null or
        /// empty; a MonitorUrl that is not an absolute URI makes the Uri constructor throw.
        /// </summary>
        public String BaseUrl
        {
            get
            {
                String BaseUrl = String.Empty;

                if (!String.IsNullOrEmpty(MonitorUrl))
                {
                    BaseUrl = getBaseUrl(new Uri(MonitorUrl));
                }
                if (!BaseUrl.EndsWith("/")) { BaseUrl = BaseUrl + "/"; }
                return BaseUrl;
            }
        }

        /// <summary>
        /// False only when the access token is empty and Cookies is null, so either one alone
        /// counts as cached; the setter discards its value.
        /// </summary>
        public virtual Boolean isTokenCached
        {
            get
            {
                if (String.IsNullOrEmpty(AccessToken) && Cookies == null)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            set { }
        }



        /// <summary>
        /// Returns the url up to the path, e.g. of https://monitor.example/domains strips the /domains 
        /// </summary>
        /// <param name="Url"></param>
        /// <returns></returns>
        private String getBaseUrl(Uri Url)
        {
            string absoluteurl = Url.AbsoluteUri.ToString();
            // Spaces are unescaped so that the path and fragment text searched for below can
            // match, since that text has spaces rather than %20.
            absoluteurl = absoluteurl.Replace("%20", " ");
            if (!String.IsNullOrEmpty(Url.Query))
            {
                absoluteurl = absoluteurl.Replace(Url.Query, "");
            }
            if (!String.IsNullOrEmpty(Url.LocalPath) && Url.LocalPath != "/")
            {
                // This removes the path text found after the scheme and authority, leaving the host intact.
                int pathStart = absoluteurl.IndexOf(Url.LocalPath, Url.GetLeftPart(UriPartial.Authority).Length, StringComparison.Ordinal);
                // If the path text is not found, nothing is removed.
                if (pathStart >= 0) { absoluteurl = absoluteurl.Remove(pathStart, Url.LocalPath.Length); }
            }
            if (!String.IsNullOrEmpty(Url.Fragment) && Url.Fragment != "/")
            {
                string localPath = Url.Fragment.Replace("%20", " ");
                absoluteurl = absoluteurl.Replace(localPath, "");
            }
            return absoluteurl;
        }


        public virtual String GetAccessToken()
        {
            return String.Empty;
        }

        public virtual void SetAuthenticationTokens(HttpWebRequest request)
        {

        }

        public virtual Boolean RequiresToken
        {
            get { return false; }
        }

        public virtual Boolean CheckForRedirect(Uri SourceUri, HttpWebResponse Repsonse)
        {
            return false;
        }

        private static TracerX.Logger logX = TracerX.Logger.GetLogger("Brabefen.Cloud.Monitor.Pages.Provider.BrabefenMonitorPageBase");
        public virtual Int64 GetPageLoadTime(String pageURL, String accessToken, bool retry)
        {
            using (logX.DebugCall())
            {
                HttpWebRequest request = null;

                // The token is stored before the request is built so an overridden
                // SetAuthenticationTokens can read it; isRedirected is reset so a flag from an
                // earlier call cannot skip this load.
                AccessToken = accessToken;
                isRedirected = false;

                Stopwatch sw = new Stopwatch();
                // This replaces the process-wide certificate callback on every call; the callback
                // accepts a server certificate only when there are no SSL policy errors.
                ServicePointManager.ServerCertificateValidationCallback

                    = new RemoteCertificateValidationCallback(RemoteCertificateValidation_Ignore);

                try
                {
                    request = (HttpWebRequest)WebRequest.Create(pageURL);
                    request.AllowAutoRedirect = true;
                    request.UserAgent = "Mozilla/5.0 (Windows NT 6.0; rv:12.0) Gecko/20100101 Firefox/12.0";
                    // Timeout is in milliseconds, so this allows about 1000 seconds; each call
                    // gets a fresh cookie container rather than the Cookies property.
                    request.Timeout = 1000000;
                    request.CookieContainer = new CookieContainer();
                    SetAuthenticationTokens(request);

                    sw.Reset();

                    // The returned time covers sending the request, waiting for the response and
                    // reading the whole body.
                    sw.Start();
                    using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                    {
                        // The return value is ignored; only a subclass that sets isRedirected
                        // stops the body read, and then the method falls through to return 0.
                        CheckForRedirect(new Uri(pageURL), response);
                        if (!isRedirected)
                        {
                            // A missing charset falls back to UTF-8. GetEncoding throws on an
                            // unknown charset. The general catch then handles it.
                            Encoding encoding = String.IsNullOrEmpty(response.CharacterSet) ? Encoding.UTF8 : Encoding.GetEncoding(response.CharacterSet);
                            using (Stream stream = response.GetResponseStream())
                            {
                                using (StreamReader reader = new StreamReader(stream, encoding))
                                {
                                    PageOutput = reader.ReadToEnd();
                                }
                            }
                            isPageLoaded = true;
                            return sw.ElapsedMilliseconds;
                        }
                    }
                }
                catch (WebException wex)
                {
                    logX.Error("Brabefen.Cloud.Monitor.Pages.Provider.BrabefenMonitorPageBase.GetPageLoadTime", wex);

                    // With retry, a web failure is logged and marked as a redirect so the method
                    // returns 0; without retry it is rethrown after logging.
                    if (retry) { isRedirected = true; } else { throw; }
                }
                catch (Exception x)
                {
                    Console.WriteLine("ERROR: " + x.Message + Environment.NewLine);

                    // Other failures go to the console, not the logger, and set isRedirected
                    // before the retry check.
                    isRedirected = true; if (retry) { } else { throw; }
                }
            }

            // Zero means no timing was taken, after a redirect or a swallowed failure.
            return 0;
        }

        public virtual void ClearCache()
        {
            // Only token state is cleared; Cookies stays, so isTokenCached may still report true.
            isTokenFetched = false;
            AccessToken = String.Empty;
        }

        public static bool RemoteCertificateValidation_Ignore(
            object sender,
            X509Certificate certificate,
            X509Chain chain,
            SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }
    }
}
