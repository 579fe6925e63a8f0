/*
 * Names the setting that changed; the name is fixed at construction, a null argument is stored as
 * is, and it is read-only afterwards.
 */
using System;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
    public class SettingChangedEventArgs : EventArgs
    {
        string _name = string.Empty;
        public SettingChangedEventArgs(string name)
        {
            _name = name;
        }
        public string SettingName
        {
            get
            {
                return _name;
            }
        }
    }
}
