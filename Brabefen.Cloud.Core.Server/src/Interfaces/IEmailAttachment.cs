/*
 * An attachment as a settable stream with a file name and content type, and it is disposable.
 */
using System;
using System.IO;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
    public interface IEmailAttachment : IDisposable
    {
        Stream Stream { get; set; }

        string FileName { get; set; }

        string ContentType { get; set; }
    }
}
