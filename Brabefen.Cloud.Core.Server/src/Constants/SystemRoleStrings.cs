/*
 * Fixed identifiers for six built-in system roles, written as uppercase GUID strings. They are
 * string constants rather than Guid values, so they can be used in attributes and switch cases.
 */
namespace Brabefen.Cloud.Core.Server.Constants
{
    public class SystemRoleStrings{

        public const string TenantAdmins = "1E52EDB5-4F0E-49C7-AE65-6D7BAF87628C";
        public const string TenantUsers = "F5C1EF50-5763-439C-B92A-D543C1D6F4AB";
        public const string Operators = "1BCBFB38-0DD4-4A13-A4EF-A2C10885BC58";
        public const string Developers = "230BE28E-2E41-48F5-933F-C397F25F7922";
        public const string LicenseAdmins = "46198C13-8F1C-44D5-AC3A-B9DCD71AF72B";
        public const string SystemComponents = "D9ED51F2-29C7-4ADC-B634-F373DFEB727F";
    }
}
