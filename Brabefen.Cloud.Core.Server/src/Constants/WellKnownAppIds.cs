/*
 * Fixed Guid of the core app, created once when the type initializes.
 */
using System;

namespace Brabefen.Cloud.Core.Server.Constants
{
    public class WellKnownAppIds
    {
        public static readonly Guid Core = new Guid("650B496F-7137-4B52-B170-3394CF43D40F");
    }
}
