namespace Brabefen.Cloud.Core.Server.Interfaces.Remoting
{
    /// <summary>
    /// Manager of a tenant's cloud connections, handed out by ICoreServiceFactory.GetConnectionManager;
    /// nothing here calls members of it.
    /// </summary>
    public interface ICloudConnectionManager
    {
    }
}
