namespace Brabefen.Cloud.Monitor.EntitySync.Interface
{
    /// <summary>
    /// Whether a tree's differences have been pushed to the service.
    /// </summary>
    public enum EntityTreeStatus
    {
        None = 0,
        Synchronized
    }
}
