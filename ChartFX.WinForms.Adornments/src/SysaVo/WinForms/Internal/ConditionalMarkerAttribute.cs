/*
 * An attribute for classes, structs and interfaces whose constructor turns on enabled and strict,
 * while cached starts false and label null. Because the attribute class is marked
 * Conditional("NEVER"), the compiler keeps its uses only where a NEVER symbol is defined.
 */
using System.Diagnostics;
using System;
namespace SysaVo.WinForms.Internal
{
	[System.Diagnostics.Conditional("NEVER")]
	[System.AttributeUsage(AttributeTargets.Interface | AttributeTargets.Struct | AttributeTargets.Class)]
	internal sealed class ConditionalMarkerAttribute : System.Attribute
	{
		/// <summary>
		/// The constructor goes through the setter methods, so the two flags start true before any
		/// named arguments apply.
		/// </summary>
		public ConditionalMarkerAttribute() : base()
		{
			this.SetEnabled(true);
			this.SetStrict(true);
		}
		
		
		[System.Runtime.CompilerServices.SpecialName]
		public bool GetEnabled()
		{
			return this.enabled;
		}
		
		
		[System.Runtime.CompilerServices.SpecialName]
		public void SetEnabled(bool value)
		{
			this.enabled = value;
		}
		
		
		[System.Runtime.CompilerServices.SpecialName]
		public bool GetStrict()
		{
			return this.strict;
		}
		
		
		[System.Runtime.CompilerServices.SpecialName]
		public void SetStrict(bool value)
		{
			this.strict = value;
		}
		
		
		[System.Runtime.CompilerServices.SpecialName]
		public bool GetCached()
		{
			return this.cached;
		}
		
		
		[System.Runtime.CompilerServices.SpecialName]
		public void SetCached(bool value)
		{
			this.cached = value;
		}
		
		
		[System.Runtime.CompilerServices.SpecialName]
		public string GetLabel()
		{
			return this.label;
		}
		
		
		[System.Runtime.CompilerServices.SpecialName]
		public void SetLabel(string value)
		{
			this.label = value;
		}
		
		private bool enabled;
		
		private bool strict;
		
		private bool cached;
		
		private string label;
	}
}
