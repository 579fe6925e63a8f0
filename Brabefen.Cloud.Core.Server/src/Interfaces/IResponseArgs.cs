using System.Net.Http;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
    /// <summary>
    /// For events, we have decided to use the EventArgs as a container for objects like our Standard Web Response (which is supplemental to
    /// the HttpResponseMesage).
    /// 
    /// This is to fix an edge case where ItemUpdate was being called by many controllers and the Cloud SDK had to be modified inorder to 
    /// specify a different OnResponse delegate.
    /// 
    /// In general, no more Response should be added as a parameter to the OnResponse.RaiseEvent call. Instead a ResponseArgs event should be
    /// raised by reference to a container that can be changed by the RequestHandler using a CancelEventArgs object.
    /// 
    /// The commonly implemented OnResponse event will always raise a CancelArgsEvent.
    /// </summary>
    public interface IResponseArgs<T> where T : class
    {
        /// <summary>
        /// Set when the response belongs to a batched request.
        /// </summary>
        IBatchRequest Batch { get; set; }

        HttpResponseMessage HttpResponseMessage { get; set; }

        IResponse<T> Response { get; set; }
    }
}
