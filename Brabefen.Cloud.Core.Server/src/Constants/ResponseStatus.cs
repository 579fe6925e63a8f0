/*
 * Response outcomes, where Unknown is zero, so an unset value reads as Unknown.
 */
namespace Brabefen.Cloud.Core.Server.Constants
{
    public enum ResponseStatus
    {
        Unknown,
        Success,
        Pending,
        Error,
        Unauthorized
    }
}
