/*
 * Bit flags that combine with OR; for example Create|Query is 2|4 = 6.
 */
using System;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
	[Flags]
	public enum StorageCapabilities
	{
		Unknown = 0,
		Create = 1 << 1,
		Query = 1 << 2,
		Delete = 1 << 3,
		Update = 1 << 4,
		UpdateProperties = 1 << 5,
		Count = 1 << 6
	}
}
