namespace Brabefen.DiagnosticManager.Libraries.Entity
{
    /// <summary>An event an O365 provider reports for a monitored service.</summary>
    public interface IEvent
    {
    }
}
