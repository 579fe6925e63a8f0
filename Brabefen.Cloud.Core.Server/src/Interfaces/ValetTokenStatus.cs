/*
 * Token states; Available is 1 and is the status IStorageValet looks up by default.
 */
namespace Brabefen.Cloud.Core.Server.Interfaces
{
	public enum ValetTokenStatus
	{
		Unknown = 0,
		Available = 1,
		Error = 4,
		Revoked = 5,
		Expired = 6
	}
}
