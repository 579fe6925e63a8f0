/*
 * Holds what SendAsync recorded about one HTTP exchange and lets callers turn a non-success status
 * into an exception.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using Brabefen.Cloud.Core.Server.Constants;
using Brabefen.Cloud.Core.Server.Interfaces;

namespace Brabefen.Cloud.Core.Web
{
    /// <summary>
    /// Outcome of a Request: the body as text and, for a successful call, as T.
    /// </summary>
    public class Response<T> : IResponse<T> where T : class
    {
        public string ContentString { get; set; }

        public ResponseStatus Status { get; set; }

        public HttpStatusCode StatusCode { get; set; }

        public HttpResponseHeaders Headers { get; set; }

        public int CurrentRetryNumber { get; set; }

        public Uri RequestUri { get; set; }

        public HttpMethod RequestMethod { get; set; }

        public T ResponseObject { get; set; }

        public void ThrowOnError()
        {
            if (Status != ResponseStatus.Success)
            {
                // Any status but Success throws, Unauthorized included, and the exception is built
                // from this response.
                throw new ResponseException<T>(this);
            }
        }

        public void ThrowNakedResponseExceptionOnError()
        {
            if (Status != ResponseStatus.Success)
            {
                // Same test as ThrowOnError, but it throws the non-generic ResponseException built
                // from this response.
                throw new ResponseException(this);
            }
        }
    }
}
