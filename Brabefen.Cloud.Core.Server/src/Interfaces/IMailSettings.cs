/*
 * SMTP connection settings: server, port, credentials, an SSL flag and whether authentication is
 * required.
 */
namespace Brabefen.Cloud.Core.Server.Interfaces
{
    public interface IMailSettings
    {
        string SmtpServer { get; set; }

        string SmtpUsername { get; set; }
        
        string SmtpPwd { get; set; }
        
        int SmtpPort { get; set; }
        
        bool SmtpUseSsl { get; set; }

        bool SmtpRequireAuthentication { get; set; }
    }
}
