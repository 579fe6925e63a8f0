/*
 * Names the role whose topology changed; it is set once in the constructor, a null is stored
 * unchanged, and it is exposed read-only as RoleName.
 */
using System;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
    public class TopologyChangedEventArgs : EventArgs
    {
        string _name = string.Empty;
        public TopologyChangedEventArgs(string name)
        {
            _name = name;
        }
        public string RoleName
        {
            get
            {
                return _name;
            }
        }
    }
}
