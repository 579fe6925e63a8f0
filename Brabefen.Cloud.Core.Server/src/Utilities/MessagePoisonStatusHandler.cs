/*
 * Callback receiving a single message; it is contravariant in the message type.
 */
namespace Brabefen.Cloud.Core.Server.Utilities
{
	public delegate void MessagePoisonStatusHandler<in T>(T msg);
}
