/*
 * Callback taking a milestone name; IWorkflowStatus holds one as OnMilestoneStarted.
 */
namespace Brabefen.Cloud.Core.Server.Interfaces.Compute
{
	public delegate void MilestoneStartedHandler(string milestone);
}
