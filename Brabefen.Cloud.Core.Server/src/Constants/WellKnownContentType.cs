/*
 * The standard MIME type string for JSON content.
 */
namespace Brabefen.Cloud.Core.Server.Constants
{
    public class WellKnownContentType
    {
        public const string JSON = "application/json";
    }
}
