using System;
using System.Diagnostics;

namespace SysaVo.WinForms.Internal
{
	/// <summary>
	/// Design-time attribute holding component flags and a label.
	/// </summary>
	[System.AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct |
		AttributeTargets.Interface)]
	[Conditional("NEVER")]
	sealed class ComponentFlagsAttribute: Attribute
	{
		/// <summary>
		/// Only the enabled and visible flags start true; the locked flag and the label start false
		/// and null.
		/// </summary>
		public ComponentFlagsAttribute()
		{
			// Enabled by default.
			this.byGroups = true;

			// Visible by default.
			this.showDesignerProps = true;
		}

		//--------
		bool byGroups;
		/// <summary>
		/// Gets the enabled flag.
		/// </summary>
		public bool GetEnabled()
		{
			// The enabled flag is stored in the field named byGroups.
			return byGroups;
		}
		/// <summary>
		/// Sets the enabled flag.
		/// </summary>
		public void SetEnabled(bool value)
		{
			byGroups = value;
		}

		//--------
		bool showDesignerProps;
		/// <summary>
		/// Gets the visible flag.
		/// </summary>
		public bool GetVisible()
		{
			// The visible flag is stored in the field named showDesignerProps.
			return showDesignerProps;
		}
		/// <summary>
		/// Sets the visible flag.
		/// </summary>
		public void SetVisible(bool value)
		{
			showDesignerProps = value;
		}

		//--------
		bool showCodeGeneration;
		/// <summary>
		/// Gets the locked flag.
		/// </summary>
		public bool GetLocked()
		{
			// The locked flag is stored in the field named showCodeGeneration.
			return showCodeGeneration;
		}
		/// <summary>
		/// Sets the locked flag.
		/// </summary>
		public void SetLocked(bool value)
		{
			showCodeGeneration = value;
		}

		//--------
		string baseResourceName = null;
		/// <summary>
		/// Gets the label.
		/// </summary>
		public string GetLabel()
		{
			return baseResourceName;
		}
		/// <summary>
		/// Sets the label.
		/// </summary>
		public void SetLabel(string value)
		{
			baseResourceName = value;
		}
	}
}
