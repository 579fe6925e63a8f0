namespace Brabefen.Cloud.Core.Server.Interfaces
{
    /// <summary>
    /// Response with the body read into ResponseObject.
    /// </summary>
    public interface IResponse<T> : IResponse where T : class
    {
        /// <summary>
        /// Gets or sets the object response of the HttpResponse.
        /// </summary>        
        T ResponseObject { get; set; }
    }
}
