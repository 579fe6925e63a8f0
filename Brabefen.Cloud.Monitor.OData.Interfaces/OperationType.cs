namespace Brabefen.Cloud.Monitor.OData.Interfaces
{
    /// <summary>
    /// What an operation does to the collection; NONE until one of its verbs is called.
    /// </summary>
    public enum OperationType
    {
        NONE = 0,
        GET,
        POST,
        PUT,
        DELETE
    }
}
