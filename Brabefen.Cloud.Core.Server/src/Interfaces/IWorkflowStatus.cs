/*
 * Describes the mutable status of a running job. It holds job identity fields, progress by named
 * milestone, error and warning counts with their last text, a journal and metrics. It also holds
 * two cancellation token and source pairs, one for abort and one for suspend. Callbacks for
 * milestone start and completion are stored as settable delegates of the Compute delegate types.
 */
using System;
using System.Threading;
using Brabefen.Cloud.Core.Server.Interfaces.Compute;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
	public interface IWorkflowStatus
	{
		CancellationToken AbortToken { get; set; }
		CancellationTokenSource AbortTokenSource { get; set; }
		void BeginMilestone(string name, ICoreServiceFactory factory);
		void Dispose();
		void Error(Exception ex);
		int ErrorCount { get; set; }
		Guid JobId { get; set; }
		string JobName { get; set; }
		string JobStatus { get; set; }
		IJobJournal Journal { get; }
		string LastError { get; set; }
		string LastWarning { get; set; }
		string LastWorker { get; set; }
		string Message { get; set; }
		ISupplementalsBase Metrics { get; set; }
		string Milestone { get; set; }
		int MilestoneProgress { get; set; }
		MilestoneCompletedHandler OnMilestoneCompleted { get; set; }
		MilestoneStartedHandler OnMilestoneStarted { get; set; }
		void SetProgress(string name, int progress);
		string StepStatus { get; set; }
		string SubmittedBy { get; set; }
		CancellationToken SuspendToken { get; set; }
		CancellationTokenSource SuspendTokenSource { get; set; }
		bool ShouldExit(bool writeJournal = false);
		string Tenant { get; set; }
		int WaitingBookmarkCount { get; set; }
		string WaitReason { get; set; }
		void Warn(string msg);
		int WarningCount { get; set; }
	}
}
