/*
 * Turns an IRequest into an HttpRequestMessage and sends it through one shared HttpClient inside
 * the given retry policy, then wraps the status, headers and body in a Response<T>. OnAuthorize
 * subscribers run before the first attempt, so they can set the bearer token or session on the
 * request. Each attempt builds a fresh message and applies the request's own timeout. The
 * certificate check reads a per-message property that BuildMessage fills from the request's
 * thumbprint.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Threading;
using System.Threading.Tasks;
using Brabefen.Cloud.Core.Server.Constants;
using Brabefen.Cloud.Core.Server.Interfaces;
using Brabefen.Cloud.Core.Server.Interfaces.Utilities;
using Newtonsoft.Json;

namespace Brabefen.Cloud.Core.Web
{
    /// <summary>
    /// Sends requests through one HttpClient: the access token goes as a bearer token, the session
    /// id in the session header; a request that names a certificate thumbprint accepts only a
    /// server certificate with that thumbprint.
    /// </summary>
    public class RequestHandler : IRequestHandler
    {
        public const string SessionHeaderName = "x-mcs-session";
        private const string ThumbPrintProperty = "ThumbPrint";

        private readonly HttpClient _client;

        public event OnAuthorizeHandler OnAuthorize;

        public RequestHandler()
        {
            var handler = new HttpClientHandler();
            // When the message carries a non-empty thumbprint, only the certificate's hash is
            // compared, ignoring case. Otherwise the usual chain and name validation result
            // decides.
            handler.ServerCertificateCustomValidationCallback = (message, certificate, chain, errors) =>
            {
                object thumbPrint;
                if (message.Properties.TryGetValue(ThumbPrintProperty, out thumbPrint) && !string.IsNullOrEmpty(thumbPrint as string))
                {
                    return certificate != null && string.Equals(certificate.GetCertHashString(), (string)thumbPrint, StringComparison.OrdinalIgnoreCase);
                }
                return errors == SslPolicyErrors.None;
            };
            // The client-wide timeout is turned off so that each request's own Timeout, applied in
            // SendAsync, is the only limit besides the caller's token.
            _client = new HttpClient(handler) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
        }

        public Task<IResponse<T>> ExecuteAsync<T>(IRequest request) where T : class
        {
            return ExecuteAsync<T>(request, new NoRetryPolicy(), CancellationToken.None);
        }

        public Task<IResponse<T>> ExecuteAsync<T>(IRequest request, CancellationToken cancellationToken) where T : class
        {
            return ExecuteAsync<T>(request, new NoRetryPolicy(), cancellationToken);
        }

        public Task<IResponse<T>> ExecuteAsync<T>(IRequest request, IRetryPolicy retryPolicy) where T : class
        {
            return ExecuteAsync<T>(request, retryPolicy, CancellationToken.None);
        }

        public Task<IResponse<T>> ExecuteAsync<T>(IRequest request, IRetryPolicy retryPolicy, CancellationToken cancellationToken) where T : class
        {
            Guard.ArgumentNotNull(request, "request");
            Guard.ArgumentNotNull(retryPolicy, "retryPolicy");

            // Raised once per call, outside the retry loop, so every attempt sends whatever the
            // handlers put on the request.
            OnAuthorize?.Invoke(this, new OnAuthorizeEventArgs(request));

            return retryPolicy.ExecuteAsync(() => SendAsync<T>(request, retryPolicy, cancellationToken), cancellationToken);
        }

        private async Task<IResponse<T>> SendAsync<T>(IRequest request, IRetryPolicy retryPolicy, CancellationToken cancellationToken) where T : class
        {
            // A new message is built for each attempt because an HttpRequestMessage can be sent
            // only once.
            using (var message = BuildMessage(request))
            using (var timeout = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
            {
                // The linked source ends the send when the caller cancels or when the request's
                // Timeout elapses; without a Timeout only the caller's token applies.
                if (request.Timeout.HasValue)
                {
                    timeout.CancelAfter(request.Timeout.Value);
                }

                using (var httpResponse = await _client.SendAsync(message, timeout.Token).ConfigureAwait(false))
                {
                    // The body is read for every status, so error responses keep their text in
                    // ContentString.
                    var response = new Response<T>
                    {
                        StatusCode = httpResponse.StatusCode,
                        Headers = httpResponse.Headers,
                        CurrentRetryNumber = retryPolicy.CurrentRetryNumber,
                        RequestUri = message.RequestUri,
                        RequestMethod = message.Method,
                        ContentString = httpResponse.Content == null ? string.Empty : await httpResponse.Content.ReadAsStringAsync().ConfigureAwait(false)
                    };

                    if (httpResponse.IsSuccessStatusCode)
                    {
                        response.Status = ResponseStatus.Success;
                        // A string target gets the raw body; any other T is read as JSON with
                        // Newtonsoft.
                        response.ResponseObject = typeof(T) == typeof(string)
                            ? response.ContentString as T
                            : JsonConvert.DeserializeObject<T>(response.ContentString);
                    }
                    else
                    {
                        // Only 401 maps to Unauthorized and every other failing status is Error;
                        // in both cases ResponseObject stays null.
                        response.Status = httpResponse.StatusCode == HttpStatusCode.Unauthorized ? ResponseStatus.Unauthorized : ResponseStatus.Error;
                    }

                    return response;
                }
            }
        }

        private static HttpRequestMessage BuildMessage(IRequest request)
        {
            // A null method falls back to GET.
            var message = new HttpRequestMessage(request.Method ?? HttpMethod.Get, request.AbsoluteUri);
            // The property is set even when the thumbprint is null, and an empty value sends the
            // certificate callback back to normal validation.
            message.Properties[ThumbPrintProperty] = request.ThumbPrint;

            if (!string.IsNullOrEmpty(request.Authorization))
            {
                message.Headers.Authorization = new AuthenticationHeaderValue("Bearer", request.Authorization);
            }
            if (request.SessionId != Guid.Empty)
            {
                message.Headers.Add(SessionHeaderName, request.SessionId.ToString());
            }
            foreach (var header in request.HttpHeaders)
            {
                // TryAddWithoutValidation skips, without throwing, any name the request header
                // collection rejects. A Content-Type given here is dropped; ContentType sets it on
                // the content instead.
                message.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }

            message.Content = request.Content;
            // An explicit Content wins. Form fields are encoded as
            // application/x-www-form-urlencoded only when no Content is set.
            if (message.Content == null && request.ContentParameters.Count > 0)
            {
                message.Content = new FormUrlEncodedContent(request.ContentParameters);
            }
            // With AutoDetectContentType on, or no ContentType, the content keeps its own type.
            // Otherwise the type is replaced and given the encoding's charset, so
            // "application/json" with UTF-8 gives "application/json; charset=utf-8".
            if (message.Content != null && !request.AutoDetectContentType && !string.IsNullOrEmpty(request.ContentType))
            {
                message.Content.Headers.ContentType = new MediaTypeHeaderValue(request.ContentType) { CharSet = request.ContentEncoding?.WebName };
            }

            return message;
        }
    }
}
