/*
 * Produces a date computed anew on each read: Value starts from DateTime.Today or DateTime.Now,
 * depending on DateType, and adds or subtracts the DateTimeSpan Offset, depending on Direction. As
 * an expression leaf it has no data field and no children, so the child-editing members do nothing
 * and GetValue and GetTypedValue ignore the row they get. Its three properties go through a
 * PropertyManager that tracks which are set. Save writes only the ones ShouldSerialize allows, and
 * Load reads them back or resets them to defaults. The offset is registered as a nested container,
 * so state saving and restoring handle this object first and then the offset one level deeper.
 */
namespace SysaVo.WinForms.Data.Expressions
{
	using System;
	using System.Collections.Generic;
	using System.Reflection;
	using System.ComponentModel;
	using SysaVo.WinForms.Internal;

	/// <summary>
	/// A variable date time object that represents a date offset from the current 
	/// time or today's midnight
	/// </summary>
	public sealed class VariableDateTimeLeaf : IPropertyManagerContainer, ILeafOperand, IPersistable, IOperand<DateTime>, IOperand
	{
		#region Persistable properties

		/// <summary> The direction of the offset </summary>
		public enum OffsetDirection 
		{
			/// <summary> future direction </summary>
			Future,
			/// <summary> past direction</summary>
			Past
		}

		/// <summary>
		/// Each index equals the position of its name in PropertyNames.
		/// </summary>
		private static class PropertyIndex 
		{
			public const int Direction = 0;
			public const int Offset = 1;
			public const int DateType = 2;
		}

		/// <summary>
		/// May be null after a Load reset; the DateTimeSpan operators then leave the base time
		/// unchanged.
		/// </summary>
		private DateTimeSpan m_offset;
		private OffsetDirection m_direction;

		/// <summary> an internal offset direction </summary>
		public OffsetDirection Direction
		{
			get { return m_direction; }
			// Setters store whatever Properties.Set returns, so the manager sees every assignment.
			set { m_direction = Properties.Set(value, PropertyIndex.Direction); }
		}

		/// <summary> an internal offset </summary>
		public DateTimeSpan Offset
		{
			get { return m_offset; }
			set { m_offset = Properties.Set(value, PropertyIndex.Offset); }
		}

		private VariableDateType m_dateType;

		/// <summary> 
		/// Whether the variable date is based on today's midnight or on the current time
		/// </summary>
		public VariableDateType DateType
		{
			get { return m_dateType; }
			set { m_dateType = Properties.Set(value, PropertyIndex.DateType); }
		}

		#endregion

		#region Persisting Management

		private static readonly string[] PropertyNames = new string[] { "Direction", "Offset", "DateType" };

		private PropertyManager Properties = new PropertyManager(PropertyNames, new int[0]);

		[Obfuscation(Exclude = true)]
		private bool ShouldSerializeDirection()
		{
			return Properties.IsSet(PropertyIndex.Direction);
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[HiddenAPI]
		public void ResetDirection()
		{
			// Future is the default that Load also falls back to when Direction is absent.
			m_direction = Properties.Reset(PropertyIndex.Direction, OffsetDirection.Future);
		}

		[Obfuscation(Exclude = true)]
		private bool ShouldSerializeDateType()
		{
			return Properties.IsSet(PropertyIndex.DateType);
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[HiddenAPI]
		public void ResetDateType()
		{
			// Today is also the enum's zero value, so an unassigned field and a reset one agree.
			m_dateType = Properties.Reset(PropertyIndex.DateType, VariableDateType.Today);
		}

		#region IPropertyManagerContainer Members

		private PropertyManager.ContainerCollection GetPropertyManagerContainers()
		{
			// The only nested container is the offset, keyed by its property index.
			PropertyManager.ContainerCollection cc = new PropertyManager.ContainerCollection(1);
			cc.Add((IPropertyManagerContainer)m_offset, PropertyIndex.Offset);
			return cc;
		}
	
		private void ResolveNestedProperties(
			System.IO.BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations,
			out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			// The out flags start false and are then filled through ref by the collection, which
			// visits the offset at level + 1 from index 0.
			Properties.SaveState(savedPropertyManagers, level, index); // Save self first
			isAnyPropertySet = isAnyPropertyDirty = false;
			GetPropertyManagerContainers().ResolveNestedProperties(ref Properties, savedPropertyManagers, 
				level + 1, 0, reverseOperations, ref isAnyPropertySet, ref isAnyPropertyDirty);
		}
		void IPropertyManagerContainer.ResolveNestedProperties(
			System.IO.BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations,
			out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{ ResolveNestedProperties(savedPropertyManagers, level, index, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty); }

		private void RestorePropertyManagers(
			System.IO.BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
		{
			// Restoring follows the same order as ResolveNestedProperties, self first and then the
			// offset one level down, so the two must stay in step.
			Properties.RestoreFromState(savedPropertyManagers, level, index); // Restore self first
			GetPropertyManagerContainers().RestorePropertyManagers(
				ref Properties, savedPropertyManagers, level + 1, 0, reverseOperations);
		}
		void IPropertyManagerContainer.RestorePropertyManagers(
			System.IO.BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
		{ RestorePropertyManagers(savedPropertyManagers, level, index, reverseOperations); }

		private void ResetDirty()
		{
			GetPropertyManagerContainers().ResetDirty(ref Properties);
		}
		void IPropertyManagerContainer.ResetDirty()
		{ ResetDirty(); }

		private void MakeSetDirty()
		{
			GetPropertyManagerContainers().MakeSetDirty(ref Properties);
		}
		void IPropertyManagerContainer.MakeSetDirty()
		{ MakeSetDirty(); }

		#endregion

		#region IPersistable Members

		void IPersistable.Save(IPersistWriter writer)
		{ Save(writer); }
		private void Save(IPersistWriter writer)
		{
			Properties.Save(writer);
			PersistableStyle style = writer.Style;

			// The enums are written as ulong together with their type so the reader can rebuild
			// them.
			if (Properties.ShouldSerialize(writer, PropertyIndex.Direction))
					writer.WriteEnum("Direction", (ulong)m_direction, typeof(OffsetDirection));
			// The offset is written as a nested object, so its own Save writes its fields under
			// it.
			if (Properties.ShouldSerialize(writer, PropertyIndex.Offset))
				writer.WriteObject("Offset", m_offset, typeof(DateTimeSpan));
			if (Properties.ShouldSerialize(writer, PropertyIndex.DateType))
				writer.WriteEnum("DateType", (ulong)m_dateType, typeof(VariableDateType));

		}

		void IPersistable.Load(IPersistReader reader)
		{ Load(reader); }
		private void Load(IPersistReader reader)
		{
			Properties.Load(reader);
			PersistableStyle style = reader.Style;
			// Without the KeepOldValues style, any property the reader did not supply goes back to its
			// default (Future, a null offset, Today), so a partial load cannot keep old values.
			bool resetProperties = (style & PersistableStyle.KeepOldValues) == 0;
			bool read = false;
			if (Properties.ShouldSerialize(reader, PropertyIndex.Direction))
			{
				object v = reader.ReadEnum("Direction", typeof(OffsetDirection), out read);
				// The value goes through Properties.Set like the public setter, not straight into
				// the field.
				if (read) m_direction = Properties.Set((OffsetDirection)v, PropertyIndex.Direction);
			}
			if (resetProperties && !read)
				ResetDirection();
			read = false;
			if (Properties.ShouldSerialize(reader, PropertyIndex.Offset))
			{
				object v = reader.ReadObject("Offset", m_offset, typeof(DateTimeSpan), out read);
				if (read) m_offset = Properties.Set((DateTimeSpan)v, PropertyIndex.Offset);
			}
			// Offset has no Reset method, so its reset is done inline, with null as the default.
			if (resetProperties && !read)
				m_offset = Properties.Reset(PropertyIndex.Offset, (DateTimeSpan)null);
			read = false;
			if (Properties.ShouldSerialize(reader, PropertyIndex.DateType))
			{
				object v = reader.ReadEnum("DateType", typeof(VariableDateType), out read);
				if (read) m_dateType = Properties.Set((VariableDateType)v, PropertyIndex.DateType);
			}
			if (resetProperties && !read)
				ResetDateType();

		}

		#endregion

		#endregion

		#region ILeafOperand Members

		/// <exclude/>
		public DataField DataField
		{
			// A variable date reads no column, so there is no data field.
			get { return null; }
		}

		/// <exclude/>
		/// <summary> A calculated variable date </summary>
		public object Value
		{
			get
			{
				// Any DateType other than Today, Fixed included, starts from DateTime.Now.
				DateTime now = DateType == VariableDateType.Today ? DateTime.Today : DateTime.Now;

				// For example, Today, Past and Offset Days = 7 give midnight seven days before
				// today.
				return m_direction == OffsetDirection.Future ? now + m_offset : now - m_offset;
			
			}
		}

		/// <exclude/>
		public IOperand[] Children
		{
			get { return null; }
		}

		/// <exclude/>
		public IOperand Parent { get; set; }

		/// <exclude/>
		public string ID
		{
			get { return "Leaf"; }
		}

		#endregion

		#region IOperand Members

		/// <exclude/>
		public T Format<T>(IFormatter<T> formatter)
		{
			// Casting to ILeafOperand selects the formatter's leaf overload.
			return formatter.Format((ILeafOperand)this);
		}

		/// <exclude/>
		public IComparable GetValue(object dataRow)
		{
			// Value is always a boxed DateTime, which implements IComparable, so this does not
			// yield null.
			return this.Value as IComparable;
		}

		/// <exclude/>
		public void RemoveChild(IOperand child)
		{
			// do nothing
		}

		/// <exclude/>
		public void AddChild(IOperand child)
		{
			// do nothing
		}

		/// <exclude/>
		public void ReplaceChild(IOperand oldChild, IOperand newChild)
		{
			// do nothing
		}

		/// <exclude/>
		public bool ContainsDataField(DataField field)
		{
			// always return false
			return false;
		}

		/// <exclude/>
		public IList<DataField> GetDataFields()
		{
			// always return an empty list
			return new List<DataField>();
		}

		/// <summary>
		/// There are no data fields to update.
		/// </summary>
		void IOperand.UpdateDataFields(DataFieldCollection dataFields)
		{
		}

		#endregion

		/// <exclude/>
		public DateTime GetTypedValue(object dataRow)
		{
			// Unboxing matches because Value returns a DateTime; an offset that leaves the
			// DateTime range throws in Value first.
			return (DateTime)this.Value;
		}

		/// <exclude/>
		public enum VariableDateType 
		{
			/// <exclude/>
			Today,
			/// <exclude/>
			Now, 
			/// <exclude/>
			Fixed
		}
	}
}
