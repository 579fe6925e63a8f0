/*
 * Defines a two-operand node for an expression tree and four boolean operations built on it.
 * BinaryOperation<TOutput, TInput> holds a left and a right operand typed by TInput. Setting
 * either one through its property makes this node the operand's Parent. Evaluation is left to the
 * concrete subclass's GetTypedValue, which GetValue returns boxed as IComparable. Child editing,
 * Save/Load and the nested property-state walk all work on these two slots plus a PropertyManager
 * indexed by PropertyIndex. And, Or, BooleanEqual and BooleanNotEqual each supply an ID for
 * builder registration and combine the two evaluated bool operands.
 */
using System;
using System.IO;

using SysaVo.WinForms.Data;
using SysaVo.WinForms.Data.Internal;
using SysaVo.WinForms.Internal;

namespace SysaVo.WinForms.Data.Expressions
{
	/// <summary>
	/// Both operands must be IOperand&lt;TInput&gt;, while TOutput is what the node reports, so an
	/// operation can read one input type and yield another.
	/// </summary>
	public abstract class BinaryOperation<TOutput, TInput> : OperationBase, IOperand<TOutput>, IPropertyManagerContainer, IBinaryOperation
		where TOutput : IComparable
		where TInput : IComparable
	{
		#region PropertyIndex
		/// <summary>
		/// Slot numbers passed to Properties.ShouldSerialize; they must match the order of
		/// PropertyNames and the index array given to the PropertyManager at the bottom of the
		/// class.
		/// </summary>
		private static class PropertyIndex
		{
			public const int LeftHandOperand=0;
			public const int RightHandOperand=1;
		}
		#endregion

		private static readonly string[] PropertyNames=new string[] {"LeftHandOperand", "RightHandOperand"};
		private IOperand<TInput> m_leftHandOperand;
		private IOperand<TInput> m_rightHandOperand;

		public BinaryOperation()
		{
		}
		
		/// <summary>
		/// Builds a field-against-constant node: the first leaf, which reads the field, lands in
		/// LeftHandOperand and the second, holding value, in RightHandOperand, because AddChild
		/// fills the left slot first. Each leaf must be an IOperand&lt;TInput&gt; or the cast in
		/// AddChild throws InvalidCastException.
		/// </summary>
		protected BinaryOperation(DataField field, TInput value)
		{
			AddChild(field.CreateLeafOperand());
			AddChild(field.CreateLeafOperand(value));
		}

		public BinaryOperation(IOperand<TInput> leftHandOperand, IOperand<TInput> rightHandOperand)
		{
			LeftHandOperand=leftHandOperand;
			RightHandOperand=rightHandOperand;
		}

		/// <summary>
		/// Registers the concrete type under its ID together with the input and output types; a
		/// null or empty ID skips registration.
		/// </summary>
		protected sealed override void RegisterBuilder()
		{
			if (ID!=null && ID.Length>0)
				SysaVo.WinForms.Data.Expressions.Internal.OperationBuilder.RegisterBuilder(
					ID, typeof(TInput), typeof(TOutput), GetType());
		}

		private SysaVo.WinForms.Internal.PropertyManager.ContainerCollection GetPropertyManagerContainers()
		{
			return null;
		}

		public IOperand<TInput> LeftHandOperand
		{
			get
			{
				return m_leftHandOperand;
			}
			// Assigning through this setter is what links the child back to this node; assigning
			// null empties the slot but leaves the old child's Parent as it was.
			set
			{
				m_leftHandOperand=value;

				if (m_leftHandOperand!=null)
					m_leftHandOperand.Parent=this;
			}
		}

		public IOperand<TInput> RightHandOperand
		{
			get
			{
				return m_rightHandOperand;
			}
			set
			{
				m_rightHandOperand=value;

				if (m_rightHandOperand!=null)
					m_rightHandOperand.Parent=this;
			}
		}
		
		public override IComparable GetValue(object dataRow)
		{
			return GetTypedValue(dataRow);
		}

		public abstract TOutput GetTypedValue(object dataRow);

		/// <summary>
		/// Clears only the first matching slot, so if the same operand sits on both sides only the
		/// left one is removed. The field is written directly, so the removed child's Parent is not
		/// reset, and a null child throws NullReferenceException at Equals.
		/// </summary>
		public override void RemoveChild(IOperand child)
		{
			if (child.Equals(m_leftHandOperand))
			{
				m_leftHandOperand=null;
				return;
			}
			
			if (child.Equals(m_rightHandOperand))
			{
				m_rightHandOperand=null;
			}
		}

		/// <summary>
		/// Fills left first, then right; once both are set, further children are ignored. The cast
		/// throws InvalidCastException for an operand not typed to TInput.
		/// </summary>
		public override void AddChild(IOperand child)
		{
			if (m_leftHandOperand==null)
			{
				LeftHandOperand=(IOperand<TInput>) child;
				return;
			}

			if (m_rightHandOperand==null)
			{
				RightHandOperand=(IOperand<TInput>) child;
				return;
			}
		}
	
		/// <summary>
		/// Goes through the property setters, so newChild gets this node as Parent; an oldChild
		/// matching neither slot leaves the node unchanged.
		/// </summary>
		public override void ReplaceChild(IOperand oldChild, IOperand newChild)
		{
			if (oldChild.Equals(m_leftHandOperand))
			{
				LeftHandOperand=(IOperand<TInput>) newChild;
				return;
			}

			if (oldChild.Equals(m_rightHandOperand))
			{
				RightHandOperand=(IOperand<TInput>) newChild;
			}
		}
	
		/// <summary>
		/// Builds a new two-element array on each call, with null in any empty slot.
		/// </summary>
		public override IOperand[] Children
		{
			get
			{
				return new IOperand[] { LeftHandOperand, RightHandOperand };
			}
		}

		/// <summary>
		/// Stores this node's property state at (level, index), then lets the base walk the
		/// children one level deeper starting at index 0. The returned flags are OR'ed with this
		/// node's own set and dirty state, so the caller learns whether anything in the subtree was
		/// set or changed.
		/// </summary>
		[CLSCompliant(false)]
		protected override void ResolveNestedProperties(BinaryWriter savedPropertyManagers,
						int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			Properties.SaveState(savedPropertyManagers, level, index);

			base.ResolveNestedProperties(savedPropertyManagers, level+1, 0, reverseOperations,
									out isAnyPropertySet, out isAnyPropertyDirty);

			isAnyPropertySet=isAnyPropertySet | Properties.IsAnySet;
			isAnyPropertyDirty=isAnyPropertyDirty | Properties.IsAnyDirty;
		}

		/// <summary>
		/// Reads state back using the same level and index steps as ResolveNestedProperties, so the
		/// two stay paired for the same tree shape.
		/// </summary>
		[CLSCompliant(false)]
		protected override void RestorePropertyManagers(BinaryReader savedPropertyManagers,
															int level, int index, bool reverseOperations)
		{
			Properties.RestoreFromState(savedPropertyManagers, level, index);

			base.RestorePropertyManagers(savedPropertyManagers, level+1, 0, reverseOperations);
		}

		protected override void ResetDirty()
		{
			base.ResetDirty();
			Properties.ResetDirty();
		}

		protected override void MakeSetDirty()
		{
			base.MakeSetDirty();
			Properties.MakeSetDirty();
		}
		
		/// <summary>
		/// Writes base data, then the property-manager data, then both operands by name, the same
		/// order in which Load reads them.
		/// </summary>
		[CLSCompliant(false)]
		protected override void Save(IPersistWriter writer)
		{
			base.Save(writer);

			Properties.Save(writer);

			var styleProvider=writer.Style;

			writer.WriteObject("LeftHandOperand", LeftHandOperand, null);
			writer.WriteObject("RightHandOperand", RightHandOperand, null);
		}

		[CLSCompliant(false)]
		protected override void Load(IPersistReader reader)
		{
			base.Load(reader);

			Properties.Load(reader);

			var styleProvider=reader.Style;
			// When the reader's style lacks the KeepOldValues bit, an operand absent from the stream
			// resets to null instead of keeping its current value.
			bool loadDefaults=((int) styleProvider & (int) PersistableStyle.KeepOldValues)==0;
			bool hasValue=false;

			// LeftHandOperand
			if (Properties.ShouldSerialize(reader, PropertyIndex.LeftHandOperand))
			{
				IOperand<TInput> value=(IOperand<TInput>) reader.ReadObject("LeftHandOperand", LeftHandOperand, null, out hasValue);

				if (hasValue)
					LeftHandOperand=value;
			}

			if (loadDefaults && !hasValue)
				LeftHandOperand=null;

			// Reset so the right operand's outcome does not inherit the left one's. When
			// ShouldSerialize skips a slot, hasValue stays false, so without KeepOldValues that
			// slot becomes null too.
			hasValue=false;

			// RightHandOperand
			if (Properties.ShouldSerialize(reader, PropertyIndex.RightHandOperand))
			{
				IOperand<TInput> value=(IOperand<TInput>) reader.ReadObject("RightHandOperand", RightHandOperand, null, out hasValue);

				if (hasValue)
					RightHandOperand=value;
			}

			if (loadDefaults && !hasValue)
				RightHandOperand=null;
		}

		#region IBinaryOperation Members

		/// <summary>
		/// The non-generic setters use 'as', so an operand of the wrong type empties the slot
		/// instead of throwing, unlike AddChild and ReplaceChild.
		/// </summary>
		IOperand IBinaryOperation.LeftHandOperand
		{
			get { return LeftHandOperand; }
			set	{ LeftHandOperand = value as IOperand<TInput>; }
		}

		IOperand IBinaryOperation.RightHandOperand
		{
			get { return RightHandOperand; }
			set	{ RightHandOperand = value as IOperand<TInput>; }
		}

		Type IBinaryOperation.InputType { get { return typeof(TInput); } }
		Type IBinaryOperation.OutputType { get { return typeof(TOutput); } }

		#endregion

		/// <summary>
		/// Two property slots, indexed 0 and 1 to match PropertyIndex.
		/// </summary>
		private PropertyManager Properties=new PropertyManager(PropertyNames, new int[] { 0, 1 } );
	}

	public sealed class And : BinaryOperation<bool, bool>
	{
		public And()
		{
		}

		public And(IOperand<bool> leftHandOPerand, IOperand<bool> rightHandOperand) : base(leftHandOPerand, rightHandOperand)
		{
		}

		public override string ID
		{
			// Name of the operation in metadata
			get { return OperationBase.And; }
		}

		/// <summary>
		/// Uses &amp;&amp;, so RightHandOperand is not evaluated when the left side is false.
		/// </summary>
		public override bool GetTypedValue(object dataRow)
		{
			return LeftHandOperand.GetTypedValue(dataRow) && RightHandOperand.GetTypedValue(dataRow);
		}
	}

	public sealed class Or : BinaryOperation<bool, bool>
	{
		public Or()
		{
		}

		public Or(IOperand<bool> leftHandOPerand, IOperand<bool> rightHandOperand) : base(leftHandOPerand, rightHandOperand)
		{
		}

		public override string ID
		{
			// Name of the operation in metadata
			get { return OperationBase.Or; }
		}

		/// <summary>
		/// Uses ||, so RightHandOperand is not evaluated when the left side is true.
		/// </summary>
		public override bool GetTypedValue(object dataRow)
		{
			return LeftHandOperand.GetTypedValue(dataRow) || RightHandOperand.GetTypedValue(dataRow);
		}
	}

	public sealed class BooleanEqual : BinaryOperation<bool, bool>
	{
		public BooleanEqual()
		{
		}

		public BooleanEqual(BooleanDataField field, bool value) : base(field, value)
		{
		}

		public BooleanEqual(IOperand<bool> leftHandOPerand, IOperand<bool> rightHandOperand) : base(leftHandOPerand, rightHandOperand)
		{
		}

		public override string ID
		{
			// Name of the operation in metadata
			get { return OperationBase.Equal; }
		}

		/// <summary>
		/// True when both sides agree, e.g. false and false give true.
		/// </summary>
		public override bool GetTypedValue(object dataRow)
		{
			return LeftHandOperand.GetTypedValue(dataRow) == RightHandOperand.GetTypedValue(dataRow);
		}
	}

	public sealed class BooleanNotEqual : BinaryOperation<bool, bool>
	{
		public BooleanNotEqual()
		{
		}

		public BooleanNotEqual(BooleanDataField field, bool value) : base(field, value)
		{
		}

		public BooleanNotEqual(IOperand<bool> leftHandOPerand, IOperand<bool> rightHandOperand) : base(leftHandOPerand, rightHandOperand)
		{
		}

		public override string ID
		{
			// Name of the operation in metadata
			get { return OperationBase.NotEqual; }
		}

		/// <summary>
		/// Acts as exclusive or: true only when the two operands differ, e.g. true and false give
		/// true.
		/// </summary>
		public override bool GetTypedValue(object dataRow)
		{
			return LeftHandOperand.GetTypedValue(dataRow) != RightHandOperand.GetTypedValue(dataRow);
		}
	}
}
