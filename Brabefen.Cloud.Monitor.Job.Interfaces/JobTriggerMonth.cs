using System;

namespace Brabefen.Cloud.Monitor.Job.Interfaces
{
    /// <summary>
    /// Months as bits: month m (1-12) is 2 ^ m.
    /// </summary>
    [Flags]
    public enum JobTriggerMonth
    {
        January = 2,
        February = 4,
        March = 8,
        April = 16,
        May = 32,
        June = 64,
        July = 128,
        August = 256,
        September = 512,
        October = 1024,
        November = 2048,
        December = 4096
    }
}
