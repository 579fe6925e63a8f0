using System;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service
{
    /// <summary>
    /// The object the collection service publishes for its clients (PageUtil, the reports):
    /// each call runs in the service, against its repository.
    /// </summary>
    public partial class ServiceEngineRemoteControl2 : MarshalByRefObject
    {
        /// <summary>Published for the service's lifetime: no lease ends it.</summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
