/*
 * Holds filter settings for each data field, keyed by field ID, and turns them into one boolean
 * expression tree that decides whether a row passes. The indexer creates a FieldFiltering on first
 * access and subscribes to its ConditionsChanged. Any change clears the cached tree, and Tree
 * rebuilds it lazily on the next read. Persistence and dirty tracking go through a PropertyManager
 * with one slot for the conditions collection. Subclasses stack their own managers on top by
 * overriding these virtual methods and passing level + 1. Create chooses which concrete collection
 * represents an incoming condition.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using SysaVo.WinForms.Internal;
using SysaVo.WinForms.Data.Expressions;
using PropertyManager = SysaVo.WinForms.Internal.PropertyManager;

namespace SysaVo.WinForms.Data.Internal
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class FilterConditionCollection : IPersistable, IFilteringCondition, IPropertyManagerContainer
	{
		private static class PropertyIndex
		{
			public const int ConditionsByField = 0;
		}

		private static readonly string[] PropertyNames = new string[] { "ConditionsByField" };
		private PropertyManager Properties = new PropertyManager(PropertyNames, new int[0]);

		private sealed class FieldFilteringCollection : OrderedDictionary<string, FieldFiltering>
		{
			protected override string GetKeyFromValue(FieldFiltering key)
			{
				// The key is the field ID, which is what the indexer uses for lookups, so each
				// field has at most one entry; a null entry yields a null key.
				return (key == null) ? null: key.DataField.ID;
			}
		}

		/// <summary>
		/// Constant true leaf that serves as the tree when no field has an active condition, so
		/// every row passes.
		/// </summary>
		private BooleanLeaf m_trueLeaf;

		/// <summary>
		/// Cached combined tree; null means it must be rebuilt before the next evaluation.
		/// </summary>
		private IOperand<bool> m_tree;

		private FieldFilteringCollection m_conditionsByField;
		private FieldFilteringCollection ConditionsByField
		{
			get 
			{
				// Created on first use and registered with Properties at its slot, so persistence
				// sees the same instance.
				if (m_conditionsByField == null)
					m_conditionsByField = Properties.Set(new FieldFilteringCollection(), PropertyIndex.ConditionsByField);
				return m_conditionsByField;
			}
		}

		internal FilterConditionCollection()
		{
			m_trueLeaf = new BooleanLeaf()
			{
				Value = true
			};
		}

		/// <summary>
		/// A null condition gives an empty tree collection, and an existing
		/// FilterConditionCollection is returned as it is. A condition without a tree is wrapped
		/// whole. A tree condition is parsed into per-field conditions; if parsing fails, the whole
		/// tree is kept as the inner condition.
		/// </summary>
		public static FilterConditionCollection Create(IFilteringCondition condition, IIndexableEnumerable<DataField> fields)
		{
			if (condition == null)
				return new TreeFilterConditionCollection();

			FilterConditionCollection collection = condition as FilterConditionCollection;
			if (collection != null)
				return collection;
			
			ITreeFilteringCondition treeCondition = condition as ITreeFilteringCondition;
			if (treeCondition == null)
				return new NoTreeFilterConditionCollection(condition);

			collection = new TreeFilterConditionCollection();
			if (FilterTreeParser.Parse(treeCondition.Tree, fields, ref collection))
				return collection;
			else
				return new TreeFilterConditionCollection(treeCondition);
		}

		private void AfterLoad(IPersistReader reader)
		{
			// Loaded items are not created through the indexer, so without this their changes
			// would not clear the cached tree.
			foreach (FieldFiltering item in ConditionsByField)
			{
				item.ConditionsChanged += new EventHandler(OnConditionsChanged);
			}
		}

		/// <summary>
		/// Mandatory conditions are ANDed and optional ones ORed, and then the two groups are
		/// ANDed. Only fields with FilterOn contribute. Example: mandatory A and B with optional C
		/// and D give (A And B) And (C Or D).
		/// </summary>
		private void CreateTree()
		{
			IOperand<bool> tree1 = null, tree2 = null;
			foreach (FieldFiltering fieldFiltering in ConditionsByField)
			{
				if (fieldFiltering.FilterOn)
				{
					IIndexableEnumerable<TreeFieldFilteringConditionContainer> conditions = fieldFiltering.Conditions;
					for (int j = 0; j < conditions.Count; j++)
					{
						TreeFieldFilteringConditionContainer e = conditions[j];
						IOperand<bool> subTree = e.Tree;
						if (e.Mandatory)
							tree1 = BoolOperandsUtils.Join<And>(tree1, subTree);
						else
							tree2 = BoolOperandsUtils.Join<Or>(tree2, subTree);
					}
				}
			}
			// If either group is empty, Join returns the other; if both are empty, the true leaf
			// is used.
			m_tree = BoolOperandsUtils.Join<And>(tree1, tree2) ?? m_trueLeaf;
		}

		public FieldFiltering this[DataField field]
		{
			get
			{
				FieldFiltering filtering = ConditionsByField[field.ID];
				// A missing entry comes back as null here, and a new filtering is created,
				// subscribed and stored for the field.
				if (filtering == null)
				{
					filtering = new FieldFiltering(field);
					filtering.ConditionsChanged += new EventHandler(OnConditionsChanged);
					ConditionsByField.Add(filtering);
				}
				return filtering;
			}
		}

		protected virtual IOperand<bool> Tree
		{
			get
			{
				if (m_tree == null)
					CreateTree();
				return m_tree;
			}
		}

		public virtual bool Evaluate(object dataRow, DataFieldCollection dataFields)
		{
			// Field references are refreshed against the given field collection before the value
			// is read, so a tree built earlier can be used with the current field set.
			Tree.UpdateDataFields(dataFields);
			return Tree.GetTypedValue(dataRow);
		}

		private PropertyManager.ContainerCollection GetPropertyManagerContainers()
		{
			PropertyManager.ContainerCollection containers = new PropertyManager.ContainerCollection(1);
			// The field is used rather than the lazy property, so a collection that was never
			// touched is registered as null.
			containers.Add(m_conditionsByField, PropertyIndex.ConditionsByField);
			return containers;
		}

		[CLSCompliant(false)]
		protected virtual void ResolveNestedProperties
			(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations,
			out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			// This level's state is written before the nested containers at level + 1;
			// RestorePropertyManagers reads them back in the same order.
			Properties.SaveState(savedPropertyManagers, level, index);
			isAnyPropertySet = isAnyPropertyDirty = false;
			GetPropertyManagerContainers().ResolveNestedProperties(
				ref Properties, savedPropertyManagers, level + 1, 0, reverseOperations, 
				ref isAnyPropertySet, ref isAnyPropertyDirty);
		}

		void IPropertyManagerContainer.ResolveNestedProperties
			(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations,
			out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			ResolveNestedProperties(savedPropertyManagers, level, index, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);
		}

		[CLSCompliant(false)]
		protected virtual void RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
		{
			Properties.RestoreFromState(savedPropertyManagers, level, index);
			GetPropertyManagerContainers().RestorePropertyManagers(
				ref Properties, savedPropertyManagers, level + 1, 0, reverseOperations);
		}

		void IPropertyManagerContainer.RestorePropertyManagers
			(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
		{
			RestorePropertyManagers(savedPropertyManagers, level, index, reverseOperations);
		}

		protected virtual void ResetDirty()
		{
			GetPropertyManagerContainers().ResetDirty(ref Properties);
		}

		void IPropertyManagerContainer.ResetDirty()
		{
			ResetDirty();
		}

		protected virtual void MakeSetDirty()
		{
			GetPropertyManagerContainers().MakeSetDirty(ref Properties);
		}

		void IPropertyManagerContainer.MakeSetDirty()
		{
			MakeSetDirty();
		}

		void IPersistable.Save(IPersistWriter writer)
		{
			Save(writer);
		}

		[CLSCompliant(false)]
		protected virtual void Save(IPersistWriter writer)
		{
			this.Properties.Save(writer);
			if (this.Properties.ShouldSerialize(writer, PropertyIndex.ConditionsByField))
				writer.WriteCollection("ConditionsByField", m_conditionsByField, typeof(FieldFilteringCollection), typeof(FieldFiltering));
		}

		void IPersistable.Load(IPersistReader reader)
		{
			Load(reader);
		}

		[CLSCompliant(false)]
		protected virtual void Load(IPersistReader reader)
		{
			Properties.Load(reader);
			// Unless the reader asks to keep old values, a collection absent from the stream is
			// reset to null.
			bool shouldReset = ((reader.Style & PersistableStyle.KeepOldValues) == 0);
			bool propertyLoaded = false;
			if (Properties.ShouldSerialize(reader, PropertyIndex.ConditionsByField))
			{
				var conditionsByField = (FieldFilteringCollection)reader.ReadCollection("ConditionsByField", m_conditionsByField, typeof(FieldFilteringCollection), typeof(FieldFiltering), out propertyLoaded);
				if (propertyLoaded)
					m_conditionsByField = Properties.Set(conditionsByField, PropertyIndex.ConditionsByField);
			}
			if (shouldReset && !propertyLoaded)
				m_conditionsByField = Properties.Reset(PropertyIndex.ConditionsByField, (FieldFilteringCollection)null);

			// Handlers are re-attached first; raising the change then discards the cached tree and
			// notifies listeners.
			AfterLoad(reader);
			OnConditionsChanged(this, EventArgs.Empty);
		}

		public event EventHandler ConditionsChanged;

		/// <summary>
		/// The event is re-raised with this collection as sender, whichever FieldFiltering changed.
		/// </summary>
		private void OnConditionsChanged(object sender, EventArgs args)
		{
			m_tree = null;
			if (ConditionsChanged != null)
				ConditionsChanged(this, EventArgs.Empty);
		}
	}
}
