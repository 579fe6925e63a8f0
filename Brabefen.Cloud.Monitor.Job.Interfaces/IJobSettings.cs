namespace Brabefen.Cloud.Monitor.Job.Interfaces
{
    /// <summary>
    /// Run settings of one job.
    /// </summary>
    public interface IJobSettings
    {
        bool RunOnDemand { get; set; }

        int Timeout { get; set; }
    }
}
