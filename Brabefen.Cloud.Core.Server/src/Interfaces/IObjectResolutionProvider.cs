/*
 * Returns a factory delegate that produces instances of T.
 */
using System;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
    public interface IObjectResolutionProvider
    {
        Func<T> GetResolver<T>();
    }
}
