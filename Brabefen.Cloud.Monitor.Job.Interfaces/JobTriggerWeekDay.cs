using System;

namespace Brabefen.Cloud.Monitor.Job.Interfaces
{
    /// <summary>
    /// Days of the week as bits: a day is 2 ^ (int)DayOfWeek.
    /// </summary>
    [Flags]
    public enum JobTriggerWeekDay
    {
        Sunday = 1,
        Monday = 2,
        Tuesday = 4,
        Wednesday = 8,
        Thursday = 16,
        Friday = 32,
        Saturday = 64
    }
}
