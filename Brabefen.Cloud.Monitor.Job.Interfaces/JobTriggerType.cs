namespace Brabefen.Cloud.Monitor.Job.Interfaces
{
    /// <summary>
    /// The recurrence pattern of a trigger.
    /// </summary>
    public enum JobTriggerType
    {
        OneTime = 0,
        Daily = 1,
        Weekly = 2,
        Monthly = 3,
        /// <summary>Weekdays within given weeks of the month.</summary>
        MonthlyDOW = 4
    }
}
