/*
 * Asynchronous handler type for IRetryPolicy.OnBeforeRetry; it returns a Task.
 */
using System.Threading.Tasks;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
	public delegate Task OnBeforeRetryHandler(object sender, OnBeforeRetryEventArgs args);
}
