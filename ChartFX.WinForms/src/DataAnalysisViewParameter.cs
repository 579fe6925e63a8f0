using System;
using System.ComponentModel;
using System.IO;
using SysaVo.WinForms.Data;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
	/// <summary>
	/// A value a data analysis view passes to its data source: the value a field had in the item
	/// drilled into (for example the group a drill-down view shows).
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class DataAnalysisViewParameter : IPersistable, IPropertyManagerContainer
	{
		private static readonly string[] PropertyNames = new string[] { "Name", "DataField", "Value" };

		// Not readonly: PropertyManager is a struct, changed in place.
		private SysaVo.WinForms.Internal.PropertyManager propertyManager = new SysaVo.WinForms.Internal.PropertyManager(PropertyNames);
		private string name;
		private DataField dataField;
		private object value;

		public DataAnalysisViewParameter()
		{
		}

		public DataAnalysisViewParameter(string name, DataField dataField)
		{
			this.name = name;
			this.dataField = dataField;
		}

		/// <summary>Gets or sets the name the data source knows the parameter by.</summary>
		[DefaultValue(null)]
		public string Name
		{
			get { return name; }
			set { name = propertyManager.Set(value, 0); }
		}

		/// <summary>Gets or sets the field whose value the parameter takes.</summary>
		[DefaultValue(null)]
		public DataField DataField
		{
			get { return dataField; }
			set { dataField = propertyManager.Set(value, 1); }
		}

		/// <summary>Gets or sets the value of the parameter.</summary>
		[DefaultValue(null)]
		public object Value
		{
			get { return value; }
			set { this.value = propertyManager.Set(value, 2); }
		}

		public override string ToString()
		{
			return name ?? (dataField == null ? string.Empty : dataField.ToString());
		}

		void IPersistable.Save(IPersistWriter writer)
		{
			propertyManager.Save(writer);
			if (propertyManager.ShouldSerialize(writer, 0))
				writer.Write("Name", name);
			if (propertyManager.ShouldSerialize(writer, 1))
				writer.WriteObject("DataField", dataField, null);
			if (propertyManager.ShouldSerialize(writer, 2))
				writer.Write("Value", value == null ? null : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
		}

		void IPersistable.Load(IPersistReader reader)
		{
			propertyManager.Load(reader);
			bool found;
			if (propertyManager.ShouldSerialize(reader, 0))
				reader.Read("Name", ref name);
			if (propertyManager.ShouldSerialize(reader, 1))
			{
				object field = reader.ReadObject("DataField", dataField, null, out found);
				if (found)
					dataField = field as DataField;
			}
			if (propertyManager.ShouldSerialize(reader, 2))
			{
				string text = null;
				if (reader.Read("Value", ref text))
					value = text;
			}
		}

		void IPropertyManagerContainer.ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			propertyManager.SaveState(savedPropertyManagers, level, index);
			isAnyPropertySet = propertyManager.IsAnySet;
			isAnyPropertyDirty = propertyManager.IsAnyDirty;
		}

		void IPropertyManagerContainer.RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
		{
			propertyManager.RestoreFromState(savedPropertyManagers, level, index);
		}

		void IPropertyManagerContainer.ResetDirty()
		{
			propertyManager.ResetDirty();
		}

		void IPropertyManagerContainer.MakeSetDirty()
		{
			propertyManager.MakeSetDirty();
		}
	}
}
