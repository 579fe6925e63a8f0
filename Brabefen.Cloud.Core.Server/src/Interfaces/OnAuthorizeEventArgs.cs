/*
 * Holds the single request being authorized in a public, writable field.
 */
namespace Brabefen.Cloud.Core.Server.Interfaces
{
    public class OnAuthorizeEventArgs
    {
        public IRequest Request;
        public OnAuthorizeEventArgs(IRequest request)          
        {
            Request = request;
        }
    }
}
