namespace SysaVo.WinForms.Internal
{
    /// <summary>
    /// A class that holds the version information.
    /// </summary>
    internal class BuildConstants
    {
        /// <summary>
        /// The current build number.
        /// </summary>
        public static string VersionSuffix = ".8";
    }
}
