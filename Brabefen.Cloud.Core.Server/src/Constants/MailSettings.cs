/*
 * Names of the SMTP settings: each value is a key to look up, not the setting itself.
 */
namespace Brabefen.Cloud.Core.Server.Constants
{
    public class MailSettings
    {
        public const string SmtpServer = "SmtpServer";
        public const string SmtpUsername = "SmtpUsername";
        public const string SmtpPwd = "SmtpPwd";
        public const string SmtpPort = "SmtpPort";
        public const string SmtpUseSsl = "SmtpUseSsl";
        public const string SmtpRequireAuthentication = "SmtpRequireAuthentication";
    }
}
