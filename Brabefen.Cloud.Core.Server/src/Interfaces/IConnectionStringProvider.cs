/*
 * Supplies one connection string with no key, unlike IConfigurationManager's keyed lookups.
 */
namespace Brabefen.Cloud.Core.Server.Interfaces
{
    public interface IConnectionStringProvider
    {
        string GetConnectionString();
    }
}
