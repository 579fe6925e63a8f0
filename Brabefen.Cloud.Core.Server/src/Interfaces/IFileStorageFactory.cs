/*
 * Returns a file storage provider for the given tenant name.
 */
namespace Brabefen.Cloud.Core.Server.Interfaces
{
    public interface IFileStorageFactory
    {
        IFileStorageProvider GetFileStorageProvider(string tenantName);
    }
}
