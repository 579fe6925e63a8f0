/*
 * A concrete provider that keeps every base page-timing behaviour unchanged.
 */
namespace Brabefen.Cloud.Monitor.Pages.Provider.Brabefen
{
    public class GenericProvider : BrabefenMonitorPageBase
    {
    }
}
