using System.Threading;
using System.Threading.Tasks;
using Brabefen.Cloud.Core.Server.Constants;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
    /// <summary>
    /// Interface for handling requests to Azure REST web services. Callers can assist in the generation of requests
    /// through the RequestFactory class.
    /// 
    /// By implementing EventHandling within the models, we were able to move code that would call Renew to within the
    /// RequestHandler leaving the container application's ViewMmodels free to respond to un-athorized token errors if
    /// required, rather than handle them.
    /// </summary>
    public interface IRequestHandler
    {
        /// <summary>
        /// Raised so the caller can supply authorization, for example a renewed token after an
        /// unauthorized reply, before the request is sent again.
        /// </summary>
        event OnAuthorizeHandler OnAuthorize;

        Task<IResponse<T>> ExecuteAsync<T>(IRequest request) where T : class;

        Task<IResponse<T>> ExecuteAsync<T>(IRequest request, CancellationToken cancellationToken) where T : class;

        /// <summary>
        /// Overloads without a retry policy use the handler's default behavior.
        /// </summary>
        Task<IResponse<T>> ExecuteAsync<T>(IRequest request, IRetryPolicy retryPolicy) where T : class;

        Task<IResponse<T>> ExecuteAsync<T>(IRequest request, IRetryPolicy retryPolicy, CancellationToken cancellationToken) where T : class;
    }
}
