/*
 * Declares a contract whose members each take a username and password on every call, returning a
 * registration string, monitored-service lists, or events.
 */
using System.Collections.Generic;
using Brabefen.DiagnosticManager.Libraries.Entity;

namespace Brabefen.DiagnosticManager.Providers
{
    public interface IO365Provider
    {
        string Register(string username, string password);

        List<IMonitoredService> Services(string username, string password);
        List<IMonitoredService> ServicesNames(string username, string password);
        /// <summary>
        /// Callers that omit pastDays get 30.
        /// </summary>
        List<IEvent> Events(string username, string password, int pastDays = 30);
    }
}
