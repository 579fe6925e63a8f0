namespace Melretro.SharePoint.DiagnosticManager.CoreWeb
{
	/// <summary>
	/// Must match the URI under which the collection service publishes its object.
	/// </summary>
	public static class Constants
	{
		//a unique name for the remote object
		public const string CoreWebRemoteURI = "CoreWebRemoteURI";
	}
}
