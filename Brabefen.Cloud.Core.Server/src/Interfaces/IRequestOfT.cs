/*
 * A typed request exposing an OnResponse event keyed to T.
 */
using System.Net.Http;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
    public interface IRequest<T> : IRequest where T : class
    {
        event ResponseHandler<T> OnResponse;
    }
}
