/*
 * Callback taking a milestone name; IWorkflowStatus holds one as OnMilestoneCompleted.
 */
namespace Brabefen.Cloud.Core.Server.Interfaces.Compute
{
	public delegate void MilestoneCompletedHandler(string milestone);
}
