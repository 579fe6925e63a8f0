/*
 * Defines a one-operand expression node and three boolean operations on it.
 * UnaryOperation<TOutput, TInput> keeps a single IOperand<TInput> child and, when that child is
 * assigned through the Operand property, sets itself as the child's Parent. Evaluation is
 * delegated to the subclass's GetTypedValue. Child editing, Save/Load and the nested
 * property-state walk follow the same pattern as the two-operand node but use one slot at
 * PropertyIndex.Operand. Not negates its operand, while BooleanIsNull and BooleanIsNotNull test
 * the operand's untyped value for null.
 */
using System;
using System.IO;

using SysaVo.WinForms.Data;
using SysaVo.WinForms.Data.Internal;
using SysaVo.WinForms.Internal;

namespace SysaVo.WinForms.Data.Expressions
{
	public abstract class UnaryOperation<TOutput, TInput> : OperationBase, IOperand<TOutput>, IPropertyManagerContainer
		where TOutput : IComparable
		where TInput : IComparable
	{
		#region PropertyIndex
		private static class PropertyIndex
		{
			public const int Operand=0;
		}
		#endregion

		private static readonly string[] PropertyNames=new string[] { "Operand" };
		private IOperand<TInput> m_operand;

		public UnaryOperation()
		{
		}

		/// <summary>
		/// Wraps the field's leaf operand; the cast throws InvalidCastException if the leaf is not
		/// an IOperand&lt;TInput&gt;.
		/// </summary>
		protected UnaryOperation(DataField field)
		{
			Operand = (IOperand<TInput>)field.CreateLeafOperand();
		}

		public UnaryOperation(IOperand<TInput> operand)
		{
			Operand=operand;
		}
	
		/// <summary>
		/// Skipped for a null or empty ID; otherwise keyed by ID, input type and output type like
		/// the two-operand node.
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

		public IOperand<TInput> Operand
		{
			get
			{
				return m_operand;
			}
			// Only assignments through this setter make the child point back to this node; null
			// empties the slot.
			set
			{
				m_operand=value;

				if (m_operand!=null)
					m_operand.Parent=this;
			}
		}

		public override IOperand[] Children
		{
			get
			{
				return new IOperand[] { Operand };
			}
		}

		public override IComparable GetValue(object dataRow)
		{
			return GetTypedValue(dataRow);
		}

		public abstract TOutput GetTypedValue(object dataRow);

		/// <summary>
		/// Writes the field directly, so the removed child's Parent is left unchanged.
		/// </summary>
		public override void RemoveChild(IOperand child)
		{
			if (child.Equals(m_operand))
				m_operand=null;
		}

		/// <summary>
		/// Takes a child only while the slot is empty; any later child is ignored.
		/// </summary>
		public override void AddChild(IOperand child)
		{
			if (m_operand==null)
				Operand=(IOperand<TInput>) child;
		}

		public override void ReplaceChild(IOperand oldChild, IOperand newChild)
		{
			if (oldChild.Equals(m_operand))
				Operand=(IOperand<TInput>) newChild;
		}

		/// <summary>
		/// Saves this node's state at (level, index) before the base walks the child at level+1,
		/// index 0, then folds this node's set and dirty flags into the results.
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
		
		[CLSCompliant(false)]
		protected override void Save(IPersistWriter writer)
		{
			base.Save(writer);

			Properties.Save(writer);

			var styleProvider=writer.Style;

			writer.WriteObject("Operand", Operand, null);
		}

		[CLSCompliant(false)]
		protected override void Load(IPersistReader reader)
		{
			base.Load(reader);

			Properties.Load(reader);

			var styleProvider=reader.Style;
			// Without the KeepOldValues style bit, an Operand missing from the stream is reset to null.
			bool loadDefaults=((int) styleProvider & (int) PersistableStyle.KeepOldValues)==0;
			// Stays false when ShouldSerialize skips Operand, so that case also falls under the
			// reset below.
			bool hasValue=false;

			// Operand
			if (Properties.ShouldSerialize(reader, PropertyIndex.Operand))
			{
				IOperand<TInput> value=(IOperand<TInput>) reader.ReadObject("Operand", Operand, null, out hasValue);

				if (hasValue)
					Operand=value;
			}

			if (loadDefaults && !hasValue)
				Operand=null;
		}

		/// <summary>
		/// A single slot at index 0, matching PropertyIndex.Operand.
		/// </summary>
		private PropertyManager Properties=new PropertyManager(PropertyNames, new int[1]);
	}

	public sealed class Not : UnaryOperation<bool, bool>
	{
		public Not()
		{
		}

		public Not(IOperand<bool> operand) : base(operand)
		{
		}

		public override string ID
		{
			// Name of the operation in metadata
			get { return OperationBase.Not; }
		}

		public override bool GetTypedValue(object dataRow)
		{
			return !Operand.GetTypedValue(dataRow);
		}
	}

	public sealed class BooleanIsNull : UnaryOperation<bool, bool>
	{
		public BooleanIsNull()
		{
		}

		public BooleanIsNull(BooleanDataField field) : base(field)
		{
		}

		public BooleanIsNull(IOperand<bool> operand) : base(operand)
		{
		}

		public override string ID
		{
			// Name of the operation in metadata
			get { return OperationBase.IsNull; }
		}

		/// <summary>
		/// Uses the untyped GetValue because a bool from GetTypedValue can never be null; the
		/// result is true only when the operand yields null.
		/// </summary>
		public override bool GetTypedValue(object dataRow)
		{
			return Operand.GetValue(dataRow)==null;
		}
	}

	public sealed class BooleanIsNotNull : UnaryOperation<bool, bool>
	{
		public BooleanIsNotNull()
		{
		}

		public BooleanIsNotNull(BooleanDataField field) : base(field)
		{
		}

		public BooleanIsNotNull(IOperand<bool> operand) : base(operand)
		{
		}

		public override string ID
		{
			// Name of the operation in metadata
			get { return OperationBase.IsNotNull; }
		}

		/// <summary>
		/// The inverse of BooleanIsNull: true for any non-null operand value, whether that value is
		/// true or false.
		/// </summary>
		public override bool GetTypedValue(object dataRow)
		{
			return Operand.GetValue(dataRow)!=null;
		}
	}
}
