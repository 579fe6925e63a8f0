using System;

namespace SysaVo.WinForms.Internal
{
	/// <summary>
	/// Names the prefix under which a type's licence resources are found in its namespace.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
	internal sealed class LicenseResourceAttribute : Attribute
	{
		private readonly string prefix;

		public LicenseResourceAttribute(string prefix)
		{
			this.prefix = prefix;
		}

		public string GetResourcePrefix()
		{
			return prefix;
		}
	}
}
