using System.Collections.Generic;

namespace Brabefen.Cloud.Monitor.OData.Interfaces
{
    /// <summary>
    /// An OData client signed in with a bearer token; For starts an operation on a collection.
    /// </summary>
    public interface IClient
    {
        string Token { get; set; }

        IOperation<IDictionary<string, object>> For(string collectionName, bool persistable = false);
    }
}
