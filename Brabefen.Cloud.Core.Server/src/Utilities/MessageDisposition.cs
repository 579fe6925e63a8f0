/*
 * Result a handler gives the pump; by number, SkipAbandon (20) lies between the two deletes.
 */
namespace Brabefen.Cloud.Core.Server.Utilities
{
	public enum MessageDisposition
	{
		SuccessDelete = 10,
		ErrorDelete = 30,
		SkipAbandon = 20
	}
}
