/*
 * Exceptions that carry a response and use its ContentString as the message, so a null response
 * throws NullReferenceException.
 */
using System;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
    public class ResponseException<T> : ResponseException where T : class
    {
        /// <summary>
        /// This typed field hides the base Response field, and both hold the same response.
        /// </summary>
        public IResponse<T> Response;
        public ResponseException(IResponse<T> response): base(response)
        {
            Response = response;
        }
    }

    public class ResponseException : Exception
    {
        public IResponse Response;
        public ResponseException(IResponse response): base(response.ContentString)
        {
            Response = response;
        }
    }
}
