/*
 * Scheduler states reported by the collection service. ConnectToCollectionService switches on
 * these values to decide whether to connect and which message to show.
 */
namespace ObviRo.Utility
{
    class Scheduler
    {
        public const int STATUS_NOTSTARTED = 1;
        /// <summary>
        /// States 2 through 5 are initialization steps that share one wait message.
        /// </summary>
        public const int STATUS_CHECKING_PREREQS = 2;
        public const int STATUS_CHECKING_DBCONNECTION = 3;
        public const int STATUS_CHECKING_DBTABLES = 4;
        public const int STATUS_CHECKING_DBDATA = 5;
        public const int STATUS_STARTED = 6;
        public const int STATUS_SUSPENDED = 7;
        public const int STATUS_STOPPING = 8;
        public const int STATUS_STOPPED = 9;
        public const int STATUS_STARTUPERROR_BADInstanceConnection = 10;
        public const int STATUS_STARTUPERROR_TABLECREATEFAILED = 11;
        public const int STATUS_STARTUPERROR_DATAINITFAILED = 12;
    }
}
