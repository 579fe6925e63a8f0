using System;
using System.Runtime.Serialization;
using SysaVo.WinForms.Data.Expressions.Internal;
using SysaVo.WinForms.Internal;


namespace SysaVo.WinForms.Data.Expressions
{
	/// <summary>Implements an operation that returns a value based on a conditional test.</summary>
	/// <remarks>The operation behaves like the ternary operator "TestCondition ? TrueExpression : FalseExpression":
	/// when <see cref="TestCondition" /> evaluates to <see langword="true" /> the value of <see cref="TrueExpression" /> is returned,
	/// otherwise the value of <see cref="FalseExpression" />.</remarks>
	/// <preliminary />
	/// <evaluated setting="1.01" added="1.01">
	/// </evaluated>
	public abstract class Condition<T> : OperationBase, IPropertyManagerContainer, IOperand<T>, IOperand where T : IComparable
	{
		#region "State Management"

		/// <summary>A set of property declarations.</summary>
		private static readonly string[] PropertyNames = new string[]
		{
			"TestCondition",
			"TrueExpression",
			"FalseExpression",
		};


		/// <summary>A list of named indicies for array based properties.</summary>
		/// <evaluated setting="1.03" added="1.03">
		/// </evaluated>
		private static class PropertyIndex
		{
			/// <summary>A reference to the <see cref="TestCondition" /> property.</summary>
			/// <evaluated setting="1.03" added="1.03">
			/// </evaluated>
			public const Int32 TestCondition = 0;
			
			/// <summary>A reference to the <see cref="TrueExpression" /> property.</summary>
			/// <evaluated setting="1.03" added="1.03">
			/// </evaluated>
			public const Int32 TrueExpression = 1;
			
			/// <summary>A reference to the <see cref="FalseExpression" /> property.</summary>
			/// <evaluated setting="1.03" added="1.03">
			/// </evaluated>
			public const Int32 FalseExpression = 2;
		}


		/// <summary>Handles managing the state and persistence of the current class instance.</summary>
		/// <evaluated setting="1.03" added="1.03">
		/// </evaluated>
		private PropertyManager Properties = new PropertyManager(Condition<T>.PropertyNames, new int[]{ 0, 1, 2 });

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
			this.Properties.SaveState(savedPropertyManagers, level, index);
			base.ResolveNestedProperties(savedPropertyManagers, level+1, 0, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);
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
			base.Save(writer);

			this.Properties.Save(writer);

			PersistableStyle style = writer.Style;
			// The children are written in the same order Load reads them back.
			writer.WriteObject("TestCondition", this.TestCondition, null);
			writer.WriteObject("TrueExpression", this.TrueExpression, null);
			writer.WriteObject("FalseExpression", this.FalseExpression, null);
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
			// When the KeepOldValues style flag is clear, a child that is missing or skipped is set to
			// null; otherwise the current child is kept.
			bool isValueStyle = (style & PersistableStyle.KeepOldValues) == 0;
			bool readValue = false;

			if(this.Properties.ShouldSerialize(reader, PropertyIndex.TestCondition))
			{
				IOperand<Boolean> operand_TestCondition;
				operand_TestCondition = (IOperand<Boolean>) reader.ReadObject("TestCondition", this.TestCondition, null, out readValue);
				if(readValue)
					this.TestCondition = operand_TestCondition;
			}
			// A skipped or unread test condition leaves readValue false, so with value style it is
			// cleared.
			if(isValueStyle && !readValue)
				this.TestCondition = null;
			// readValue is reset before each property, so the result of the previous read cannot
			// leak into the next null check.
			readValue = false;
			if(this.Properties.ShouldSerialize(reader, PropertyIndex.TrueExpression))
			{
				IOperand<T> operand_TrueExpression;
				operand_TrueExpression = (IOperand<T>) reader.ReadObject("TrueExpression", this.TrueExpression, null, out readValue);
				if(readValue)
					this.TrueExpression = operand_TrueExpression;
			}
			if(isValueStyle && !readValue)
				this.TrueExpression = null;
			readValue = false;
			if(this.Properties.ShouldSerialize(reader, PropertyIndex.FalseExpression))
			{
				IOperand<T> operand_FalseExpression;
				operand_FalseExpression = (IOperand<T>) reader.ReadObject("FalseExpression", this.FalseExpression, null, out readValue);
				if(readValue)
					this.FalseExpression = operand_FalseExpression;
			}
			if(isValueStyle && !readValue)
				this.FalseExpression = null;
		}
		#endregion


		/// <summary>Gets or sets the test portion of the conditional operation.</summary>
		/// <value>When this operation evaluates against a specific potential data value, if the <b>TestCondition</b> is <see langword="true" />, the 
		/// return value will be provided by the <see cref="TrueExpression" /> member.  If this member is false, the return value will be supplied
		/// by the <see cref="FalseExpression" /> member.</value>
		/// <evaluated setting="1.01" added="1.01">
		/// </evaluated>
		public IOperand<bool> TestCondition
		{
			get{ return this.m_testCondition; }
			set
			{
				this.m_testCondition = value;
				// Only a non-null child is reparented. Assigning null, or a replacement, does not
				// clear the Parent of the child that was there before.
				if(this.m_testCondition!=null)
					this.m_testCondition.Parent = this;
			}
		}


		/// <summary>Gets or sets the return value to use when the test evaluates to <see langword="true" />.</summary>
		/// <evaluated setting="1.01" added="1.01">
		/// </evaluated>
		public IOperand<T> TrueExpression
		{
			get{ return this.m_trueExpression; }
			set
			{
				this.m_trueExpression = value;
				if(this.m_trueExpression!=null)
					this.m_trueExpression.Parent = this;
			}
		}


		/// <summary>Gets or sets the return value to use when the test evaluates to <see langword="false" />.</summary>
		/// <evaluated setting="1.01" added="1.01">
		/// </evaluated>
		public IOperand<T> FalseExpression
		{
			get{ return this.m_falseExpression; }
			set
			{
				this.m_falseExpression = value;
				if(this.m_falseExpression!=null)
					this.m_falseExpression.Parent = this;
			}
		}
		


		#region Constructors/Destructors

		/// <summary>Constructor.</summary>
		/// <evaluated setting="1.01" added="1.01">
		/// </evaluated>
		protected Condition() : base()
		{
		}
		#endregion


		#region IDetailSource Implementation

		/// <summary>Gets the unqiue identifier for this condition type.</summary>
		/// <value>This value is the <see cref="OperationBase.Condition" /> value.</value>
		/// <evaluated setting="1.02" added="1.02">
		/// </evaluated>
		public override string ID
		{
			get{ return OperationBase.Condition; }
		}

		#endregion


		/// <summary>Gets the children of this condition type.</summary>
		/// <value>An array of all the child <see cref="TestCondition" />, <see cref="TrueExpression" />, and <see cref="FalseExpression" />
		/// members.</value>
		/// <evaluated setting="1.02" added="1.02">
		/// </evaluated>
		public override IOperand[] Children
		{
			// Slots that have not been set appear as null entries, and the array always has three
			// elements in this order.
			get{ return new IOperand[]{ this.TestCondition, this.TrueExpression, this.FalseExpression }; }
		}


		/// <summary>Implements a formatter-pattern approach to returning the child operation definition.</summary>
		/// <param name="formatter">The formatter to apply to this element.</param>
		/// <returns>Whatever the formatter returns for this element.</returns>
		/// <evaluated setting="1.01" added="1.01">
		/// </evaluated>
		public override TFormat Format<TFormat>(IFormatter<TFormat> formatter)
		{
			return formatter.Format<T>(this);
		}


		/// <summary>Gets the child operation returns for use within a boxed container.</summary>
		/// <param name="dataRow">A specific data row to use to compute the data element.</param>
		/// <returns>A boxed (value type) IComparable type-cast value.</returns>
		/// <evaluated setting="1.02" added="1.02">
		/// </evaluated>
		public override IComparable GetValue(Object dataRow)
		{
			// The typed result is boxed as IComparable, which the constraint on T allows.
			return GetTypedValue(dataRow);
		}


		/// <summary>Compliments AddChild by removing a child that was previously added to the one of the child objects.</summary>
		/// <param name="child">The child object to remove that was previously added.</param>
		/// <evaluated setting="1.02" added="1.02">
		/// </evaluated>
		public override void RemoveChild(IOperand child)
		{
			// child must not be null, because Equals is called on it. The field is cleared
			// directly, so the removed child keeps its Parent, and only the first slot that
			// matches is cleared.
			if(child.Equals(this.m_testCondition))
				this.m_testCondition = null;
			else if(child.Equals(this.m_trueExpression))
				this.m_trueExpression = null;
			else if(child.Equals(this.m_falseExpression))
				this.m_falseExpression = null;
		}

		
		/// <summary>Adds an arbitrary child to the current object instance.</summary>
		/// <param name="child">The code-element child object to add to the current instance.  After the function returns, the
		/// parent of the objet will also equal the current object.</param>
		/// <evaluated setting="1.02" added="1.02">
		/// </evaluated>
		public override void AddChild(IOperand child)
		{
			// Slots are filled in the order test, true, false. Once all three are occupied the
			// child is silently ignored, and a child of the wrong type for its slot throws an
			// InvalidCastException.
			if(this.m_testCondition==null)
				this.TestCondition = (IOperand<Boolean>) child;
			else if(this.m_trueExpression==null)
				this.TrueExpression = (IOperand<T>) child;
			else if(this.m_falseExpression==null)
				this.FalseExpression = (IOperand<T>) child;
		}


		/// <summary>Replaces one arbitrary child with another as part of the current object's members.</summary>
		/// <param name="oldChild">The child object to replace.</param>
		/// <param name="newChild">The child object to replace the <paramref name="oldChild" /> parameter.</param>
		/// <evaluated setting="1.02" added="1.02">
		/// </evaluated>
		public override void ReplaceChild(IOperand oldChild, IOperand newChild)
		{
			// oldChild must not be null. The replacement goes through the setter so that newChild
			// gets this as its Parent.
			if(oldChild.Equals(this.m_testCondition))
				this.TestCondition = (IOperand<bool>) newChild;
			else if(oldChild.Equals(this.m_trueExpression))
				this.TrueExpression = (IOperand<T>) newChild;
			else if(oldChild.Equals(this.m_falseExpression))
				this.FalseExpression = (IOperand<T>) newChild;
		}


		#region "Object Builder Support"
		/// <summary>Registers the current condition class instance for use by the <see cref="OperationBuilder" />.</summary>
		/// <evaluated setting="1.02" added="1.02">
		/// </evaluated>
		protected sealed override void RegisterBuilder()
		{
			// Registration is skipped when there is no ID, because the builder registers by ID.
			if(String.IsNullOrEmpty(this.ID))
				return;
			OperationBuilder.RegisterBuilder(this.ID, typeof(bool), typeof(T), this.GetType());
		}
		#endregion


		/// <summary>Gets the value of the conditional operation using strongly typed values.</summary>
		/// <param name="dataRow">A specific data row to use to compute the data element.</param>
		/// <returns>The value that the <see cref="TrueExpression" /> returns if <see cref="TestCondition" /> is <see langword="true" />
		/// or the return value of this function for the <see cref="FalseExpression" /> if <see cref="TestCondition" /> is <see langword="false" />.</returns>
		/// <evaluated setting="1.02" added="1.02">
		/// </evaluated>
		public T GetTypedValue(Object dataRow)
		{
			// Only the branch that is chosen gets evaluated. TestCondition and that branch must be
			// set, or this throws a NullReferenceException.
			if(this.TestCondition.GetTypedValue(dataRow))
				return this.TrueExpression.GetTypedValue(dataRow);
			return this.FalseExpression.GetTypedValue(dataRow);
		}


		#region Member Variables

		/// <summary>A reference to the test operation's internal expression.</summary>
		/// <evaluated />
		private IOperand<bool> m_testCondition;

		/// <summary>A reference to the test operation's internal true expression.</summary>
		/// <evaluated />
		private IOperand<T> m_trueExpression;

		/// <summary>A reference to the test operation's internal false expression.</summary>
		/// <evaluated />
		private IOperand<T> m_falseExpression;
		#endregion
	}
}
