/*
 * Times HTTP requests to SharePoint pages with Windows credentials and falls back to a cookie
 * sign-in when the server refuses them. GetUrlResponseTimeEx and GetUrlResponseTime each send one
 * request and read the whole body. On a 401, 403 or response-less WebException they call
 * Authenticate for up to three authentication page variants, then retry with the returned cookies.
 * Authenticate builds its target with BuildNtlmAuthenticationUrl, and BuildCredentials turns a
 * possibly domain-qualified user name into a CredentialCache. Both timing methods replace the
 * process-wide certificate validation callback on ServicePointManager, so concurrent requests
 * share whichever setting was applied last.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using TracerX;

namespace Brabefen.Cloud.Monitor.Pages.Provider.SpOnPrem
{
    public class WebsiteHelper
    {
        private static Logger logX = Logger.GetLogger("Brabefen.Cloud.Monitor.Pages.Provider.SpOnPrem.WebsiteHelper");

        /// <summary>
        /// Accepts a certificate only when there is no error or when a chain error is the sole
        /// flag. SslPolicyErrors is a flag set, so a combined value such as chain plus name
        /// mismatch matches no single case. It reaches default and is rejected because it is not
        /// None.
        /// </summary>
        public static bool RemoteCertificateValidation_Ignore(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            switch (sslPolicyErrors)
            {
                case SslPolicyErrors.RemoteCertificateChainErrors:
                    logX.Warn("Remote certificate did not have a good trust chain.  Accepting anyway.");
                    return true;
                case SslPolicyErrors.RemoteCertificateNameMismatch:
                    logX.Warn("Remote certificate did not have a good name match.  Denying connection.");
                    return false;
                case SslPolicyErrors.RemoteCertificateNotAvailable:
                    logX.Warn("Remote certificate did not exist.  Denying connection.");
                    return false;
                case SslPolicyErrors.None:
                default:
                    return sslPolicyErrors == SslPolicyErrors.None;
            }
        }

        /// <summary>
        /// Reads the stream to its end in 8192-byte chunks but checks only the first read, decoded
        /// as ASCII, for the SharePoint generator meta tag, so the marker must lie within those
        /// bytes.
        /// </summary>
        private static bool ProcessUrlResponseStream(Stream respStream)
        {
            var isSharePointSite = false;

            var firstPasss = true;

            var buff = new byte[8192];
            long byteCount = 0;
            int bytesRead;

            do
            {
                bytesRead = respStream.Read(buff, 0, buff.Length);

                // A zero-byte read marks the end of the stream; continue jumps to the loop
                // condition, which then exits.
                if (bytesRead == 0) continue;

                byteCount += bytesRead;

                if (firstPasss)
                {
                    firstPasss = false;
                    isSharePointSite = Encoding.ASCII.GetString(buff, 0, bytesRead).Contains("content=\"Microsoft SharePoint\"");
                }

            } while (bytesRead > 0);

            return isSharePointSite;
        }

        private static string BuildHostUri(string nbl, string host)
        {
            var nblUrl = new Uri(nbl);
            var sb = new StringBuilder();

            if (nbl.Contains("http:"))
            {
                sb.Append("http://");
            }
            else
            {
                sb.Append("https://");
            }
            sb.Append(host);
            sb.Append(":");
            sb.Append(nblUrl.Port);

            foreach (var segment in nblUrl.Segments)
            {
                sb.Append(segment);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Connects to the front end named by host and returns the milliseconds from sending the
        /// request until the body is fully read. On the retry path the stopwatch restarts, so only
        /// the second attempt is timed.
        /// </summary>
        public static long GetUrlResponseTimeEx(string nblUrl, string userName, string userPassword, bool ignoreCertChain, out string pageOutput, string host)
        {
            HttpWebResponse httpResp = null;
            var sourceUrl = new Uri(nblUrl);

            var url = BuildHostUri(nblUrl, host); 
            var req = (HttpWebRequest)WebRequest.Create(url);
            req.PreAuthenticate = true;

            // Named credentials go through BuildCredentials with no scheme, so Negotiate,
            // Kerberos, NTLM and Basic are all offered. If either value is null, the process
            // identity's default credentials are used instead.
            req.Credentials = userName != null && userPassword != null ? BuildCredentials(url, userName, userPassword, null) : CredentialCache.DefaultNetworkCredentials;

            if (ignoreCertChain)
            {
                // This static assignment affects every later request in the process, not just this
                // one.
                ServicePointManager.ServerCertificateValidationCallback =
                    RemoteCertificateValidation_Ignore;
            }
            else
            {
                ServicePointManager.ServerCertificateValidationCallback = null;
            }

            req.UserAgent = "Mozilla/5.0 (Windows NT 6.1; WOW64; rv:24.0) Gecko/20100101 Firefox/24.0";

            // The Host header keeps the original site name with the front end's port, for example
            // portal.example:443, so the request names the site while the connection goes to the
            // front end.
            if (!string.IsNullOrEmpty(host))
            {
                // Only override the host header if a URL is provided
                
                req.Host = string.Format("{0}:{1}", sourceUrl.Host, req.RequestUri.Port);
            }

            var stopWatch = new Stopwatch();

            try
            {
                // The timed span covers both getting the response and reading the entire body.
                stopWatch.Reset();
                stopWatch.Start();

                using (httpResp = (HttpWebResponse)req.GetResponse())
                {
                    using (var respStream = httpResp.GetResponseStream())
                    {
                        // Decodes with the charset the response declares. In this first attempt,
                        // an unknown name makes GetEncoding throw, and the general catch below
                        // handles it.
                        var enc = Encoding.GetEncoding(httpResp.CharacterSet);

                        using (var sr = new StreamReader(respStream, enc))
                        {
                            pageOutput = sr.ReadToEnd();
                        }
                    }

                    httpResp.Close();
                }

            }
            catch (WebException wex)
            {
                // A WebException with no response, such as a connection failure, also falls
                // through to the sign-in retry, just as 401 and 403 do.
                if (wex.Response != null)
                {
                    switch (((HttpWebResponse)wex.Response).StatusCode)
                    {
                        case HttpStatusCode.Unauthorized:
                        case HttpStatusCode.Forbidden:
                            break;

                        default:
                            // Exceptions rethrown here, and any raised later in this handler,
                            // leave the method, because the sibling catch (Exception) does not
                            // catch them.
                            throw;
                    }
                }

                // Try to authenticate for Unauthorized or Forbidden
                req = (HttpWebRequest)WebRequest.Create(url);
                req.PreAuthenticate = true;

                if (!string.IsNullOrEmpty(host))
                {
                    // Only override the host header if a URL is provided                    
                    req.Host = string.Format("{0}:{1}", sourceUrl.Host, req.RequestUri.Port);
                }

                // An empty CredentialCache means the retry relies only on the cookies set below.
                req.Credentials = new CredentialCache();
                // Tries Authenticate.aspx under _layouts/15, then _layouts, then _layouts/16. The
                // first non-null container wins, because Authenticate returns null on any failure.
                req.CookieContainer = (Authenticate(url, userName, userPassword, "/15", sourceUrl.Host) ??
                    Authenticate(url, userName, userPassword, string.Empty, sourceUrl.Host)) ??
                    Authenticate(url, userName, userPassword, "/16", sourceUrl.Host);

                if (req.CookieContainer == null)
                {
                    throw new Exception(string.Format("Unable to authenticate on: {0} {1}", url, wex.Message), wex);
                }

                // Reset timing and start the 2nd attempt
                stopWatch.Reset();
                stopWatch.Start();

                using (httpResp = (HttpWebResponse)req.GetResponse())
                {
                    using (var respStream = httpResp.GetResponseStream())
                    {
                        var enc = Encoding.GetEncoding(httpResp.CharacterSet);
                        using (var sr = new StreamReader(respStream, enc))
                        {
                            pageOutput = sr.ReadToEnd();
                        }
                    }
                    httpResp.Close();
                }
            }
            catch (Exception ex)
            {
                // Reached only by non-WebException failures of the first attempt. The elapsed time
                // up to the failure is still returned, with empty output.
                logX.ErrorFormat("Unknown exception raised when GetUrlResponseTime, Page: {0}, {1}", url, ex);

                pageOutput = string.Empty;
            }

            return stopWatch.ElapsedMilliseconds;
        }


        /// <summary>
        /// Same flow as GetUrlResponseTimeEx, except that the request goes straight to url. When
        /// host is given, the Host header names host itself, and Authenticate is called without a
        /// host override.
        /// </summary>
        public static long GetUrlResponseTime(string url, string userName, string userPassword, bool ignoreCertChain, out string pageOutput, string host)
        {
            HttpWebResponse httpResp;

            var req = (HttpWebRequest)WebRequest.Create(url);
            req.PreAuthenticate = true;

            req.Credentials = userName != null && userPassword != null ? BuildCredentials(url, userName, userPassword, null) : CredentialCache.DefaultNetworkCredentials;

            if (ignoreCertChain)
            {
                ServicePointManager.ServerCertificateValidationCallback =
                    RemoteCertificateValidation_Ignore;
            }
            else
            {
                ServicePointManager.ServerCertificateValidationCallback = null;
            }

            req.UserAgent = "Mozilla/5.0 (Windows NT 6.1; WOW64; rv:24.0) Gecko/20100101 Firefox/24.0";

            if (!string.IsNullOrEmpty(host))
            {
                // Only override the host header if a URL is provided
                req.Host = string.Format("{0}:{1}", host, req.RequestUri.Port);
            }

            var stopWatch = new Stopwatch();

            try
            {
                stopWatch.Reset();
                stopWatch.Start();

                using (httpResp = (HttpWebResponse)req.GetResponse())
                {
                    using (var respStream = httpResp.GetResponseStream())
                    {
                        var enc = Encoding.GetEncoding(httpResp.CharacterSet);

                        using (var sr = new StreamReader(respStream, enc))
                        {
                            pageOutput = sr.ReadToEnd();
                        }
                    }

                    httpResp.Close();
                }

            }
            catch (WebException wex)
            {
                if (wex.Response != null)
                {
                    switch (((HttpWebResponse)wex.Response).StatusCode)
                    {
                        case HttpStatusCode.Unauthorized:
                        case HttpStatusCode.Forbidden:
                            break;

                        default:
                            throw;
                    }
                }

                // Try to authenticate for Unauthorized or Forbidden
                req = (HttpWebRequest)WebRequest.Create(url);
                req.PreAuthenticate = true;

                if (!string.IsNullOrEmpty(host))
                {
                    // Only override the host header if a URL is provided
                    req.Host = string.Format("{0}:{1}", host, req.RequestUri.Port);
                }

                req.Credentials = new CredentialCache();
                req.CookieContainer = (Authenticate(url, userName, userPassword, "/15") ??
                    Authenticate(url, userName, userPassword, string.Empty)) ?? Authenticate(url, userName, userPassword, "/16");

                if (req.CookieContainer == null)
                {
                    throw new Exception(string.Format("Unable to authenticate on: {0} {1}", url, wex.Message), wex);
                }

                // Reset timing and start the 2nd attempt
                stopWatch.Reset();
                stopWatch.Start();

                using (httpResp = (HttpWebResponse)req.GetResponse())
                {
                    using (var respStream = httpResp.GetResponseStream())
                    {
                        var enc = Encoding.GetEncoding(httpResp.CharacterSet);
                        using (var sr = new StreamReader(respStream, enc))
                        {
                            pageOutput = sr.ReadToEnd();
                        }
                    }
                    httpResp.Close();
                }
            }
            catch (Exception ex)
            {
                logX.ErrorFormat("Unknown exception raised when GetUrlResponseTime, Page: {0}, {1}", url, ex);

                pageOutput = string.Empty;
            }

            return stopWatch.ElapsedMilliseconds;
        }

        private static string BuildNtlmAuthenticationUrl(string url, string userExperience) 
        {
            using (logX.DebugCall())
            {
                UriBuilder sourceUrl = new UriBuilder(url);

                string ntlmUrl = string.Format("{0}://{1}/{2}", sourceUrl.Scheme, sourceUrl.Uri.Authority, "_windows/default.aspx?ReturnUrl=");

                // A root address has only the segment "/", which the loop below skips, so it is
                // appended here.
                if (sourceUrl.Uri.Segments.Length == 1)
                {
                    ntlmUrl += sourceUrl.Uri.Segments[0];
                }

                for (int i = 0; i < (sourceUrl.Uri.Segments.Length - 2); i++)
                {
                    ntlmUrl += sourceUrl.Uri.Segments[i];
                }

                ntlmUrl += string.Format("_layouts{0}/Authenticate.aspx?", userExperience);

                logX.DebugFormat("Input Url: {0}, UE: {1}, output Url: {2}", url, userExperience, ntlmUrl);
                return ntlmUrl;
            }
        }

        /// <summary>
        /// Requests the sign-in page with NTLM credentials and gathers every cookie set along the
        /// redirects into a new container, which it returns on success. Any exception, including a
        /// 401, returns null, which lets callers chain alternatives with ??.
        /// </summary>
        public static CookieContainer Authenticate(string url, string userName, string userPassword, string userExperience, string host = "")
        {
            using (logX.InfoCall())
            {
                var ntlmUrl = BuildNtlmAuthenticationUrl(url, userExperience);

                HttpWebRequest ntlmReq = (HttpWebRequest)WebRequest.Create(ntlmUrl);
                ntlmReq.CookieContainer = new CookieContainer();

                ntlmReq.AllowAutoRedirect = true;
                ntlmReq.PreAuthenticate = true;

                if (!string.IsNullOrEmpty(host))
                {
                    // A non-empty host replaces the Host header while the connection still goes to
                    // the address built from url.
                    ntlmReq.Host = string.Format("{0}:{1}", host, ntlmReq.RequestUri.Port);
                }

                ntlmReq.Credentials = userName != null && userPassword != null ? BuildCredentials(ntlmUrl, userName, userPassword, "NTLM")
                    : CredentialCache.DefaultNetworkCredentials;

                ntlmReq.UserAgent = "Mozilla/5.0 (Windows; U; Windows NT 5.1; zh-TW; rv:1.9.2.12) Gecko/20101026 Firefox/3.6.12 GTB7.1 ( .NET CLR 3.5.30729)";

                ntlmReq.Accept = "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";

                try
                {
                    logX.InfoFormat("Try to authenticate on: {0}, with User experience '{1}'", url, userExperience);
                    using (var aresp = (HttpWebResponse)ntlmReq.GetResponse())
                    {
                        aresp.Close();
                        logX.Info("Authentication success");
                        return ntlmReq.CookieContainer;
                    }
                }
                catch (Exception ex)
                {
                    logX.Warn("Failed to autenticate. Error: ", ex.Message);
                    return null;
                }
            }
        }

        public static ICredentials BuildCredentials(string siteurl, string username, string password, string authtype)
        {
            NetworkCredential nc;
            if (username.Contains("\\"))
            {
                // Prepare the domain
                var domain = username.Substring(0, username.IndexOf("\\", StringComparison.Ordinal));
                username = username.Substring(username.IndexOf("\\", StringComparison.Ordinal) + 1);
                nc = new NetworkCredential(username, password, domain);
            }
            else
            {
                nc = new NetworkCredential(username, password);
            }

            var creds = new CredentialCache();

            if (string.IsNullOrEmpty(authtype))
            {
                var uri = new Uri(siteurl);
                creds.Add(uri, "Negotiate", nc);
                creds.Add(uri, "Kerberos", nc);
                creds.Add(uri, "NTLM", nc);
                creds.Add(uri, "Basic", nc);
            }
            else
            {
                if (authtype.Contains(":"))
                {
                    authtype = authtype.Substring(authtype.IndexOf(":", StringComparison.Ordinal) + 1);
                }
                creds.Add(new Uri(siteurl), authtype, nc);
            }

            return creds;
        }

    }
}
