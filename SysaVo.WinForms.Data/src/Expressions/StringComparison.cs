using System;
using System.ComponentModel;
using SysaVo.WinForms.Data.Expressions.Internal;
using SysaVo.WinForms.Internal;


namespace SysaVo.WinForms.Data.Expressions
{
	/// <summary>Defines a string-specific comparison operator.</summary>
	/// <remarks>Derived classes can use this intermediate class to implement comparisons of two string
	/// values with or without an additional <see cref="IgnoreCase" /> property.</remarks>
	/// <see cref="BinaryOperation{T, K}" />
	public abstract class StringComparison : BinaryOperation<bool, string>, IPropertyManagerContainer
	{
		#region "State Management"

		/// <summary>A set of property declarations.</summary>
		private static readonly string[] PropertyNames = new string[]
		{
			"IgnoreCase",
		};


		/// <summary>A list of named indicies for array based properties.</summary>
		/// <evaluated setting="1.03" added="1.03">
		/// </evaluated>
		private static class PropertyIndex
		{
			/// <summary>A reference to a string-specific <see cref="IgnoreCase" /> property.</summary>
			/// <evaluated setting="1.03" added="1.03">
			/// </evaluated>
			public const Int32 IgnoreCase = 0;
		}


		/// <summary>Handles managing the state and persistence of the current class instance.</summary>
		/// <evaluated setting="1.03" added="1.03">
		/// </evaluated>
		private PropertyManager Properties = new PropertyManager(StringComparison.PropertyNames, new int[0]);

		/// <exclude />
		PropertyManager.ContainerCollection GetPropertyManagerContainers()
		{
			return null;
		}


		/// <summary>Overrides default behavior and saves property manager state.</summary>
		/// <exclude />
		[CLSCompliant(false)]
		protected override void ResolveNestedProperties(System.IO.BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			// This instance's state is written at the given level and index, and the base class
			// follows at level + 1, index 0. RestorePropertyManagers has to read in the same
			// order.
			this.Properties.SaveState(savedPropertyManagers, level, index);
			base.ResolveNestedProperties(savedPropertyManagers, level+1, 0, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);
			// The flags are combined with OR, so a property set or dirty at either level is
			// reported.
			isAnyPropertySet = isAnyPropertySet || this.Properties.IsAnySet;
			isAnyPropertyDirty = isAnyPropertyDirty || this.Properties.IsAnyDirty;
		}


		/// <summary>Overrides default behavior and restores property manager state.</summary>
		/// <exclude />
		[CLSCompliant(false)]
		protected override void RestorePropertyManagers(System.IO.BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
		{
			this.Properties.RestoreFromState(savedPropertyManagers, level, index);
			base.RestorePropertyManagers(savedPropertyManagers, level+1, 0, reverseOperations);
		}

		/// <summary>Unsets the dirty bit and recursively clears the values within the property manager.</summary>
		/// <exclude />
		protected override void ResetDirty()
		{
			base.ResetDirty();
			this.Properties.ResetDirty();
		}


		/// <summary>Recursively dirties all the property values within the property manager.</summary>
		/// <exclude />
		protected override void MakeSetDirty()
		{
			base.MakeSetDirty();
			this.Properties.MakeSetDirty();
		}
		#endregion


		#region "Persistence"

		/// <summary>Writes the current data using the specified <see cref="IPersistWriter" /> object.</summary>
		/// <param name="writer">An object to save state data to.</param>
		/// <exclude />
		[CLSCompliant(false)]
		protected override void Save(IPersistWriter writer)
		{
			// The order is base, property manager, then IgnoreCase. Load reads in this same
			// sequence.
			base.Save(writer);

			this.Properties.Save(writer);

			PersistableStyle style = writer.Style;
			if(this.Properties.ShouldSerialize(writer, PropertyIndex.IgnoreCase))
				writer.Write("IgnoreCase", this.m_ignoreCase);
		}


		/// <summary>Reads the current data using the specified <see cref="IPersistReader" /> object.</summary>
		/// <param name="reader">An object to load state data from.</param>
		/// <exclude />
		[CLSCompliant(false)]
		protected override void Load(IPersistReader reader)
		{
			base.Load(reader);

			this.Properties.Load(reader);

			PersistableStyle style = reader.Style;
			bool isValueStyle = (style & PersistableStyle.KeepOldValues) == 0;
			// readValue starts false, so when ShouldSerialize skips the entry a value-style load
			// still resets IgnoreCase.
			bool readValue = false;

			if(this.Properties.ShouldSerialize(reader, PropertyIndex.IgnoreCase))
			{
				bool bool_ignoreCase = false;
				readValue = reader.Read("IgnoreCase", ref bool_ignoreCase);
				if(readValue)
					this.m_ignoreCase = this.Properties.Set(bool_ignoreCase, PropertyIndex.IgnoreCase);
			}
			if(isValueStyle && !readValue)
				this.ResetIgnoreCase();
		}


		/// <summary>Returns whether or not less common values should be serialized.</summary>
		/// <returns>Whether or not <see cref="IgnoreCase" /> has been set.</returns>
		/// <evaluated setting="1.02" added="1.02">
		/// </evaluated>
		[System.Reflection.Obfuscation(Exclude=true)]
		private bool ShouldSerializeIgnoreCase()
		{
			// This method is found by name through reflection under the ShouldSerialize
			// convention, so its name has to stay in step with the property.
			return this.Properties.IsSet(PropertyIndex.IgnoreCase);
		}


		/// <summary>Resets <see cref="IgnoreCase" /> to its default value of <see langword="true" />.</summary>
		[HiddenAPI]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetIgnoreCase()
		{
			// The default here, true, must agree with the DefaultValue attribute and with the
			// constructors.
			this.m_ignoreCase = this.Properties.Reset(PropertyIndex.IgnoreCase, true);
		}
		#endregion


		#region Constructors/Destructors
		/// <summary>Constructor.</summary>
		/// <evaluated setting="1.03" added="1.03">
		/// </evaluated>
		public StringComparison() : base()
		{
			// The field starts out false, so this assignment passes the change check and goes
			// through Properties.Set rather than being skipped.
			this.IgnoreCase = true;
		}


		/// <summary>Constructor.</summary>
		/// <param name="field">A reference to the <see cref="DataField" /> to extract the data value from to compare with 
		/// the <paramref name="value" />.</param>
		/// <param name="value">The right hand portion of the comparison that the <paramref name="field" />'s value will be evaluated against.</param>
		/// <evaluated setting="1.03" added="1.03">
		/// </evaluated>
		public StringComparison(StringDataField field, string value) : base(field, value)
		{
			this.IgnoreCase = true;
		}


		/// <summary>Constructor.</summary>
		/// <param name="leftHandOperand">The left hand operand to compare.</param>
		/// <param name="rightHandOperand">And the right hand operand.</param>
		/// <evaluated setting="1.03" added="1.03">
		/// </evaluated>
		public StringComparison(IOperand<string> leftHandOperand, IOperand<string> rightHandOperand) : base(leftHandOperand, rightHandOperand)
		{
			this.IgnoreCase = true;
		}
		#endregion


		/// <summary>Determines whether the comparison's casing is considered.</summary>
		/// <value>When this property is set to <see langword="true" /> the case doesn't matter.
		/// <blockquote class="note"><b>Note:</b> By default this property is <see langword="true" />.</blockquote></value>
		/// <evaluated setting="1.02" added="1.02">
		/// </evaluated>
		[DefaultValue(true)]
		public bool IgnoreCase
		{
			get{ return this.m_ignoreCase; }
			set
			{
				// Assigning the value it already holds does nothing, so it does not mark the
				// property as set.
				if(this.m_ignoreCase != value)
					this.m_ignoreCase = this.Properties.Set(value, PropertyIndex.IgnoreCase);
			}
		}

		/// <summary>A reference to the <see cref="IgnoreCase" /> internal status.</summary>
		/// <seealso cref="IgnoreCase" />
		/// <evaluated>
		/// </evaluated>
		private bool m_ignoreCase;
	}
}
