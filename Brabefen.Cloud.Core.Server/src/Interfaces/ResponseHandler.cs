/*
 * Callback receiving a request and its response arguments; T must be a reference type.
 */
namespace Brabefen.Cloud.Core.Server.Interfaces
{
	public delegate void ResponseHandler<T>(IRequest<T> obj, IResponseArgs<T> args) where T : class;
}
