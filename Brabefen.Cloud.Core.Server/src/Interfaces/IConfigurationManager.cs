/*
 * Reads and saves settings and connection strings by key, and raises events when a setting or the
 * topology changes. Each synchronous method is marked Obsolete in favour of its Task-returning
 * twin, so new code should await the async forms. The save methods return bool.
 */
using System;
using System.Threading.Tasks;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
    public interface IConfigurationManager
    {
        [Obsolete("Please use GetSettingAsync method instead")]
        string GetSetting(string key);

        Task<string> GetSettingAsync(string key);

        [Obsolete("Please use SaveSettingAsync method instead")]
        bool SaveSetting(string key, string value);

        Task<bool> SaveSettingAsync(string key, string value);

        [Obsolete("Please use GetConnectionStringAsync method instead")]
        string GetConnectionString(string key);
        Task<string> GetConnectionStringAsync(string key);

        [Obsolete("Please use SaveConnectionStringAsync method instead")]
        bool SaveConnectionString(string key, string connectionString);

        Task<bool> SaveConnectionStringAsync(string key, string connectionString);

        string EnvironmentProfile { get; }

        event EventHandler<SettingChangedEventArgs> SettingChanged;

        event EventHandler<TopologyChangedEventArgs> TopologyChanged;
    }
}
