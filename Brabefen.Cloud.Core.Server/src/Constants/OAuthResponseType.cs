/*
 * The OAuth response types use lowercase member names, so ToString yields code and token.
 */
namespace Brabefen.Cloud.Core.Server.Constants
{
    public enum OAuthResponseType
    {
        code,
        token
    }
}
