/*
 * An obsolete error shape holding a numeric app error id plus separate user and developer
 * messages.
 */
using System;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
    [Obsolete("RESTErrorInfo deprecated, please use WebErrorHandling instead.")]
    public interface IRESTErrorInfo
    {
        int AppErrorId { get; set; }
        string UserMessage { get; set; }
        string DevMessage { get; set; }
    }
}
