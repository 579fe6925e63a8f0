/*
 * Holds the chart settings of one DataField: x-axis preference, usage, related field id and
 * preferred color index. A PropertyManager, addressed by slot constants, records which of these
 * were set explicitly. The public setters store a value through the manager and then have the
 * owning field's container invalidate its data with a Reset notification. GetNextColorIndex
 * assigns a color index once, stepping past indexes already claimed by sibling fields. Save and
 * Load handle only the slots the manager says should be serialized, and the
 * IPropertyManagerContainer members save, restore and mark state across this manager and the
 * owning field.
 */
using System;
using SysaVo.WinForms.Data;
using SysaVo.WinForms.Data.Internal;
using System.IO;
using SysaVo.WinForms.Internal;
using System.ComponentModel;

namespace ChartFX.WinForms
{
	public class ExtendedDataFieldChartSettings : IPersistable, IPropertyManagerContainer
	{
		/// <summary>
		/// One shared instance is reused for every invalidation; the Reset type tells listeners the
		/// whole list changed.
		/// </summary>
		private static readonly ListChangedEventArgs s_listChangeReset = new ListChangedEventArgs(ListChangedType.Reset, 0);

		/// <summary>
		/// The order must match the PropertyIndex constants, because the manager addresses each
		/// property by its position here.
		/// </summary>
		static readonly string[] propNames = new string[] {
			"DataField", "XAxisPreference", "Usage", "RelatedFieldId", "PreferredColorIndex"
		};
		private static class PropertyIndex
		{
			public const int DataFieldSlot = 0, XAxisSlot = 1, UsageSlot = 2, RelatedFieldSlot = 3, PreferredColorSlot = 4;
		}
		/// <summary>
		/// Every setter goes through this manager so that IsSet, ShouldSerialize and Reset can
		/// tell, slot by slot, whether a value was set explicitly.
		/// </summary>
		PropertyManager m_manager = new PropertyManager(propNames, new int[] { });

		/// <summary>
		/// Starts XAxisPreference at Grouping, the same value as the DefaultValue attribute and
		/// ResetXAxisPreference.
		/// </summary>
		private ExtendedDataFieldChartSettings()
		{
			m_xAxisPreference = XAxisPreference.Grouping;
		}

		internal ExtendedDataFieldChartSettings(DataField dataField)
			: this()
		{
			// Setting through the manager marks the owner slot as set, so a binary Save can
			// consider writing it.
			m_dataField = m_manager.Set(dataField, PropertyIndex.DataFieldSlot);
		}


		private DataField DataField
		{
			get { return m_dataField; }
		}

		/// <summary>
		/// Links settings read from a text (XML) stream, which does not hold the owner, to the
		/// field they belong to.
		/// </summary>
		internal void AttachOwner(DataField dataField)
		{
			// Fills only an empty owner: a null argument or an owner that is already attached
			// leaves the field unchanged, so repeated calls do nothing.
			if (m_dataField == null && dataField != null)
				m_dataField = m_manager.Set(dataField, PropertyIndex.DataFieldSlot);
		}


		/// <summary>
		/// Like Usage and RelatedFieldId, the setter records the value in its slot and then calls
		/// Inv so the container's data is rebuilt.
		/// </summary>
		[DefaultValue(XAxisPreference.Grouping)]
		public XAxisPreference XAxisPreference
		{
			get { return m_xAxisPreference; }
			set { m_xAxisPreference = m_manager.Set(value, PropertyIndex.XAxisSlot); Inv(); }
		}

		public DataFieldUsage Usage
		{
			get { return m_usage; }
			set { m_usage = m_manager.Set(value, PropertyIndex.UsageSlot); Inv(); }
		}

		public string RelatedFieldId
		{
			get { return m_relatedFieldId; }
			set { m_relatedFieldId = m_manager.Set(value, PropertyIndex.RelatedFieldSlot); Inv(); }
		}

		/// <summary>
		/// Unlike the public properties, this setter does not call Inv; it is written only by
		/// GetNextColorIndex and Load.
		/// </summary>
		private int PreferredColorIndex
		{
			get { return m_prefColorIdx; }
			set { m_prefColorIdx = m_manager.Set(value, PropertyIndex.PreferredColorSlot); }
		}

		/// <summary>
		/// Does nothing while no owner is attached or the owner has no container; otherwise it
		/// raises one Reset invalidation.
		/// </summary>
		void Inv()
		{
			var container = m_dataField == null ? null : ((IDataFieldEx)m_dataField).Container;
			if (container != null)
				container.InvalidateData(s_listChangeReset);
		}

		/// <summary>
		/// Needs an attached owner with a container. Once a preferred index is stored, it is
		/// returned unchanged on every later call. Otherwise every field in the container is
		/// scanned, this one included, though its slot is still unset. For example, startIndex 2
		/// with siblings using 0, 2 and 5 collides, the maximum is 5, and the result is 5 + 2 + 1 =
		/// 8.
		/// </summary>
		internal void GetNextColorIndex(ref int startIndex)
		{
			if (m_manager.IsSet(PropertyIndex.PreferredColorSlot))
				startIndex = this.PreferredColorIndex;
			else
			{
				// Starting at 0 means negative used indexes never raise the maximum.
				int maxUsedIndex = 0;
				bool collides = false;

				foreach (DataField df in ((IDataFieldEx)m_dataField).Container.DataFields)
				{
					var settings = df.GetChartExtendedSettings();
					if (settings.m_manager.IsSet(PropertyIndex.PreferredColorSlot))
					{
						int usedIndex = settings.PreferredColorIndex;
						if (startIndex == usedIndex)
							collides = true;
						if (usedIndex > maxUsedIndex)
							maxUsedIndex = usedIndex;
					}
				}
				// when the start index is already taken, move past the used indexes
				if (collides)
					startIndex = maxUsedIndex + startIndex + 1;
				// Stored even without a collision, which fixes the choice for later calls.
				this.PreferredColorIndex = startIndex;
			}
		}

		/// <summary>
		/// Makes the owning field the single nested container at position 0 for the four
		/// IPropertyManagerContainer operations.
		/// </summary>
		private PropertyManager.ContainerCollection GetContainers()
		{
			var containers = new PropertyManager.ContainerCollection(1);
			containers.Add(m_dataField, 0);
			return containers;
		}

		#region IPropertyManagerContainer Members

		void IPropertyManagerContainer.ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			ResolveNestedProperties(savedPropertyManagers, level, index, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);
		}

		[CLSCompliant(false)]
		protected virtual void ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			// This manager's state is written at the given level and index before recursing into
			// the owner at level + 1, index 0. RestorePropertyManagers reads the state back in the
			// same order.
			m_manager.SaveState(savedPropertyManagers, level, index);

			// The flags start false and are updated by reference in the nested resolve.
			isAnyPropertySet = isAnyPropertyDirty = false;
			GetContainers().ResolveNestedProperties(ref m_manager, savedPropertyManagers, level + 1, 0, reverseOperations, ref isAnyPropertySet, ref isAnyPropertyDirty);
		}

		void IPropertyManagerContainer.RestorePropertyManagers(System.IO.BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
		{
			RestorePropertyManagers(savedPropertyManagers, level, index, reverseOperations);
		}

		[CLSCompliant(false)]
		protected virtual void RestorePropertyManagers(System.IO.BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
		{
			// Mirrors the order of ResolveNestedProperties: this level first, then the owner one
			// level deeper.
			m_manager.RestoreFromState(savedPropertyManagers, level, index);

			GetContainers().RestorePropertyManagers(ref m_manager, savedPropertyManagers, level + 1, 0, reverseOperations);
		}

		void IPropertyManagerContainer.ResetDirty()
		{
			ResetDirty();
		}

		protected virtual void ResetDirty()
		{
			GetContainers().ResetDirty(ref m_manager);
		}

		void IPropertyManagerContainer.MakeSetDirty()
		{
			MakeSetDirty();
		}

		protected virtual void MakeSetDirty()
		{
			GetContainers().MakeSetDirty(ref m_manager);
		}
		#endregion

		#region IPersistable Members

		void IPersistable.Save(IPersistWriter writer)
		{
			Save(writer);
		}

		[CLSCompliant(false)]
		protected virtual void Save(IPersistWriter writer)
		{
			// The manager's own data comes first, because Load calls m_manager.Load before any
			// ShouldSerialize check.
			m_manager.Save(writer);

			// The owning field is written only where the writer keeps object references (binary);
			// the text (XML) writer would write the field again inside itself, without end. There
			// the owner is linked again when the settings are next asked for (GetChartExtendedSettings).
			bool humanReadable = (writer.Style & SysaVo.WinForms.Internal.PersistableStyle.HumanReadable) != 0;
			if (!humanReadable && m_manager.ShouldSerialize(writer, PropertyIndex.DataFieldSlot)) writer.WriteObject("DataField", m_dataField, null);
			if (m_manager.ShouldSerialize(writer, PropertyIndex.XAxisSlot)) writer.WriteEnum("XAxisPreference", (ulong)m_xAxisPreference, typeof(XAxisPreference));
			if (m_manager.ShouldSerialize(writer, PropertyIndex.UsageSlot)) writer.WriteEnum("Usage", (ulong)m_usage, typeof(DataFieldUsage));
			if (m_manager.ShouldSerialize(writer, PropertyIndex.RelatedFieldSlot)) writer.Write("RelatedFieldId", m_relatedFieldId);
			if (m_manager.ShouldSerialize(writer, PropertyIndex.PreferredColorSlot)) writer.Write("PreferredColorIndex", m_prefColorIdx);
		}

		void IPersistable.Load(IPersistReader reader)
		{
			Load(reader);
		}

		[CLSCompliant(false)]
		protected virtual void Load(IPersistReader reader)
		{
			// These defaults are the starting values for the by-ref reads below.
			int i_intValue = default(int);
			string s_stringValue = default(string);
			DataField df_objectValue = default(DataField);
			XAxisPreference xap_enumValue = default(XAxisPreference);
			DataFieldUsage ucfu_enumValue = default(DataFieldUsage);
			bool changed;

			m_manager.Load(reader);
			// Without KeepOldValues, any property not read from the stream is reset to its
			// default. With it, unread properties keep their current values.
			bool associatedData = (reader.Style & SysaVo.WinForms.Internal.PersistableStyle.KeepOldValues) == 0;

			changed = false;
			bool humanReadable = (reader.Style & SysaVo.WinForms.Internal.PersistableStyle.HumanReadable) != 0;
			// Text streams never carry the owner, so marking it as changed keeps the reset below
			// from clearing an owner already attached.
			if (humanReadable)
				changed = true;
			else if (m_manager.ShouldSerialize(reader, PropertyIndex.DataFieldSlot))
			{
				df_objectValue = (DataField)reader.ReadObject("DataField", m_dataField, null, out changed);
				if (changed) m_dataField = m_manager.Set<DataField>(df_objectValue, PropertyIndex.DataFieldSlot);
			}
			// A binary stream without an owner entry clears the owner slot to null.
			if (associatedData && !changed) m_dataField = m_manager.Reset<DataField>(PropertyIndex.DataFieldSlot, null);

			changed = false;
			if (m_manager.ShouldSerialize(reader, PropertyIndex.XAxisSlot))
			{
				xap_enumValue = (XAxisPreference)reader.ReadEnum("XAxisPreference", typeof(XAxisPreference), out changed);
				if (changed) m_xAxisPreference = m_manager.Set(xap_enumValue, PropertyIndex.XAxisSlot);
			}
			if (associatedData && !changed) ResetXAxisPreference();

			changed = false;
			if (m_manager.ShouldSerialize(reader, PropertyIndex.UsageSlot))
			{
				ucfu_enumValue = (DataFieldUsage)reader.ReadEnum("Usage", typeof(DataFieldUsage), out changed);
				if (changed) m_usage = m_manager.Set(ucfu_enumValue, PropertyIndex.UsageSlot);
			}
			if (associatedData && !changed) ResetUsage();

			changed = false;
			if (m_manager.ShouldSerialize(reader, PropertyIndex.RelatedFieldSlot))
			{
				changed = reader.Read("RelatedFieldId", ref s_stringValue);
				if (changed) m_relatedFieldId = m_manager.Set(s_stringValue, PropertyIndex.RelatedFieldSlot);
			}
			if (associatedData && !changed) ResetRelatedFieldId();

			changed = false;
			if (m_manager.ShouldSerialize(reader, PropertyIndex.PreferredColorSlot))
			{
				changed = reader.Read("PreferredColorIndex", ref i_intValue);
				// Goes through the private setter, so loading a color index does not invalidate
				// the container.
				if (changed) this.PreferredColorIndex = i_intValue;
			}
			if (associatedData && !changed) ResetPreferredColorIndex();
		}
		#endregion

		/// <summary>
		/// Found by name through the ComponentModel ShouldSerialize and Reset convention; each pair
		/// reports or clears the set state of one slot.
		/// </summary>
		private bool ShouldSerializeXAxisPreference()
		{
			return m_manager.IsSet(PropertyIndex.XAxisSlot);
		}

		[EditorBrowsable(EditorBrowsableState.Never), HiddenAPIAttribute]
		public void ResetXAxisPreference()
		{
			m_xAxisPreference = m_manager.Reset<XAxisPreference>(PropertyIndex.XAxisSlot, XAxisPreference.Grouping);
		}
		private bool ShouldSerializeUsage()
		{
			return m_manager.IsSet(PropertyIndex.UsageSlot);
		}

		[EditorBrowsable(EditorBrowsableState.Never), HiddenAPIAttribute]
		public void ResetUsage()
		{
			m_usage = m_manager.Reset<DataFieldUsage>(PropertyIndex.UsageSlot, DataFieldUsage.Default);
		}
		private bool ShouldSerializeRelatedFieldId()
		{
			return m_manager.IsSet(PropertyIndex.RelatedFieldSlot);
		}
		
		[EditorBrowsable(EditorBrowsableState.Never), HiddenAPIAttribute]
		public void ResetRelatedFieldId()
		{
			m_relatedFieldId = m_manager.Reset<string>(PropertyIndex.RelatedFieldSlot, null);
		}

		private bool ShouldSerializePreferredColorIndex()
		{
			return m_manager.IsSet(PropertyIndex.PreferredColorSlot);
		}

		[EditorBrowsable(EditorBrowsableState.Never), HiddenAPIAttribute]
		public void ResetPreferredColorIndex()
		{
			// Clearing the slot makes the next GetNextColorIndex call compute a fresh index.
			m_prefColorIdx = m_manager.Reset<int>(PropertyIndex.PreferredColorSlot, 0);
		}

		/// <summary>
		/// These fields hold the current values, while m_manager holds whether each one was set.
		/// </summary>
		XAxisPreference m_xAxisPreference;

		DataFieldUsage m_usage;

		string m_relatedFieldId;

		DataField m_dataField;

		int m_prefColorIdx;
	}
}
