using System;

namespace Brabefen.Cloud.Monitor.Entities
{
    /// <summary>
    /// A bitmask enumerator representing all the roles a server in a farm could have.
    /// </summary>
    [Flags]
    public enum ServerType
    {
        /// <summary>
        /// None is zero so a server with no roles tests false against every flag; HasFlag(None) is
        /// always true.
        /// </summary>
        None = 0, 
        Mail = 1,
        WFE = 2,
        SQL = 4,
        /// <summary>
        /// Values combine, e.g. WFE | SQL = 6 for a server carrying both roles.
        /// </summary>
        Server = 8,
        URL = 16,
        /// <summary>
        /// Each value is a distinct power of two so roles combine with bitwise OR; a new role needs
        /// the next free bit, 64.
        /// </summary>
        DedicatedMail = 32,
    }
        
    namespace Metrics
    {
        /// <summary>
        /// An enumerator representing the quality of service levels of one a metric. 
        /// </summary>
        public enum MetricQualityOfService
        {
            /// <summary>
            /// Zero is the default for an unset field, so an uninitialized metric reads as Unknown.
            /// </summary>
            Unknown = 0,
            /// <summary>
            /// Telemetry metrics make up the body of fault report. No alerts should be set on these metrics. 
            /// </summary>
            Telemetry = 1,
            /// <summary>
            /// Health metric report on one aspect of the health of the server and have actively set alert thresholds. 
            /// </summary>
            Health = 2,
            /// <summary>
            /// Billing metrics are counts of events or values that require a minimum amount of reporting accuracy to be billed for on a service. 
            /// </summary>
            Billing = 3,
        }

        /// <summary>
        /// An enumerator representing the type a metric is.  Used to determine how incoming value should be interpreted. 
        /// </summary>
        public enum MetricType
        {
            /// <summary>
            /// Unknown is zero, so a metric whose type was never set falls here rather than into a
            /// real kind.
            /// </summary>
            Unknown = 0,
            /// <summary>
            /// PointInTime metrics are data point collected at the time of a health monitoring Job's run. 
            /// An example of a Point In Time metric is CPU Utilization on the database server at 16:29
            /// </summary>
            PointInTime = 1,
            /// <summary>
            /// Cumulative metrics are data points such as "API Calls since last measurment".  In other words, the value of a data point is a delta, or change in state from the last data point. 
            /// An example of a Culmulative metric is Sent Mail by hour.  Since the actual number of mail sent isnt easy to query, we can check the mail log at time intervals and sum up the emails sent. 
            /// </summary>
            Cumulative = 2,
            /// <summary>
            /// Attribute metrics are abitrary data points on assets that change over time.  Alerts of type attributes should be used to check for unexpected changes. 
            /// </summary>
            Attribute = 3,
            /// <summary>
            /// Event metrics are not collected by the agent on a schedule, but are messages about known events relating to SharePoint usage. 
            /// </summary>
            Event = 4,
        }

        // enum for storing allowed summaries for the MetricSummary
        public enum SummaryType
        {
            /// <summary>
            /// Values are stored as integers; reordering or renumbering would change the meaning of
            /// saved summaries.
            /// </summary>
            Total = 0,
            Hourly = 1,
            Daily = 2,
            Weekly = 3,
            Monthly = 4,
            /// <summary>
            /// Member name is used as is; string-based parsing or serialization must match this
            /// exact spelling and case.
            /// </summary>
            quaterly = 5,
            Yearly = 6
        }

    }
}
