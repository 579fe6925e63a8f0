using System;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service;

namespace Brabefen.DiagnosticManager.ServerAPI
{
    /// <summary>
    /// The console's way to the collection service: RemoteControl is a proxy of the remote control
    /// the service publishes, so each report call runs in the service against its repository.
    /// </summary>
    public static class API
    {
        /// <summary>The machine that runs the collection service; this machine unless set.</summary>
        public static string ServerName = "localhost";

        /// <summary>The collection service's TCP port (its DefaultTcpPort setting).</summary>
        public static int Port = 5292;

        /// <summary>
        /// A proxy of the service's ServiceEngineRemoteControl2. Making it does not contact the
        /// service: a service that is down shows on the first call.
        /// </summary>
        public static ServiceEngineRemoteControl2 RemoteControl
        {
            get
            {
                string remotingUri = string.Format("tcp://{0}:{1}/{2}", ServerName, Port, typeof(ServiceEngineRemoteControl2).Name);
                return (ServiceEngineRemoteControl2)Activator.GetObject(typeof(ServiceEngineRemoteControl2), remotingUri);
            }
        }
    }
}
