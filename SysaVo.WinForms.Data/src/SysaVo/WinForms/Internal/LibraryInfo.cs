namespace SysaVo.WinForms.Internal
{
	/// <summary>
	/// Holds one public static string suffix, writable by any code.
	/// </summary>
	internal class LibraryInfo
	{
		public static string VersionSuffix = ".8";
	}
}
