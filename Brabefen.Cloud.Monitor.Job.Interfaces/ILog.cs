namespace Brabefen.Cloud.Monitor.Job.Interfaces
{
    /// <summary>
    /// The log a job and its helpers write to.
    /// </summary>
    public interface ILog
    {
        void Debug(string message);

        void Error(string message);
    }
}
