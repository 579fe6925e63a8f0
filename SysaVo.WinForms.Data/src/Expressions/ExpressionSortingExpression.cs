/*
 * Sorting expressions turn a data row, or a single field value, into an IComparable sort key.
 * TreeSortingExpressionBase holds an untyped operand tree and persists it through a
 * PropertyManager in the same way as the filter condition. Its save, load and snapshot steps are
 * protected virtual methods reached through explicit interface members. TreeSortingExpression
 * evaluates the tree against a whole row, while TreeDataFieldSortingExpression evaluates it
 * against one value with a one-field collection. The two delegate classes forward evaluation to
 * caller-supplied delegates.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using SysaVo.WinForms;
using SysaVo.WinForms.Internal;

namespace SysaVo.WinForms.Data.Expressions
{
	public abstract class TreeSortingExpressionBase : IPersistable, IPropertyManagerContainer
	{
		static private class PropertyIndex 
		{
			public const int Tree = 0;
		}
		static private readonly string[] PropertyNames = new string[] { "Tree" };

		private PropertyManager Properties = new PropertyManager(PropertyNames, new int[] { 0 });

		#region Tree

		public IOperand Tree { get; set; }
		#endregion



		// -------------------------
		// IPropertyManagerContainer
		// -------------------------
		#region IPropertyManagerContainer impl

		#region GetPropertyManagerContainers
		PropertyManager.ContainerCollection GetPropertyManagerContainers()
		{
			return null;
		}
		#endregion

		#region ResolveNestedProperties
		/// <summary>
		/// The explicit interface members call these protected virtual methods, so a subclass
		/// override also changes behaviour for callers going through IPropertyManagerContainer.
		/// </summary>
		[CLSCompliant(false)]
		protected virtual void ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			Properties.SaveState(savedPropertyManagers, level, index);

			isAnyPropertySet = Properties.IsAnySet;
			isAnyPropertyDirty = Properties.IsAnyDirty;
		}
		void IPropertyManagerContainer.ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			ResolveNestedProperties(savedPropertyManagers, level, index, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);
		}
		#endregion

		#region RestorePropertyManagers
		[CLSCompliant(false)]
		protected virtual void RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
		{
			Properties.RestoreFromState(savedPropertyManagers, level, index);
		}
		void IPropertyManagerContainer.RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
		{
			RestorePropertyManagers(savedPropertyManagers, level, index, reverseOperations);
		}
		#endregion

		#region ResetDirty
		protected virtual void ResetDirty()
		{
			Properties.ResetDirty();
		}
		void IPropertyManagerContainer.ResetDirty()
		{
			ResetDirty();
		}
		#endregion

		#region MakeSetDirty
		protected virtual void MakeSetDirty()
		{
			Properties.MakeSetDirty();
		}
		void IPropertyManagerContainer.MakeSetDirty()
		{
			MakeSetDirty();
		}
		#endregion


		#endregion


		// -------------
		// IPersistable
		// -------------
		#region IPersistable impl

		#region Save
		void IPersistable.Save(IPersistWriter writer)
		{
			Save(writer);
		}

		/// <summary>
		/// An override that writes extra data needs a matching Load override that reads it back in
		/// the same position.
		/// </summary>
		[CLSCompliant(false)]
		protected virtual void Save(IPersistWriter writer)
		{
			Properties.Save(writer);

			{
				PersistableStyle style = writer.Style;

				writer.WriteObject(PropertyNames[(int)PropertyIndex.Tree], this.Tree, null);

			}

		}
		#endregion

		#region Load
		void IPersistable.Load(IPersistReader reader)
		{
			Load(reader);
		}
		[CLSCompliant(false)]
		protected virtual void Load(IPersistReader reader)
		{
			Properties.Load(reader);

			{
				PersistableStyle style = reader.Style;

				// The load rule matches the filter condition: without KeepOldValues, an
				// unread Tree falls back to null.
				bool isResetNeeded = (style & PersistableStyle.KeepOldValues) == 0;
				bool isReaded = false;

				if (Properties.ShouldSerialize(reader, 0))
				{
					IOperand value = (IOperand)reader.ReadObject(PropertyNames[(int)PropertyIndex.Tree], this.Tree, null, out isReaded);
					if (isReaded) this.Tree = value;

				}

				if (isResetNeeded && !isReaded) this.Tree = null;

			}

		}
		#endregion


		#endregion

	}


	public class TreeSortingExpression : TreeSortingExpressionBase, ISortingExpression
	{
		#region ISortingExpression Members

		System.IComparable ISortingExpression.Evaluate(object dataRow, DataFieldCollection dataFields)
		{
			// Without a tree every row gets the same key, the boxed integer 0, so all rows compare
			// equal and none is ordered before another.
			if (Tree == null)
			{
				return 0;
			}
			Tree.UpdateDataFields(dataFields);
			// Whatever the tree returns must implement IComparable, or the cast throws
			// InvalidCastException. A null result passes through the cast as null.
			return (System.IComparable)Tree.GetValue(dataRow);
		}
		#endregion
	}


	public class TreeDataFieldSortingExpression : TreeSortingExpressionBase, IDataFieldSortingExpression
	{
		#region IDataFieldSortingExpression Members

		System.IComparable IDataFieldSortingExpression.Evaluate(object value, DataField dataField)
		{
			// Same rule as the row-based version: with no tree, every value gets key 0.
			if (Tree == null)
			{
				return 0;
			}
			// A fresh collection holding only dataField is built on each call, so the tree
			// resolves its field references against that one field.
			DataFieldCollection fields = new DataFieldCollection();
			fields.Add(dataField);
			Tree.UpdateDataFields(fields);
			// The field value is passed where TreeSortingExpression passes the row.
			return (System.IComparable)Tree.GetValue(value);
		}
		#endregion
	}
	
	
	
	
	
	
	
	
	/// <summary>
	/// Keys come from Delegate alone; the class keeps no persisted state.
	/// </summary>
	public class DelegateSortingExpression : ISortingExpression
	{
		public delegate System.IComparable SortingDelegate(object dataRow, DataFieldCollection dataFields);

		/// <summary>
		/// The private constructor blocks construction without a delegate, though the public
		/// Delegate setter still allows replacing it later.
		/// </summary>
		private DelegateSortingExpression()
		{
		}

		public DelegateSortingExpression(SortingDelegate del)
		{
			Delegate = del;
		}

		#region ISortingExpression Members

		System.IComparable ISortingExpression.Evaluate(object dataRow, DataFieldCollection dataFields)
		{
			return Delegate(dataRow, dataFields);
		}
		#endregion

		public SortingDelegate Delegate { get; set; }
	}

	/// <summary>
	/// Same as DelegateSortingExpression, but the delegate receives one field value and its
	/// DataField instead of a row and a field collection.
	/// </summary>
	public class DelegateDataFieldSortingExpression : IDataFieldSortingExpression
	{
		public delegate System.IComparable SortingDelegate(object value, DataField dataField);

		private DelegateDataFieldSortingExpression()
		{
		}

		public DelegateDataFieldSortingExpression(SortingDelegate del)
		{
			Delegate = del;
		}

		#region IDataFieldSortingExpression Members

		System.IComparable IDataFieldSortingExpression.Evaluate(object value, DataField dataField)
		{
			return Delegate(value, dataField);
		}
		#endregion

		public SortingDelegate Delegate { get; set; }
	}
	
	
	
}
