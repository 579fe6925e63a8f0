/*
 * TreeGroupingExpression holds an untyped operand tree as a grouping expression and persists it
 * through a PropertyManager. Save writes the manager state and then Tree, and Load reads them back
 * in that order. The snapshot methods save or restore only the manager state. Each step is a
 * protected virtual method reached through an explicit interface member, so subclasses can extend
 * it.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using SysaVo.WinForms;
using SysaVo.WinForms.Internal;

namespace SysaVo.WinForms.Data.Expressions
{
	/// <summary>
	/// No evaluation happens in this class; consumers read Tree.
	/// </summary>
	public class TreeGroupingExpression : IGroupingExpression, IPersistable, IPropertyManagerContainer
	{
		static private class PropertyIndex
		{
			public const int Tree = 0;
		}
		static private readonly string[] PropertyNames = new string[] { "Tree" };

		/// <summary>
		/// One managed property, indexed by PropertyIndex.Tree. The same index 0 is passed to
		/// ShouldSerialize when loading.
		/// </summary>
		private PropertyManager Properties = new PropertyManager(PropertyNames, new int[] { 0 });

		#region IGroupingExpression Members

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

		[CLSCompliant(false)]
		protected virtual void ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			// Only the manager's own state is snapshotted. The operand tree is not written to
			// savedPropertyManagers here, and reverseOperations is ignored.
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

		[CLSCompliant(false)]
		protected virtual void Save(IPersistWriter writer)
		{
			Properties.Save(writer);

			{
				PersistableStyle style = writer.Style;

				// Tree is passed to the writer as is, including when it is null.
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

				// Without KeepOldValues, a Tree missing from the stream is reset to null.
				bool isResetNeeded = (style & PersistableStyle.KeepOldValues) == 0;
				bool isReaded = false;

				// Slot 0 must be marked as serialized in the loaded state for Tree to be read at
				// all.
				if (Properties.ShouldSerialize(reader, 0))
				{
					IOperand value = (IOperand)reader.ReadObject(PropertyNames[(int)PropertyIndex.Tree], this.Tree, null, out isReaded);
					// Tree changes only when the reader reports that a value was read.
					if (isReaded) this.Tree = value;

				}

				// Example: with KeepOldValues clear and Tree not read, an existing tree becomes
				// null. With KeepOldValues set, it survives unchanged.
				if (isResetNeeded && !isReaded) this.Tree = null;

			}

		}
		#endregion


		#endregion

	}
}
