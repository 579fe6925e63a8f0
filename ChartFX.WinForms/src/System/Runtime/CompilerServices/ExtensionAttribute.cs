namespace System.Runtime.CompilerServices
{
	/// <summary>
	/// Enables extension methods on older framework versions.
	/// </summary>
	internal class ExtensionAttribute : Attribute
	{
		/// <summary>
		/// Lets the compiler mark extension methods when building against older framework versions.
		/// </summary>
		public ExtensionAttribute()
		{
		}
	}
}
