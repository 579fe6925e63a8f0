/*
 * Sets how errors are handled and is exposed as IMessagePump.ErrorPolicy. The values step by ten
 * from 10 to 60. LogAndThrow and ThrowOnly are marked obsolete in favour of an event.
 */
using System;

namespace Brabefen.Cloud.Core.Server.Utilities
{
	public enum ErrorPolicy
	{
		LogAndContinue = 10,

        [Obsolete("This behavior is unreliable and varies based on .NET framework level.  Please use the OnExcpetion event instead.")]
		LogAndThrow = 20,

        [Obsolete("This behavior is unreliable and varies based on .NET framework level.  Please use the OnExcpetion event instead.")]
		ThrowOnly = 30,
		LogAndCancelWithLastError = 40,
		LogAndRaiseEvent = 50,
		RaiseEventOnly = 60
	}
}
