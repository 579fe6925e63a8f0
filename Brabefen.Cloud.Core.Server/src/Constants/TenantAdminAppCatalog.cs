/*
 * Fixed app identifier, as a GUID string, and display name of the tenant administration app.
 */
namespace Brabefen.Cloud.Core.Server.Constants
{
    public class TenantAdminAppCatalog
    {
        public const string AppId = "EE4774FF-9211-4BE9-844E-1990B98622FC";
        public const string AppName = "Brabefen Portal";
    }
}
