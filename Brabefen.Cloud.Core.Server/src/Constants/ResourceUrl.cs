/*
 * Address patterns for Box, Dropbox and Google Drive; string formatting fills the {0} slot.
 */
namespace Brabefen.Cloud.Core.Server.Constants
{
    public class ResourceUrl
    {
        public const string Box = "https://app.box.com/files/0/f/{0}";
        public const string DropBox = "https://www.dropbox.com/home/{0}";
        public const string Google = "https://drive.google.com/{0}";
    }
}
