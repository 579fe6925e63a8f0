using System;
using Brabefen.Cloud.Core.Server.Storage;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
	/// <summary>
	/// Delegate for attaching storage routing to storage access brokers
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="args"></param>
	public delegate void OnAuthorizeBatchHandler(object sender, OnAuthorizeBatchEventArgs args);
}
