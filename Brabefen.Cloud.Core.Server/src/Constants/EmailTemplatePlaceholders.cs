/*
 * Marker tokens that email templates use for per-message values, each a name wrapped in double
 * dollar signs. Template text must contain these exact strings, so changing a value changes what
 * every template has to contain.
 */
namespace Brabefen.Cloud.Core.Server.Constants
{
    public class EmailTemplatePlaceholders
    {
        public const string FirstName = "$$FirstName$$";
        public const string UserName = "$$UserName$$";
        public const string Email = "$$Email$$";
        public const string LastName = "$$LastName$$";
        public const string Phone = "$$Phone$$";
        public const string ResetPasswordURL = "$$ResetPasswordURL$$";
        public const string EnvironmentUrl = "$$EnvironmentUrl$$";
        public const string LicenseQuotaExceededMessage = "$$LicenseQuotaExceededMessage$$";
        public const string UserCountry = "$$UserCountry$$";
        public const string Company = "$$Company$$";
        /// <summary>
        /// Unlike the others, this token has a dotted name.
        /// </summary>
        public const string TenantAdminFirstName = "$$TenantAdmin.FirstName$$";
        public const string TenantCountry = "$$TenantCountry$$";
        public const string UserPortal = "$$UserPortalURL$$";
    }
}
