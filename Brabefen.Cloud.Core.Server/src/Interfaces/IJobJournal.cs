using System;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
    /// <summary>
    /// Job log. Entries are cached and only written to storage by Flush, so unflushed entries are
    /// lost.
    /// </summary>
    public interface IJobJournal
    {
        void WriteEntry(EntryType entryType, string format, params object[] parameters);

        void WriteEntry(IJobJournalEntry entry);

        void WriteEntry(string format, params object[] parameters);

        /// <summary>
        /// Number of entries waiting for the next Flush.
        /// </summary>
        int CachedEntryCount { get; }

        /// <summary>
        /// Returns whether the cached entries were written.
        /// </summary>
        bool Flush();
    }

    public interface IJobJournalEntry
    {
        DateTime? Created { get; set; }//The time when the entry was created.

        Guid JobId { get; set; }

        DateTime? LastModified { get; set; }//The last time the entry was updated.

        string Tenant { get; set; }
    }
}
