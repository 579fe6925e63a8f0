/*
 * Six HTTP verbs numbered from zero, so reordering them changes their numeric values.
 */
namespace Brabefen.Cloud.Core.Server.Constants
{
    public enum HttpRequestMethod
    {
        DELETE,
        GET,
        HEAD,
        OPTIONS,
        POST,
        PUT
    }
}
