using System;

namespace Brabefen.Cloud.Monitor.DataAccess.Interfaces
{
    /// <summary>
    /// Sets whether or not a Property is ignored by a repository
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class IgnoreAttribute : Attribute
    {
    }
}
