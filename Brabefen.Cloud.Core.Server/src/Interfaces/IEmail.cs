using System;
using System.Collections.Generic;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
    /// <summary>
    /// The recipient and attachment lists are read-only; change them through the Add and Remove
    /// methods. Disposing the email disposes its attachments.
    /// </summary>
    public interface IEmail : IDisposable
    {
        /// <summary>
        /// Default values for each of these holders that can be added to require any initialization.
        /// Use the Add/Remove methods to set the values
        /// </summary>      
        IReadOnlyList<string> To { get; }

        IReadOnlyList<string> Cc { get; }

        IReadOnlyList<string> Bcc { get; }

        string From { get; set; }

        string Subject { get; set; }

        string Body { get; set; }

        bool IsBodyHtml { get; set; }

        IReadOnlyList<IEmailAttachment> Attachments { get; }

        /// <summary>
        /// Assembles the message from the current fields.
        /// </summary>
        IEmail ComposeEmail();

        /// <summary>
        /// The bool return reports whether the address was added.
        /// </summary>
        bool AddToAddress(string toAddress);

        bool AddCcAddress(string ccAddress);

        bool AddBccAddress(string bccAddress);

        bool RemoveToAddress(string toAddress);

        bool RemoveCcAddress(string ccAddress);

        bool RemoveBccAddress(string bccAddress);

        bool AddAttachment(IEmailAttachment attachment);

        bool RemoveAttachment(IEmailAttachment attachment);
    }
}
