/*
 * Holds the filtering state for one data field: a FilterOn flag, a list of condition containers,
 * the field itself and an Enabled flag. Changes to the list, to any contained condition, and real
 * changes of FilterOn all end in ConditionsChanged, which the owning FilterConditionCollection
 * uses to drop its cached combined tree. A PropertyManager records which values are set, so Save
 * writes only those and Load reads them back in the same order. Enabled is kept outside that
 * tracking. After Load, handlers are attached again to the possibly replaced collection. The
 * IPropertyManagerContainer members save or restore this manager's state and then recurse into
 * Conditions and DataField one level deeper.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using SysaVo.WinForms.Internal;
using SysaVo.WinForms.Data.Expressions;
using PropertyManager = SysaVo.WinForms.Internal.PropertyManager;

namespace SysaVo.WinForms.Data.Internal
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class FieldFiltering : IPersistable, IPropertyManagerContainer
	{
		/// <summary>
		/// Each constant is a slot in the manager and a position in PropertyNames, so a value must
		/// equal its name's position in that array.
		/// </summary>
		private static class PropertyIndex
		{
			public const int FilterOn  = 0;
			public const int Conditions = 1;
			public const int DataField = 2;
			public const int Enabled = 3;
		}

		private static readonly string[] PropertyNames = new string[] { "FilterOn", "Conditions", "DataField", "Enabled" };
		/// <summary>
		/// The array marks index 3 (Enabled) apart from the others; Enabled is handled outside the
		/// manager in Save and Load.
		/// </summary>
		private PropertyManager Properties = new PropertyManager(PropertyNames, new int[] { 3 });

		/// <summary>
		/// Leaves Conditions and DataField null; only Load can assign them afterwards.
		/// </summary>
		private FieldFiltering() {}

		/// <summary>
		/// Subscribes before DataField is set, so any condition added later raises
		/// ConditionsChanged.
		/// </summary>
		public FieldFiltering(DataField field)
		{
			// Set marks the slot as set and returns the same value, so the assignment and the
			// tracking happen in one step.
			Conditions = Properties.Set(new MonitoredCollection<TreeFieldFilteringConditionContainer>(), 
				PropertyIndex.Conditions);
			Conditions.CollectionChanged += new ListChangedEventHandler(Conditions_CollectionChanged);
			this.DataField = Properties.Set(field, 
				PropertyIndex.DataField);
		}

		/// <summary>
		/// Load can swap the Conditions instance, so the existing items and the collection get
		/// their handlers again. If AfterLoad runs when the same instance is kept, handlers are
		/// attached a second time.
		/// </summary>
		private void AfterLoad(IPersistReader reader)
		{
			// Each anonymous handler ignores the container's own event args and forwards an empty
			// notification, the same as in Conditions_CollectionChanged.
			foreach (TreeFieldFilteringConditionContainer item in Conditions)
				item.ConditionChanged += 
					delegate(object obj, ConditionChangedEventArgs args)
					{
						OnConditionChanged(EventArgs.Empty);
					};
			Conditions.CollectionChanged += new ListChangedEventHandler(Conditions_CollectionChanged);
		}

		/// <summary>
		/// Each added container gets a handler, and every kind of list change, including removal
		/// and reset, raises ConditionsChanged.
		/// </summary>
		private void Conditions_CollectionChanged(object sender, ListChangedEventArgs e)
		{
			// Only ItemAdded needs extra work, because a new container has no handler yet;
			// NewIndex points at it in the current list.
			switch (e.ListChangedType)
			{
				case ListChangedType.ItemAdded:
					TreeFieldFilteringConditionContainer container = Conditions[e.NewIndex];
					// The collection can hold null entries, and those get no handler.
					if (container != null)
						container.ConditionChanged +=
							delegate(object obj, ConditionChangedEventArgs args) 
						{ 
							OnConditionChanged(EventArgs.Empty); 
						};
					break;
			}
			// Raised after the switch, so removals, moves and resets notify too, not only
			// additions.
			OnConditionChanged(EventArgs.Empty);
		}	

		private void OnConditionChanged(EventArgs args)
		{
			if (ConditionsChanged != null)
				ConditionsChanged(this, args);
		}

		private void OnFilterOnChanged(EventArgs args)
		{
			if (FilterOnChanged != null)
				FilterOnChanged(this, args);
		}


		public event EventHandler ConditionsChanged;

		public event EventHandler FilterOnChanged;


		private bool m_filterOn;
		public bool FilterOn
		{
			get
			{
				return m_filterOn;
			}
			set
			{
				// Setting the value it already has does nothing. A real change raises both events,
				// because turning filtering on or off changes which conditions enter the combined
				// tree.
				if (m_filterOn != value)
				{
					// The field is updated before the events fire, so handlers that read FilterOn
					// or rebuild the tree see the new value.
					m_filterOn = Properties.Set(value, PropertyIndex.FilterOn);
					OnFilterOnChanged(EventArgs.Empty);
					OnConditionChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Plain auto-property: the manager does not track it and setting it raises no event.
		/// </summary>
		public bool Enabled { get; set; }

		public DataField DataField { get; private set; }

		/// <summary>
		/// Only the constructor and Load assign this, so outside code can change the list but
		/// cannot replace it.
		/// </summary>
		public MonitoredCollection<TreeFieldFilteringConditionContainer> Conditions { get; private set; }

		/// <summary>
		/// Lets callers trigger a rebuild when a condition changed in a way the collection does not
		/// report.
		/// </summary>
		public void ForceChange()
		{
			OnConditionChanged(EventArgs.Empty);
		}

		
		/// <summary>
		/// Pairs each nested object with its slot so the shared helpers can recurse into it. The
		/// pairs are built from the current instances on every call, because Load may have replaced
		/// them.
		/// </summary>
		private PropertyManager.ContainerCollection GetPropertyManagerContainers()
		{
			PropertyManager.ContainerCollection containers = new PropertyManager.ContainerCollection(2);
			containers.Add(Conditions, PropertyIndex.Conditions);
			containers.Add(DataField, PropertyIndex.DataField);
			return containers;
		}

		private void ResolveNestedProperties
			(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations,
			out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			// Own state goes at the given level and index, and children go at level + 1 starting
			// from index 0. RestorePropertyManagers has to mirror this layout exactly.
			Properties.SaveState(savedPropertyManagers, level, index);
			// The out flags must be assigned here before the children OR their results into them
			// by ref.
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

		private void RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
		{
			// Reads in the same order and at the same levels as ResolveNestedProperties wrote.
			Properties.RestoreFromState(savedPropertyManagers, level, index);
			GetPropertyManagerContainers().RestorePropertyManagers(
				ref Properties, savedPropertyManagers, level + 1, 0, reverseOperations);
		}

		void IPropertyManagerContainer.RestorePropertyManagers
			(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
		{
			RestorePropertyManagers(savedPropertyManagers, level, index, reverseOperations);
		}

		private void ResetDirty()
		{
			GetPropertyManagerContainers().ResetDirty(ref Properties);
		}

		void IPropertyManagerContainer.ResetDirty()
		{
			ResetDirty();
		}

		private void MakeSetDirty()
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

		private void Save(IPersistWriter writer)
		{
			// The manager's own record is written first, and Load reads it first through
			// Properties.Load, so ShouldSerialize gives the same answers on both sides.
			this.Properties.Save(writer);
			if (this.Properties.ShouldSerialize(writer, PropertyIndex.FilterOn))
				writer.Write("FilterOn", m_filterOn);
			if (this.Properties.ShouldSerialize(writer, PropertyIndex.Conditions))
				writer.WriteCollection("Conditions", Conditions, typeof(MonitoredCollection<TreeFieldFilteringConditionContainer>), typeof(TreeFieldFilteringConditionContainer));
			if (this.Properties.ShouldSerialize(writer, PropertyIndex.DataField))
				writer.WriteObject("DataField", DataField, null);
			// Enabled is always written, whatever its set state.
			writer.Write("Enabled", Enabled);
		}

		void IPersistable.Load(IPersistReader reader)
		{
			Load(reader);
		}

		private void Load(IPersistReader reader)
		{
			Properties.Load(reader);
			// A load without KeepOldValues resets any property the reader lacks; a merge keeps the
			// current value.
			bool shouldReset = ((reader.Style & PersistableStyle.KeepOldValues) == 0);
			bool propertyLoaded = false;
			if (Properties.ShouldSerialize(reader, PropertyIndex.FilterOn))
			{
				bool filterOn = false;
				// Read reports whether the entry existed. The value stays in a local until then,
				// so a missing entry does not overwrite m_filterOn.
				propertyLoaded = reader.Read("FilterOn", ref filterOn);
				if (propertyLoaded)
					m_filterOn = Properties.Set(filterOn, PropertyIndex.FilterOn);
			}
			if (shouldReset && !propertyLoaded)
				ResetFilterOn();
			// Each property starts with propertyLoaded cleared, so the result from one property is
			// not applied to the next one's reset decision.
			propertyLoaded = false;
			if (Properties.ShouldSerialize(reader, PropertyIndex.Conditions))
			{
				// The current Conditions is passed as the existing instance, but the returned
				// collection may be a different object, which is why AfterLoad subscribes again.
				MonitoredCollection<TreeFieldFilteringConditionContainer> conditions = 
					(MonitoredCollection<TreeFieldFilteringConditionContainer>)reader.ReadCollection(
					"Conditions", Conditions, typeof(MonitoredCollection<TreeFieldFilteringConditionContainer>),
					typeof(TreeFieldFilteringConditionContainer), out propertyLoaded);
				if (propertyLoaded)
					Conditions = Properties.Set(conditions, PropertyIndex.Conditions);
			}
			// The reset value is a new empty collection rather than null, so the AfterLoad loop
			// and later additions still find a list.
			if (shouldReset && !propertyLoaded)
				Conditions = Properties.Reset(PropertyIndex.Conditions, 
					new MonitoredCollection<TreeFieldFilteringConditionContainer>());
			propertyLoaded = false;
			if (Properties.ShouldSerialize(reader, PropertyIndex.DataField))
			{
				DataField dataField = (DataField)reader.ReadObject("DataField", DataField, null, out propertyLoaded);
				if (propertyLoaded)
					DataField = Properties.Set(dataField, PropertyIndex.DataField);
			}
			if (shouldReset && !propertyLoaded)
				DataField = Properties.Reset(PropertyIndex.DataField, (DataField)null);
			propertyLoaded = false;
			if (Properties.ShouldSerialize(reader, PropertyIndex.Enabled))
			{
				bool enabled = false;
				propertyLoaded = reader.Read("Enabled", ref enabled);
				if (propertyLoaded)
					Enabled = enabled;
			}
			// Enabled resets to false without going through the manager, matching its untracked
			// setter.
			if (shouldReset && !propertyLoaded)
				Enabled = false;
			// Runs last, once Conditions holds its final instance for this load.
			AfterLoad(reader);
		}

		[System.Reflection.Obfuscation(Exclude = true)]
		private bool ShouldSerializeFilterOn()
		{
			// True only while FilterOn is marked set. The ShouldSerialize-plus-name convention
			// lets designer serialization and the property grid find this method by reflection.
			return Properties.IsSet(PropertyIndex.FilterOn);
		}

		[HiddenAPI, EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetFilterOn()
		{
			// Reset marks the slot unset and returns the given default. The field is written
			// directly, so unlike the FilterOn setter no events are raised.
			m_filterOn = Properties.Reset(PropertyIndex.FilterOn, false);
		}
	}
}
