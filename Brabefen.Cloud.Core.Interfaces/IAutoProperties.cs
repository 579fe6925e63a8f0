using System.Collections.Generic;

namespace Brabefen.Cloud.Core.Interfaces
{
    /// <summary>
    /// A free set of named values carried beside an object's fixed members.
    /// </summary>
    public interface IAutoProperties
    {
        IReadOnlyDictionary<string, object> Properties { get; }

        void AddProperty(string propertyName, object value);

        bool RemoveProperty(string key);
    }
}
