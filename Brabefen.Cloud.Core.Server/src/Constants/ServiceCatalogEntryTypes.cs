/*
 * Lowercase type strings that tell service entries from app entries.
 */
namespace Brabefen.Cloud.Core.Server.Constants
{
    public class ServiceCatalogEntryTypes
    {
        public const string Service = "service";
        public const string App = "app";
    }
}
