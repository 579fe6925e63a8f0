using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

using SysaVo.WinForms.Internal;
using SysaVo.WinForms.Data.Internal;

using PropertyManager = SysaVo.WinForms.Internal.PropertyManager;

namespace SysaVo.WinForms.Data
{
	/// <summary>
	/// The data fields of a data consumer or of a transformer setting (grouping, pivoting,
	/// sorting). Fields added to a collection that has a container get that container, so they
	/// can tell it when their settings change.
	/// </summary>
	[TypeConverter(typeof(DataFieldReferenceListConverter))]
	public class DataFieldCollection : MonitoredCollection<DataField>, IPropertyManagerContainer
	{
		private IDataFieldContainer m_container;

		public DataFieldCollection()
		{
		}

		public DataFieldCollection(IDataFieldContainer container)
		{
			m_container = container;
		}

		/// <summary>
		/// Builds the collection from field IDs (the designer's generated code); each ID is a
		/// reference that ResolveReferences later replaces with the real field.
		/// </summary>
		public DataFieldCollection(string[] fieldIds)
		{
			foreach (string id in fieldIds)
				Add(new ReferenceDataField(id));
		}

		internal IDataFieldContainer Container
		{
			get { return m_container; }
			set
			{
				m_container = value;
				foreach (DataField item in this)
					item.Container = value;
			}
		}

		protected override void InsertItem(int index, DataField item)
		{
			if (m_container != null && item != null)
				item.Container = m_container;
			base.InsertItem(index, item);
		}

		protected override void SetItem(int index, DataField item)
		{
			if (m_container != null && item != null)
				item.Container = m_container;
			base.SetItem(index, item);
		}

		/// <summary>
		/// The field with the given ID, or null.
		/// </summary>
		public DataField this[string id]
		{
			get { return Find(id); }
		}

		/// <summary>
		/// Returns the field with the given ID, or null.
		/// </summary>
		public DataField Find(string id)
		{
			foreach (DataField field in this)
				if (field != null && field.ID == id)
					return field;
			return null;
		}

		/// <summary>
		/// Replaces the collection's contents with one field per schema property whose type a
		/// data field supports; properties of other types are left out.
		/// </summary>
		public void FillFromSchema(ItemProperties properties)
		{
			Clear();
			if (properties == null)
				return;
			foreach (PropertyDescriptor descriptor in properties)
			{
				DataField field = DataField.CreateFromType(descriptor.PropertyType);
				if (field == null)
					continue;
				field.DataPath = descriptor.Name;
				field.PropertyDescriptors = new PropertyDescriptor[] { descriptor };
				Add(field);
			}
		}

		/// <summary>
		/// Replaces each field by the field of the same ID in <paramref name="fields"/>.
		/// </summary>
		public void ResolveReferences(DataFieldCollection fields)
		{
			for (int i = 0; i < Count; i++)
			{
				DataField field = base[i];
				DataField.ResolveReference(ref field, fields);
				if (field != base[i])
					SetItem(i, field);
			}
		}

		/// <summary>
		/// One descriptor per field, in field order, reading each row or group through its field.
		/// </summary>
		public PropertyDescriptorCollection GetPropertyDescriptors()
		{
			PropertyDescriptor[] descriptors = new PropertyDescriptor[Count];
			for (int i = 0; i < Count; i++)
			{
				DataField field = base[i];
				descriptors[i] = new DataField.GetValueDelegatePropertyDescriptor(field.GetValue, field.ID, field.Type);
			}
			return new PropertyDescriptorCollection(descriptors);
		}

		#region IPropertyManagerContainer Members

		void IPropertyManagerContainer.ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			new PropertyManager.CollectionContainer<DataField>(this).ResolveNestedProperties(savedPropertyManagers, level, index, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);
		}

		void IPropertyManagerContainer.RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
		{
			new PropertyManager.CollectionContainer<DataField>(this).RestorePropertyManagers(savedPropertyManagers, level, index, reverseOperations);
		}

		void IPropertyManagerContainer.ResetDirty()
		{
			foreach (IPropertyManagerContainer field in this)
				field.ResetDirty();
		}

		void IPropertyManagerContainer.MakeSetDirty()
		{
			foreach (IPropertyManagerContainer field in this)
				field.MakeSetDirty();
		}

		#endregion
	}
}
