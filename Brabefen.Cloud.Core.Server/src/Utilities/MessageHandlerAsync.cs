using System.Threading.Tasks;

namespace Brabefen.Cloud.Core.Server.Utilities
{
	/// <summary>
	/// Delegate to handle messages in the queue.
	/// </summary>
	/// <typeparam name="T">Type of message of the message pump.</typeparam>
	/// <param name="msg">Message from the queue.</param>
	/// <returns>Message Disposition to inform message pump</returns>
	public delegate Task<MessageDisposition> MessageHandlerAsync<in T>(T msg);
}
