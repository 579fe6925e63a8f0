using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace SysaVo.WinForms.Internal
{
	/// <summary>
	/// A collection that keeps the operations (insert, remove, replace, clear) made on it since
	/// its contents last matched a stream, so that a reader keeping old values can line the items
	/// up with the stream again.
	/// </summary>
	public interface ITraceableCollection
	{
		/// <summary>Undoes the recorded operations, newest first, and forgets them.</summary>
		void AdjustToOperations();

		/// <summary>Forgets the recorded operations: the current contents become the baseline.</summary>
		void ClearOperations();
	}

	/// <summary>
	/// Collection that records its operations (see ITraceableCollection). Derived collections
	/// override InsertItem, SetItem, RemoveItem and ClearItems as for Collection; undoing goes
	/// through the same methods. Its items are written and read by the persist writers and
	/// readers; Save and Load are for what a derived collection keeps besides them. As a
	/// property manager container it nests the flags of the items that are containers.
	/// </summary>
	[CLSCompliant(false)]
	public class TraceableCollection<T> : Collection<T>, ITraceableCollection, IPersistable, IPropertyManagerContainer
	{
		private enum Operation { Insert, Remove, Set, Clear }

		private struct Record
		{
			public Operation Operation;
			public int Index;
			public T Item;
			public T[] Items;
		}

		private List<Record> operations = new List<Record>();
		private bool undoing;

		protected override void InsertItem(int index, T item)
		{
			base.InsertItem(index, item);
			Trace(Operation.Insert, index, default(T), null);
		}

		protected override void RemoveItem(int index)
		{
			T old = Items[index];
			base.RemoveItem(index);
			Trace(Operation.Remove, index, old, null);
		}

		protected override void SetItem(int index, T item)
		{
			T old = Items[index];
			base.SetItem(index, item);
			Trace(Operation.Set, index, old, null);
		}

		protected override void ClearItems()
		{
			T[] old = new T[Items.Count];
			Items.CopyTo(old, 0);
			base.ClearItems();
			Trace(Operation.Clear, 0, default(T), old);
		}

		private void Trace(Operation operation, int index, T item, T[] items)
		{
			if (undoing)
				return;
			Record record;
			record.Operation = operation;
			record.Index = index;
			record.Item = item;
			record.Items = items;
			operations.Add(record);
		}

		public void AdjustToOperations()
		{
			undoing = true;
			try
			{
				for (int i = operations.Count - 1; i >= 0; i--)
				{
					Record record = operations[i];
					switch (record.Operation)
					{
					case Operation.Insert:
						RemoveItem(record.Index);
						break;
					case Operation.Remove:
						InsertItem(record.Index, record.Item);
						break;
					case Operation.Set:
						SetItem(record.Index, record.Item);
						break;
					case Operation.Clear:
						for (int n = 0; n < record.Items.Length; n++)
							InsertItem(n, record.Items[n]);
						break;
					}
				}
			}
			finally
			{
				undoing = false;
			}
			operations.Clear();
		}

		public void ClearOperations()
		{
			operations.Clear();
		}

		void IPersistable.Save(IPersistWriter writer)
		{
			Save(writer);
		}

		protected virtual void Save(IPersistWriter writer)
		{
		}

		void IPersistable.Load(IPersistReader reader)
		{
			Load(reader);
		}

		protected virtual void Load(IPersistReader reader)
		{
		}

		void IPropertyManagerContainer.ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			ResolveNestedProperties(savedPropertyManagers, level, index, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);
		}

		/// <summary>
		/// Writes an empty record for the collection and, after it, the records of its items one
		/// level deeper, numbered among the items that are containers.
		/// </summary>
		protected virtual void ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			isAnyPropertySet = isAnyPropertyDirty = false;
			PropertyManager.SaveStateHeader(savedPropertyManagers, level, index, 0);
			int childIndex = 0;
			foreach (T item in Items)
			{
				IPropertyManagerContainer child = item as IPropertyManagerContainer;
				if (child == null)
					continue;
				bool childSet, childDirty;
				child.ResolveNestedProperties(savedPropertyManagers, level + 1, childIndex++, reverseOperations, out childSet, out childDirty);
				isAnyPropertySet |= childSet;
				isAnyPropertyDirty |= childDirty;
			}
		}

		void IPropertyManagerContainer.RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
		{
			RestorePropertyManagers(savedPropertyManagers, level, index, reverseOperations);
		}

		protected virtual void RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
		{
			if (!PropertyManager.SynchronizeReader(savedPropertyManagers, level, index))
				return;
			PropertyManager.LoadStateHeader(savedPropertyManagers, out level, out index);
			int childIndex = 0;
			foreach (T item in Items)
			{
				IPropertyManagerContainer child = item as IPropertyManagerContainer;
				if (child != null)
					child.RestorePropertyManagers(savedPropertyManagers, level + 1, childIndex++, reverseOperations);
			}
		}

		void IPropertyManagerContainer.ResetDirty()
		{
			ResetDirty();
		}

		protected virtual void ResetDirty()
		{
			foreach (T item in Items)
			{
				IPropertyManagerContainer child = item as IPropertyManagerContainer;
				if (child != null)
					child.ResetDirty();
			}
		}

		void IPropertyManagerContainer.MakeSetDirty()
		{
			MakeSetDirty();
		}

		protected virtual void MakeSetDirty()
		{
			foreach (T item in Items)
			{
				IPropertyManagerContainer child = item as IPropertyManagerContainer;
				if (child != null)
					child.MakeSetDirty();
			}
		}
	}
}
