/*
 * Filtering conditions decide whether a data row passes a filter. TreeFilteringCondition binds a
 * boolean operand tree to the current field collection and then evaluates it against the row. It
 * saves, loads and snapshots that tree through a PropertyManager, which also tracks whether the
 * property is set or dirty. DelegateFilteringCondition hands the whole decision to a
 * caller-supplied delegate and keeps no persisted state.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using SysaVo.WinForms;
using SysaVo.WinForms.Internal;

namespace SysaVo.WinForms.Data.Expressions
{
	public sealed class TreeFilteringCondition : ITreeFilteringCondition, IFilteringCondition, IPersistable, IPropertyManagerContainer
	{
		static private class PropertyIndex 
		{
			public const int Tree = 0;
		}
		/// <summary>
		/// Index 0 of this array is the persisted name of Tree. It matches PropertyIndex.Tree and
		/// the index passed to ShouldSerialize in Load.
		/// </summary>
		static private readonly string[] PropertyNames = new string[] { "Tree" };

		private PropertyManager Properties = new PropertyManager(PropertyNames, new int[] { 0 });

		#region IFilteringCondition Members

		bool IFilteringCondition.Evaluate(object dataRow, DataFieldCollection dataFields)
		{
			// With no tree assigned, every row passes.
			bool result = true;
			if (Tree != null)
			{
				// Binding has to happen before GetTypedValue so the tree's field references
				// resolve against the collection passed for this evaluation.
				Tree.UpdateDataFields(dataFields);
				result = Tree.GetTypedValue(dataRow);
			}
			return result;
		}

		#endregion

		#region ITreeFilteringCondition Members

		public IOperand<bool> Tree { get; set; }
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
		private void ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			// Writes this object's PropertyManager state at the given level and index, then
			// reports the set and dirty flags read afterwards. reverseOperations has no effect
			// here.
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
		private void RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
		{
			Properties.RestoreFromState(savedPropertyManagers, level, index);
		}
		void IPropertyManagerContainer.RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
		{
			RestorePropertyManagers(savedPropertyManagers, level, index, reverseOperations);
		}
		#endregion

		#region ResetDirty
		private void ResetDirty()
		{
			Properties.ResetDirty();
		}
		void IPropertyManagerContainer.ResetDirty()
		{
			ResetDirty();
		}
		#endregion

		#region MakeSetDirty
		private void MakeSetDirty()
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

		private void Save(IPersistWriter writer)
		{
			// Property-manager state is written before Tree, and Load reads them in the same
			// order, so the two methods have to change together.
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
		private void Load(IPersistReader reader)
		{
			Properties.Load(reader);

			{
				PersistableStyle style = reader.Style;

				// Unless KeepOldValues is set, a Tree that is absent from the stream is
				// reset to null, so a load replaces the old state and does not merge with it.
				bool isResetNeeded = (style & PersistableStyle.KeepOldValues) == 0;
				bool isReaded = false;

				// Tree is read only when the loaded property state says slot 0 was serialized.
				if (Properties.ShouldSerialize(reader, 0))
				{
					IOperand<bool> value = (IOperand<bool>)reader.ReadObject(PropertyNames[(int)PropertyIndex.Tree], this.Tree, null, out isReaded);
					// The reader's out flag, not the returned value, decides whether Tree is
					// replaced, so a stored null is assigned when isReaded is true.
					if (isReaded) this.Tree = value;

				}

				if (isResetNeeded && !isReaded) this.Tree = null;

			}

		}
		#endregion


		#endregion

	}

	/// <summary>
	/// Evaluation is whatever Delegate returns for the row and fields. There is no persistence or
	/// dirty tracking.
	/// </summary>
	public class DelegateFilteringCondition : IFilteringCondition
	{
		public delegate bool FilteringDelegate(object dataRow, DataFieldCollection dataFields);

		private DelegateFilteringCondition()
		{
		}

		public DelegateFilteringCondition(FilteringDelegate del)
		{
			Delegate = del;
		}

		bool IFilteringCondition.Evaluate(object dataRow, DataFieldCollection dataFields)
		{
			return Delegate(dataRow, dataFields);
		}

		public FilteringDelegate Delegate { get; set; }
	}
}
