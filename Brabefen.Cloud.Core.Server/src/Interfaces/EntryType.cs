/*
 * Entry kinds for IJobJournal.WriteEntry, where Error is zero and so the enum default.
 */
namespace Brabefen.Cloud.Core.Server.Interfaces
{
    public enum EntryType
    {
        Error,
        Warning,
        Info,
        Conflict,
        FeedBackRequest
    }
}
