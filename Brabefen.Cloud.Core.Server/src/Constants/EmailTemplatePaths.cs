using System;

namespace Brabefen.Cloud.Core.Server.Constants
{
    /// <summary>
    /// Template keys are matched as exact strings, so renaming a value breaks lookups that use the
    /// old key.
    /// </summary>
    public class EmailTemplatePaths
    {
        /// <summary>
        /// User registration.
        /// </summary>
        public const String UserRegistration = "user-registration";

        /// <summary>
        /// Verification email.
        /// </summary>
        public const String VerificationEmail = "verification-email";

        /// <summary>
        /// License quota exceeded.
        /// </summary>
        public const String LicenseQuotaExceeded = "license-quota-exceeded";

        /// <summary>
        /// Sign up tenancy welcome email.
        /// </summary>
        public const String SignUpTenancyWelcomeEmail = "signup-tenancy-welcome-email";

        /// <summary>
        /// New user joined tenancy.
        /// </summary>
        public const String NewUserJoinedTenancy = "new-user-joined-tenancy";

        /// <summary>
        /// New user signup failed.
        /// </summary>
        public const String NewUserSignupFailed = "new-user-signup-failed";

        /// <summary>
        /// Warning email sent to a disabled user.
        /// </summary>
        public const String DisableUserWarningEmail = "disabled-user-warning-email";
    }
}
