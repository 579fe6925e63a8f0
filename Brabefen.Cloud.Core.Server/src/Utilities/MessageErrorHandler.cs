/*
 * Error callback receiving the pump instance and its error event arguments.
 */
namespace Brabefen.Cloud.Core.Server.Utilities
{
	public delegate void MessageErrorHandler<T>(IMessagePump<T> instance, MessagePumpErrorEventArgs args) where T : class;
}
