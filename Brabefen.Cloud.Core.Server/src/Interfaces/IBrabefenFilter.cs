/*
 * Holds a settable sequence of filter attributes, all of one attribute type T.
 */
using System.Collections.Generic;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
    public interface IBrabefenFilter<T> where T : IBrabefenFilterAttribute
    {
        IEnumerable<T> Attributes { get; set; }
    }
}
