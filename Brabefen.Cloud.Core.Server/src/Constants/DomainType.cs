/*
 * Two domain kinds numbered from one, so a default zero names neither.
 */
namespace Brabefen.Cloud.Core.Server.Constants
{
    public enum DomainType
    {
        DNS = 1,
        NonDNS = 2
    }
}
