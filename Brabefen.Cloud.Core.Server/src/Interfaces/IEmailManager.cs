/*
 * Sends email from an IEmail, or through two Obsolete overloads from loose fields or a named
 * template with subject and body placeholders. GetBodyContent fills a template body from its
 * placeholders. Mail settings default to null and the template language defaults to "en" wherever
 * these appear.
 */
using System;
using System.Collections.Generic;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
    public interface IEmailManager
    {
        [Obsolete("Deprecated, please use SendEmail(IEmail email, IMailSettings mailSettings = null) instead.")]
        void SendEmail(string toAddress, string subject, string body, string fromAddress = "", bool isHtml = false, List<string> attachments = null, IMailSettings mailSettings = null);

        [Obsolete("Deprecated, please use SendEmail(IEmail email, IMailSettings mailSettings = null) instead.")]
        void SendEmail(string toAddress, string templateName, string fromAddress, Dictionary<string, string> subjectPlaceholders, Dictionary<string, string> contentPlaceholders, string language = "en", bool isHtml = false, List<string> attachments = null, IMailSettings mailSettings = null);
        
        void SendEmail(IEmail email, IMailSettings mailSettings = null);

        string GetBodyContent(string templateName, Dictionary<string, string> contentPlaceholders, string language = "en");
    }
}
