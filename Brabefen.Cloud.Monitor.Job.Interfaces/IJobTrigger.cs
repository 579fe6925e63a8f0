using System;

namespace Brabefen.Cloud.Monitor.Job.Interfaces
{
    /// <summary>
    /// One schedule rule of a job; IsTimeToTrigger is polled with the current time.
    /// </summary>
    public interface IJobTrigger
    {
        JobTriggerType Type { get; }

        DateTime Start { get; set; }

        DateTime Expiration { get; set; }

        bool Enabled { get; set; }

        /// <summary>Minutes between repetitions of a one-time trigger; 0 does not repeat.</summary>
        int RepeatTaskEvery { get; set; }

        /// <summary>Minutes after Start during which a one-time trigger repeats; 0 repeats indefinitely.</summary>
        int RepeatForADurationOf { get; set; }

        int RecurEveryDays { get; set; }

        DayOfWeek FirstDayOfWeek { get; set; }

        int RecurEveryWeeks { get; set; }

        JobTriggerWeekDay RecurEveryWeekDays { get; set; }

        JobTriggerMonth RecurEveryMonths { get; set; }

        /// <summary>Days of the month as bits: day d is 2^d.</summary>
        long RecurEveryMonthDays { get; set; }

        JobTriggerMonthWeekDays RecurEveryMonthWeekDays { get; set; }

        bool IsTimeToTrigger(DateTime dateTime);
    }
}
