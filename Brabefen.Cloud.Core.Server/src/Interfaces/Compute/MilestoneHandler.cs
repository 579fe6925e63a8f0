/*
 * Callback that takes a milestone name and returns a bool to its caller.
 */
namespace Brabefen.Cloud.Core.Server.Interfaces.Compute
{
	public delegate bool MilestoneHandler(string milestone);
}
