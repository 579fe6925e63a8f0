using System;
using Brabefen.Cloud.Core.Interfaces;

namespace Brabefen.Cloud.Client
{
    /// <summary>
    /// Carried by IClientSessionManager.OnSessionUpdated: the session whose token changed, and its
    /// token before and after.
    /// </summary>
    public class ClientSessionUpdateArgs : EventArgs
    {
        public Guid SessionId { get; set; }

        public IAccessToken PreviousSession { get; set; }

        public IAccessToken NewSession { get; set; }
    }
}
