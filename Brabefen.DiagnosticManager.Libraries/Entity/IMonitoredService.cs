namespace Brabefen.DiagnosticManager.Libraries.Entity
{
    /// <summary>A service an O365 provider monitors.</summary>
    public interface IMonitoredService
    {
    }
}
