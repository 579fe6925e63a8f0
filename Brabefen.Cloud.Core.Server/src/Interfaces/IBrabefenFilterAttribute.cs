/*
 * A filter attribute contract exposing a single read-only FilterType value.
 */
using System;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
    public interface IBrabefenFilterAttribute
    {
        Type FilterType { get; }
    }
}
