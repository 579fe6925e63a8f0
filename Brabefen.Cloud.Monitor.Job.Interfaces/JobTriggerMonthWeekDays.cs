using System;

namespace Brabefen.Cloud.Monitor.Job.Interfaces
{
    /// <summary>
    /// Weeks of the month counted from day 1 (days 1-7 first, 8-14 second ...); Last is the
    /// last occurrence of a weekday in the month.
    /// </summary>
    [Flags]
    public enum JobTriggerMonthWeekDays
    {
        First = 1,
        Second = 2,
        Third = 4,
        Fourth = 8,
        Last = 16
    }
}
