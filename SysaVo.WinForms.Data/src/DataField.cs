/*
 * Describes one data column: where its values come from, how they are formatted, which of filter,
 * group, sort and pivot it allows, and how groups of its values are aggregated. Settings go
 * through a PropertyManager that records which properties are set or changed, and most setters
 * then call InvalidateData so that the owning container resets its data. Save writes the
 * properties in a fixed order that Load reads back, resetting missing ones unless KeepOldValues is
 * on. Nested grouping types split values into groups in memory, through GroupDefinition objects
 * with macro titles, and also as expression trees, using matching bucket arithmetic on both paths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.IO;
using System.Windows.Forms;

using SysaVo.WinForms.Internal;
using SysaVo.WinForms.Data.Internal;
using SysaVo.WinForms.Data.Expressions;
using SysaVo.WinForms.Data.Expressions.Internal;
using PropertyManager = SysaVo.WinForms.Internal.PropertyManager;

namespace SysaVo.WinForms.Data
{
	[TypeConverter(typeof(AbstractDataFieldInstanceConverter))]
	public abstract partial class DataField : IPersistable, IStringAmbient, IStringIndexed, IComparer, IDataFieldEx, IPropertyManagerContainer
	{
		/// <summary>
		/// One shared Reset event argument is passed on every InvalidateData call, so no new object
		/// is allocated per property change. The index of 0 names no particular item, because a
		/// reset covers the whole list.
		/// </summary>
		private static readonly ListChangedEventArgs ResetListChangedEventArgs = new ListChangedEventArgs(ListChangedType.Reset, 0);

		/// <summary>
		/// Stays null until ConditionEditorList is first read. It is then filled from
		/// GetDefaultConditionEditorList, and later edits go to this list only.
		/// </summary>
		private List<IFilteringConditionEditorFactory> m_conditionEditorList = null;

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual IList<IFilteringConditionEditorFactory> ConditionEditorList
		{
			get
			{
				if(m_conditionEditorList == null)
				{
					// Copies the default array into a new list, so adding or removing editors
					// never changes what GetDefaultConditionEditorList returns for later fields.
					m_conditionEditorList = new List<IFilteringConditionEditorFactory>(GetDefaultConditionEditorList());
				}

				return m_conditionEditorList;
			}
		}

		/// <summary>
		/// The base field offers no condition editors. This is read only once per field, when
		/// ConditionEditorList is first built, so an override that returns different arrays over
		/// time has no further effect.
		/// </summary>
		protected virtual IFilteringConditionEditorFactory[] GetDefaultConditionEditorList()
		{
			return new IFilteringConditionEditorFactory[0];
		}

		/// <summary>
		/// Builds an editor around an existing tree condition. The overload below binds the editor
		/// to this field instead, for a condition that does not exist yet.
		/// </summary>
		ConditionEditorContainer IDataFieldEx.GetFilterEditor(TreeFieldFilteringConditionContainer condition)
		{
			ConditionEditorContainer editor = null;
			
			editor = new ConditionEditorContainer();
			editor.Condition = condition;

			return editor;
		}

		ConditionEditorContainer IDataFieldEx.GetFilterEditor()
		{
			return new ConditionEditorContainer() { DataField = this };
		}

		/// <summary>
		/// Exposes a DataFieldDelegate through the PropertyDescriptor interface, so that a value
		/// computed in code is read through the same descriptor path as a bound property.
		/// PropertyDescriptors builds one of these from GetValueDelegate.
		/// </summary>
		internal sealed class GetValueDelegatePropertyDescriptor : TypedPropertyDescriptor
		{
			public DataFieldDelegate GetValueDelegate { get; set; }

			public GetValueDelegatePropertyDescriptor(DataFieldDelegate getValueDelegate, string name, Type type) : 
				base(name, type)
			{
				GetValueDelegate = getValueDelegate;
			}

			public override object GetValue(object component)
			{
				// The component goes straight to the delegate. The result is not checked against
				// the declared type, so the delegate alone decides what the column holds.
				return GetValueDelegate(component);
			}
		}

		#region IPersistable Impl

		/// <summary>
		/// The position of each name here must equal its constant in PropertyIndex below. A new
		/// persisted property needs a name appended here, a matching constant, and read and write
		/// steps at the same place in Save and Load.
		/// </summary>
		private static readonly string[] PropertyNames = new string[] 
		{
			"Type",
			"DataPath",
			"Visible",
			"DisplayName",
			"ParentField",
			"SortDirection",
			"SortingExpression",
			"IsMeasure",
			"NullUsage",
			"CanFilterBy", 
			"CanGroupBy", 
			"CanSortBy",
			"ReadOnly",
			"IsKey",
			"Culture",
			"ID",
			"AggregationMethodList",
			"GroupMembershipList",
			"DynamicProperties",
			"Format",
			"CanPivotBy",
			"PropertyDescriptorCountInternal"
		};

		/// <summary>
		/// Indices into PropertyNames, used for every Set, Get, Reset, IsSet and ShouldSerialize
		/// call on this field's property manager.
		/// </summary>
		private static class PropertyIndex
		{
			public const int Type = 0;
			public const int DataPath = 1;
			public const int Visible = 2;
			public const int DisplayName = 3;
			public const int ParentField = 4;
			public const int SortDirection = 5;
			public const int SortingExpression = 6;
			public const int IsMeasure = 7;
			public const int NullUsage = 8;
			public const int CanFilterBy = 9;
			public const int CanGroupBy = 10;
			public const int CanSortBy = 11;
			public const int ReadOnly = 12;
			public const int IsKey = 13;
			public const int Culture = 14;
			public const int ID = 15;
			public const int AggregationMethodList = 16;
			public const int GroupMembershipList = 17;
			public const int DynamicProperties = 18;
			public const int Format = 19;
			public const int CanPivotBy = 20;
			public const int PropertyDescriptorCountInternal = 21;
		}

		/// <summary>
		/// The extra indices (Type, SortingExpression, AggregationMethodList, DynamicProperties,
		/// PropertyDescriptorCountInternal) are exactly the properties that Save writes without a
		/// ShouldSerialize check.
		/// </summary>
		PropertyManager Properties = new PropertyManager(PropertyNames,
		                                                 0, 6, 16, 18, 21);

		/// <summary>
		/// Used when a field has to be duplicated through IDataFieldEx. Reference-type fields such
		/// as the descriptor array, the container and ParentField point to the same objects in both
		/// copies.
		/// </summary>
		DataField IDataFieldEx.Clone()
		{
			DataField datafield;

			// The copy is shallow, so the clone shares lists, the property manager and event
			// handlers with the original.
			datafield = (DataField)this.MemberwiseClone();

			return datafield;
		}

		FormatStringExpander.IRenderableItem IDataFieldEx.CreateRenderableItem()
		{
			return CreateRenderableItem();
		}

		ILeafOperand IDataFieldEx.CreateLeafOperand(object value)
		{
			return CreateLeafOperand(value);
		}

		ILeafOperand IDataFieldEx.CreateLeafOperand()
		{
			return CreateLeafOperand();
		}

		IDataFieldContainer IDataFieldEx.Container
		{
			get
			{
				return Container;
			}
		}
		
		/// <summary>
		/// Set by the collection that owns the field. While it is null, InvalidateData does
		/// nothing, Culture falls back to the current thread culture, and GetAvailableMacros on a
		/// grouping of this field cannot reach sibling fields.
		/// </summary>
		internal IDataFieldContainer Container
		{
			get;
			set;
		}

		/// <summary>
		/// Extra persisted values keyed by string. The dictionary stays null until
		/// SetDynamicProperty, Save or Load touches the DynamicProperties getter.
		/// </summary>
		Dictionary<string, IPersistable> m_dynamicProperties;

		private Dictionary<string, IPersistable> DynamicProperties
		{
			get
			{
				if(m_dynamicProperties == null)
				{
					m_dynamicProperties = new Dictionary<string, IPersistable>();
				}

				return m_dynamicProperties;

			}
		}

		IPersistable IDataFieldEx.GetDynamicProperty(string propertyKey)
		{
			// Reading does not create the dictionary. A field that never stored anything, or a key
			// that was never stored, both give null.
			if(m_dynamicProperties == null)
			{
				return null;
			}

			IPersistable value;

			if(m_dynamicProperties.TryGetValue(propertyKey, out value))
			{
				return value;
			}

			return null;
		}

		void IDataFieldEx.SetDynamicProperty(string propertyKey, IPersistable value)
		{
			// Replaces any value already stored under the same key. A null key throws, as it does
			// for any Dictionary.
			DynamicProperties[propertyKey] = value;
		}

		int IDataFieldEx.PropertyDescriptorCount
		{
			get
			{
				return PropertyDescriptorCountInternal;
			}
		}

		void SaveDynamicProperties(IPersistWriter writer)
		{
			// Count is written before the items, so that LoadDynamicProperties knows how many Item
			// elements to open. Going through the DynamicProperties getter creates an empty
			// dictionary if none exists, so the element is written with Count 0 even for a field
			// without dynamic properties.
			writer.OpenElement("DynamicProperties");
			
			writer.Write("Count", DynamicProperties.Count);

			foreach(var keyValuePair in DynamicProperties)
			{
				writer.OpenElement("Item");

				writer.Write("Key", keyValuePair.Key);
				// The value is written as an object rather than as a fixed type, so the stream
				// records what it is and ReadObject can rebuild it on load.
				writer.WriteObject("Value", keyValuePair.Value, null);

				writer.CloseElement();
			}

			writer.CloseElement();
		}

		void LoadDynamicProperties(IPersistReader reader)
		{
			// Loaded entries are added on top of the current ones. An entry already in memory
			// under a key that the stream does not contain is kept.
			reader.OpenElement("DynamicProperties");

			bool isKeyRead;
			int count = 0;

			// A missing Count leaves count at 0, and no items are read.
			isKeyRead = reader.Read("Count", ref count);

			for(int i = 0; i < count; i++)
			{
				reader.OpenElement("Item");
				
				string key = null;
				IPersistable value = null;

				// isKeyRead is reused for both reads, and only its final value decides whether the
				// pair is stored.
				isKeyRead = reader.Read("Key", ref key);

				if(isKeyRead)
				{
					// An entry is stored only when both key and value were read. A pair that
					// cannot be read is skipped, and the loop still advances by one item.
					value = (IPersistable)reader.ReadObject("Value", value, null, out isKeyRead);

					if(isKeyRead)
					{
						DynamicProperties[key] = value;
					}
				}

				reader.CloseElement();
			}
			
			reader.CloseElement();

		}

		private void AfterLoad(IPersistReader reader)
		{
			// Runs as the last step of Load and reads the two entries that AfterSave wrote as the
			// last step of Save.
			bool isNullValueRead;
			bool hasNullValue = true;

			// Defaults to true, so a stream without the flag still tries to read NullValue.
			reader.Read("SerializeNull", ref hasNullValue);

			if(hasNullValue)
			{
				// Whatever ReadGeneric returns is stored, whether or not it reported a successful
				// read through isNullValueRead.
				NullValue = SerializationExtenders.ReadGeneric(reader, "NullValue", null, null, out isNullValueRead);
			}
			else
			{
				NullValue = null;
			}
		}

		private void AfterSave(IPersistWriter writer)
		{
			// The flag is written first, so that Load knows whether a NullValue entry follows.
			bool hasNullValue = NullValue != null;

			writer.Write("SerializeNull", hasNullValue);

			if(hasNullValue)
			{
				SerializationExtenders.WriteGeneric(writer, "NullValue", NullValue, null);
			}
		}

		#endregion

		/// <summary>
		/// Builds an expression leaf for this field. In this file the overload with a value is used
		/// for a constant, such as NullValue or an interval bound, and the overload without a value
		/// is used to read the field from each row.
		/// </summary>
		protected internal abstract ILeafOperand CreateLeafOperand(object value);

		protected internal abstract ILeafOperand CreateLeafOperand();

		SortDirection m_sortDirection;
		IDataFieldSortingExpression m_sortingExpression;

		private sealed class DataFieldRendereableItem : FormatStringExpander.IRenderableItem
		{
			/// <summary>
			/// Holds the value already formatted. Paint and Measure work only on this string and
			/// never format again.
			/// </summary>
			private string m_text;
			private DataField m_dataField;

			public DataFieldRendereableItem(DataField dataField)
			{
				m_dataField = dataField;
			}

			public void Paint(IGraphicsEx gx, Font font, Brush brush, PointF location)
			{
				// Draws the whole text in one call at the given point. Line breaks are left to
				// DrawString, while Measure counts them itself.
				if (m_text != null)
					gx.DrawString(m_text, font, brush, location.X, location.Y, StringFormat.GenericDefault);
			}

			public SizeF Measure(IGraphicsEx gx, Font font)
			{
				if (string.IsNullOrEmpty(m_text))
					return SizeF.Empty;

				string[] lines = m_text.Split(new char[] { '\n' });

				SizeF totalSize = new SizeF(0f, 0f);
				SizeF lineSize;

				foreach (string line in lines)
				{
					// Only the width of each measured line is used. The height comes from the
					// font, so every line, including an empty one, adds the same amount.
					lineSize = gx.MeasureString(line, font, 0, false);

					// Each line adds the full font height, so trailing newlines still take up
					// height.
					totalSize.Height += font.Height;
					totalSize.Width = Math.Max(lineSize.Width, totalSize.Width);
				}

				return totalSize;
			}

			public object Value
			{
				get { return m_text; }
				// Values are formatted when they are set. A null value or a missing field clears
				// the text.
				set { m_text = (value != null && m_dataField != null) ? m_dataField.FormatValue(value) : null; }
			}

			public override string ToString()
			{
				return m_text ?? string.Empty;
			}
		}
		
		/// <summary>
		/// These defaults are the values the Reset methods restore: visible, and filterable,
		/// sortable, groupable and pivotable. IsMeasure starts from the subclass's
		/// DefaultIsMeasure. Culture, Format, DataPath and ID start null and fall back when read.
		/// </summary>
		public DataField()
		{
			m_visible = true;
			m_isMeasure = DefaultIsMeasure;
			m_canFilterBy = true;
			m_canSortBy = true;
			m_canGroupBy = true;
			m_canPivotBy = true;
		}

		public static implicit operator DataField(string dataPath)
		{
			// Lets a plain string stand for a field, as a reference by data path.
			return new ReferenceDataField(dataPath);
		}

		internal void MarkAsDirty()
		{
			// Marks only this field's own manager. The protected MakeSetDirty also walks
			// ParentField and GroupMembershipList.
			Properties.MakeSetDirty();
		}

		protected void InvalidateData()
		{
			// Every setter that can change the displayed data ends here. The setters of ReadOnly,
			// Type, ParentField and GetValueDelegate do not call it, and the ID setter raises
			// IDChanged instead.
			if(Container != null)
			{
				Container.InvalidateData(ResetListChangedEventArgs);
			}
		}

		bool m_canFilterBy;
		bool m_canGroupBy;
		bool m_canSortBy;
		bool m_canPivotBy;
		bool m_isKey;
		bool m_readOnly;
		bool m_visible;
		CultureInfo m_culture;
		string m_displayName;
		Type m_type;
		string m_dataPath;
		string m_id;
		DataFieldDelegate m_getValueDelegate;
		PropertyDescriptor[] m_propertyDescriptors;
		DataField m_parentField;
		bool m_isMeasure;
		NullUsage m_nullUsage;
		object m_nullValue;
		string m_format;
		List<IAggregationMethod> m_aggregationMethodList = null;
		GroupMembershipCollection m_groupMembershipList = null;

		/// <summary>
		/// IsMeasure returns this value only while IsMeasure has not been set, and ResetIsMeasure
		/// restores it.
		/// </summary>
		protected virtual bool DefaultIsMeasure
		{
			get { return false; }
		}

		/// <summary>
		/// Each Can* getter ANDs one of these type flags with the stored flag. A subclass can
		/// switch a capability off, and setting CanSortBy to true does not switch it back on.
		/// </summary>
		protected virtual bool IsSortableType
		{
			get { return true; }
		}

		protected virtual bool IsPivotableType
		{
			get { return true; }
		}

		protected virtual bool IsGroupableType
		{
			get { return true; }
		}

		protected virtual bool IsFilterableType
		{
			get { return true; }
		}

		public static void ResolveReference(ref DataField datafield, DataFieldCollection fields)
		{
			// Swaps the caller's variable for the resolved field. A null reference is left null,
			// and no lookup is made for it.
			if(datafield != null)
			{
				datafield = datafield.ResolveReference(fields);
			}
		}

		protected virtual DataField ResolveReference(DataFieldCollection fields)
		{
			// The collection must not be null. ID falls back to DataPath, so a field that has only
			// a path is looked up by that path.
			DataField datafield = fields.Find(ID);

			// Returns the matching field from the collection by ID, or this field when none
			// matches.
			return datafield ?? this;
		}

		/// <summary>
		/// Null means no format. The Format getter returns this only while no format has been set.
		/// </summary>
		public virtual string DefaultFormat
		{
			get { return null; }
		}

		[Browsable(false)]
		[TypeConverter(typeof(TypeToStringConverter))]
		public virtual Type Type
		{
			get { return m_type; }
			set { m_type = value; }
		}

		[DefaultValue(null)]
		public string DataPath
		{
			get { return m_dataPath; }
			set 
			{
				// Changing DataPath also changes DataBound. It changes ID and DisplayName too
				// while those are unset, because both fall back to DataPath.
				m_dataPath = Properties.Set(value, PropertyIndex.DataPath);
				InvalidateData();
			}
		}
		
		[DefaultValue(true)]
		public bool Visible
		{
			get { return m_visible; }
			set 
			{ 
				m_visible = Properties.Set(value, PropertyIndex.Visible);
				InvalidateData();
			}
		}

		public bool DataBound
		{
			// A field whose values come only from GetValueDelegate has no DataPath and so reports
			// false.
			get { return !string.IsNullOrEmpty(DataPath); }
		}

		[Localizable(true)]
		public string DisplayName
		{
			// Falls back to ID, which itself falls back to DataPath.
			get { return Properties.Get(m_displayName, PropertyIndex.DisplayName, ID); }
			set 
			{ 
				m_displayName = Properties.Set(value, PropertyIndex.DisplayName);
				InvalidateData();
			}
		}

		[DefaultValue(null)]
		public DataField ParentField
		{
			get { return m_parentField; }
			// The setter does not record the parent in the property manager. Its nested properties
			// still take part in saving, restoring and dirty tracking through
			// GetPropertyManagerContainers.
			set { m_parentField = value; }
		}

		[DefaultValue(SortDirection.Ascending)]
		public SortDirection SortDirection
		{
			get { return m_sortDirection; }
			set 
			{
				// The cast does not change the value. The assignment records the value as set, so
				// Save writes it and ShouldSerializeSortDirection returns true.
				m_sortDirection = Properties.Set((SortDirection)value, PropertyIndex.SortDirection); 
				InvalidateData();
			}
		}

		[DefaultValue(null)]
		public IDataFieldSortingExpression SortingExpression
		{
			get { return m_sortingExpression; }
			set 
			{
				// A sorting expression that is not persistable is stored without being recorded in
				// the property manager.
				m_sortingExpression = !(value is IPersistable)? value : Properties.Set(value, PropertyIndex.SortingExpression);

				InvalidateData();
			}
		}

		public bool IsMeasure
		{
			get 
			{
				// The default is a delegate, so DefaultIsMeasure is evaluated at each read instead
				// of being fixed at construction time.
				return Properties.Get(m_isMeasure, PropertyIndex.IsMeasure, () => DefaultIsMeasure);
			}
			set 
			{ 
				m_isMeasure = Properties.Set(value, PropertyIndex.IsMeasure); 
				InvalidateData();
			}
		}

		[DefaultValue(NullUsage.Ignore)]
		public NullUsage NullUsage
		{
			get { return m_nullUsage; }
			set 
			{ 
				// NullUsage decides whether a null value is skipped during aggregation and
				// interval grouping (Ignore), or replaced by NullValue when the mode is
				// AssumeValue.
				m_nullUsage = Properties.Set((NullUsage)value, PropertyIndex.NullUsage); 
				InvalidateData();
			}
		}
		
		[DefaultValue(null)]
		public object NullValue
		{
			get { return m_nullValue; }
			// NullValue is kept outside the property manager. AfterSave and AfterLoad persist it
			// instead of the main property list.
			set 
			{ 
				m_nullValue = value; 
				InvalidateData();
			}
		}

		[DefaultValue(true)]
		public bool CanFilterBy
		{
			// Example: a subclass whose IsFilterableType is false reports false here, whatever
			// m_canFilterBy holds.
			get { return IsFilterableType && m_canFilterBy; }
			set 
			{ 
				m_canFilterBy = Properties.Set(value, PropertyIndex.CanFilterBy); 
				InvalidateData();
			}
		}

		[DefaultValue(true)]
		public bool CanGroupBy
		{
			get { return IsGroupableType && m_canGroupBy; }
			set 
			{ 
				m_canGroupBy = Properties.Set(value, PropertyIndex.CanGroupBy); 
				InvalidateData();
			}
		}

		[DefaultValue(true)]
		public bool CanSortBy
		{
			get { return IsSortableType && m_canSortBy; }
			set 
			{ 
				m_canSortBy = Properties.Set(value, PropertyIndex.CanSortBy); 
				InvalidateData();
			}
		}

		[DefaultValue(true)]
		public bool CanPivotBy
		{
			get { return IsPivotableType && m_canPivotBy; }
			set 
			{ 
				m_canPivotBy = Properties.Set(value, PropertyIndex.CanPivotBy); 
				InvalidateData();
			}
		}

		[DefaultValue(false)]
		public bool ReadOnly
		{
			get { return m_readOnly; }
			// Only the property manager records the change. No InvalidateData call follows,
			// because the data shown does not depend on this flag.
			set { m_readOnly = Properties.Set(value, PropertyIndex.ReadOnly); }
		}

		[DefaultValue(false)]
		public bool IsKey
		{
			get { return m_isKey; }
			set 
			{ 
				m_isKey = Properties.Set(value, PropertyIndex.IsKey);
				InvalidateData();
			}
		}

		public CultureInfo Culture
		{
			get
			{
				// When not set, the culture comes from the container if it provides one, and
				// otherwise from the current thread culture.
				return Properties.Get(m_culture, PropertyIndex.Culture, () =>
				                      (Container is IStringAmbient) ? ((IStringAmbient)Container).Culture
				                      : CultureInfo.CurrentCulture);
			}
			set
			{
				// When the culture changes, formatted values change too, so the container is
				// invalidated like for the other display settings.
				m_culture = Properties.Set(value, PropertyIndex.Culture);
				InvalidateData();
			}
		}

		public string Format
		{
			get
			{
				// Only null falls back to DefaultFormat. An empty string is kept and makes
				// FormatValue use a plain {0}.
				if(m_format == null)
				{
					return DefaultFormat;
				}

				return m_format;
			}
			set
			{
				m_format = Properties.Set(value, PropertyIndex.Format);
				InvalidateData();
			}
		}

		public static DataField CreateFromType(Type type)
		{
			DataField field;

			// The order matters. A type that several field kinds accept goes to the first one that
			// accepts it. Unsupported types return null.
			if (BooleanDataField.SupportsDataType(type))
				field = new BooleanDataField();
			else if (NumericDataField.SupportsDataType(type))
				field = new NumericDataField();
			else if (DateTimeDataField.SupportsDataType(type))
				field = new DateTimeDataField();
			else if (ImageDataField.SupportsDataType(type))
				field = new ImageDataField();
			else if (StringDataField.SupportsDataType(type))
				field = new StringDataField();
			else if (TimeSpanDataField.SupportsDataType(type))
				field = new TimeSpanDataField();
			else
				return null;

			// The exact type passed in is stored on the new field, and not a normalized form of
			// it.
			field.Type = type;

			return field;
		}

		internal static Type GetUnderlyingType(Type type)
		{
			// Example: typeof(int?) gives typeof(int). typeof(int) and typeof(string) are returned
			// unchanged. A null type throws when IsGenericType is read.
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
				return Nullable.GetUnderlyingType(type);

			return type;
		}

		public virtual object GetValue(object item)
		{
			IColumnarDataGroup columnGroup = item as IColumnarDataGroup;
			// A pivoted columnar group is read through the outer descriptor, while a normal item
			// uses the unwrapped inner one.
			PropertyDescriptor descriptor = (columnGroup != null && columnGroup.IsPivoted) ? this.PropertyDescriptors[0] : this.ItemDescriptor;
			
			// Gives null when no descriptor exists, for instance before descriptors are assigned
			// and while GetValueDelegate is also null.
			return (descriptor != null) ? descriptor.GetValue(item) : null;
		}

		public virtual string FormatValue(object value)
		{
			string format = Format;

			// Wraps a bare format in a composite pattern. For example, "N2" becomes "{0:N2}",
			// formatted with this field's Culture.
			format = string.IsNullOrEmpty(format) ? "{0}" : string.Format("{{0:{0}}}", format);

			// Example: Format "N2" with culture de-DE formats 1234.5 as "1.234,50". With no
			// format, the value is turned into text through {0} in the same culture.
			return string.Format(Culture, format, value);
		}

		public override string ToString()
		{
			// When DisplayName, ID and DataPath are all unset, this returns null.
			return DisplayName;
		}

		public static bool SupportsDataType(DataField field, Type type)
		{
			// The checks go by the runtime kind of the field, and no field is created. A field of
			// a kind not listed here gives false.
			if (field is NumericDataField)
				return NumericDataField.SupportsDataType(type);
			if (field is DateTimeDataField)
				return DateTimeDataField.SupportsDataType(type);
			if (field is TimeSpanDataField)
				return TimeSpanDataField.SupportsDataType(type);
			if (field is StringDataField)
				return StringDataField.SupportsDataType(type);
			return (field is ImageDataField && ImageDataField.SupportsDataType(type));
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public DataField.DataFieldDelegate GetValueDelegate
		{
			// PropertyDescriptors reads this once, when it builds its descriptor array, and the
			// array is then kept.
			get { return m_getValueDelegate; }
			set { m_getValueDelegate = value; }
		}

		protected internal virtual FormatStringExpander.IRenderableItem CreateRenderableItem()
		{
			return new DataFieldRendereableItem(this);
		}

		PropertyDescriptor[] IDataFieldEx.PropertyDescriptors
		{
			set
			{
				PropertyDescriptors = value;
			}

			get
			{
				return PropertyDescriptors;
			}
		}

		
		protected internal virtual PropertyDescriptor[] PropertyDescriptors
		{
			get
			{
				// Built lazily from GetValueDelegate the first time it is needed. A delegate set
				// later is not used once the array exists.
				if(m_propertyDescriptors == null && m_getValueDelegate != null)
				{
					// The descriptor takes DataPath as its name and Type as its property type,
					// both read at this moment. Changing either afterwards does not update the
					// descriptor already built.
					m_propertyDescriptors =
						new PropertyDescriptor[]
					{ 
						new GetValueDelegatePropertyDescriptor(m_getValueDelegate,
						                                       this.DataPath,
						                                       this.Type)
					};
				}

				return m_propertyDescriptors;
			}
			set
			{
				m_propertyDescriptors = value;

				// The field's Type and the persisted count follow the first descriptor. A null or
				// empty array leaves both unchanged.
				if(m_propertyDescriptors != null && m_propertyDescriptors.Length > 0)
				{
					// The count is kept in step with the array so that Save can persist it without
					// the descriptors themselves.
					PropertyDescriptorCountInternal = m_propertyDescriptors.Length;

					PropertyDescriptor firstDescriptor =  m_propertyDescriptors[0];

					if(firstDescriptor != null)
					{
						// Type follows the first descriptor. The Type setter is bypassed here, so
						// nothing is marked as set in the property manager.
						m_type = m_propertyDescriptors[0].PropertyType;
					}
				}
				
			}
		}

		PropertyDescriptor IDataFieldEx.ItemDescriptor
		{
			get
			{
				return this.ItemDescriptor;
			}
		}

		PropertyDescriptor ItemDescriptor
		{
			get
			{
				// A non-null array is expected to hold at least one entry. An empty array throws
				// when index 0 is read.
				if (this.PropertyDescriptors == null)
					return null;

				PropertyDescriptor descriptor = this.PropertyDescriptors[0];

				// More than one descriptor, or a pivot descriptor, means the first one wraps the
				// real item descriptor, which is unwrapped here.
				if (this.PropertyDescriptors.Length > 1 || descriptor is AnalysisDataTransformer.PivotPropertyDescriptor)
					descriptor = ((IGroupPropertyDescriptor)descriptor).InnerPropertyDescriptor;

				return descriptor;
			}
		}
		
		/// <summary>
		/// Outside Load, only the PropertyDescriptors setter changes this value. It is written on
		/// every Save and is zero until descriptors are assigned or a load sets it.
		/// </summary>
		private int PropertyDescriptorCountInternal
		{
			get;
			set;
		}

		protected virtual NumericConverter DoubleConverterInternal
		{
			get
			{
				// Built again from Type on each read, so the converter follows any later change of
				// Type.
				return NumericConverter.FromType(Type);
			}
		}

		NumericConverter IDataFieldEx.DoubleConverter
		{
			get
			{
				return DoubleConverterInternal;
			}
		}
		
		int IComparer.Compare(object x, object y)
		{
			// Also covers both being null and both being DBNull.Value, since DBNull.Value is a
			// single shared instance.
			if (x == y)
				return 0;

			int result;

			// null and DBNull sort before any other value. Two different references that are both
			// null-like still get -1 rather than 0, because only reference equality returns 0
			// above.
			if (x == null || x.Equals(DBNull.Value))
				result = -1;
			else if (y == null || y.Equals(DBNull.Value))
				result = 1;
			else
				result = ((IComparable)x).CompareTo(y);
			
			return result;
		}

		#region IStringAmbient Members

		string IStringAmbient.GetStringFromTable(string key)
		{
			// Looks up localized text in this library's resource table using the field's effective
			// Culture. Passing that culture lets the ambient strings follow a field-level culture
			// override.
			return Resources.ResourceManager.GetString(key, Culture);
		}

		#endregion

		#region IStringIndexed Members

		public string ID
		{
			get 
			{
				// Falls back to DataPath while no ID has been set. Setting DataPath therefore
				// changes the ID of such a field without raising IDChanged.
				return Properties.Get(m_id, PropertyIndex.ID, DataPath);
			}
			set 
			{
				// The old ID is read through the getter, so it may be the DataPath fallback. The
				// new ID sent to handlers is the stored value, which is null when ID is set to
				// null, even though the getter then returns DataPath again.
				string oldID = ID;

				m_id = Properties.Set(value, PropertyIndex.ID);
				
				OnIDChanged(oldID, m_id);
			}
		}

		/// <summary>
		/// The event is private, so outside code can subscribe only through the IStringIndexed
		/// interface.
		/// </summary>
		private event ValueChangedEventHandler<string> IDChanged;

		[Browsable(false)]
		private void OnIDChanged(string oldID, string newID)
		{
			if(IDChanged != null)
			{
				IDChanged(this, new ValueChangedEventArgs<string>(oldID, newID));
			}
		}

		event ValueChangedEventHandler<string> IStringIndexed.IDChanged
		{
			add { IDChanged += value; }
			remove { IDChanged -= value; }
		}

		string IStringIndexed.IDPrefix
		{
			// The fixed text that the IStringIndexed interface uses as the prefix for this kind of
			// item.
			get { return "DataField"; }
		}

		#endregion

		internal void SetDirty()
		{
			// Records DataPath as set, with its current value, so that persistence treats it as
			// changed. No value changes and InvalidateData is not called.
			Properties.Set(m_dataPath, PropertyIndex.DataPath);
		}

		private PropertyManager.ContainerCollection GetPropertyManagerContainers()
		{
			// ParentField and GroupMembershipList are the two properties that hold their own
			// property managers. Either may be null when it is added here.
			var containerCollection = new PropertyManager.ContainerCollection(2);

			containerCollection.Add(m_parentField, PropertyIndex.ParentField);
			containerCollection.Add(m_groupMembershipList, PropertyIndex.GroupMembershipList);

			return containerCollection;
		}
		
		[CLSCompliant(false)]
		protected virtual void ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			// The field's own state is saved at this level, and the nested containers start at
			// level + 1, index 0. RestorePropertyManagers reads them back in the same order. Both
			// flags start false, and only the nested step below can raise them.
			Properties.SaveState(savedPropertyManagers, level, index);
			isAnyPropertySet = isAnyPropertyDirty = false;

			var containers = GetPropertyManagerContainers();

			containers.ResolveNestedProperties(ref Properties, savedPropertyManagers, level + 1, 0, reverseOperations, ref isAnyPropertySet, ref isAnyPropertyDirty);
		}

		void IPropertyManagerContainer.ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			ResolveNestedProperties(savedPropertyManagers, level, index, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);
		}

		[CLSCompliant(false)]
		protected virtual void RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
		{
			// Mirrors ResolveNestedProperties step for step. Own state comes first, then the
			// containers at level + 1, index 0. A different order would read another object's
			// bytes.
			Properties.RestoreFromState(savedPropertyManagers, level, index);

			var containers = GetPropertyManagerContainers();
			
			containers.RestorePropertyManagers(ref Properties, savedPropertyManagers, level + 1, 0, reverseOperations);
		}

		void IPropertyManagerContainer.RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
		{
			RestorePropertyManagers(savedPropertyManagers, level, index, reverseOperations);
		}

		protected virtual void ResetDirty()
		{
			// Properties is passed by reference, so the container collection can update this
			// field's manager together with the nested ones.
			var containers = GetPropertyManagerContainers();

			containers.ResetDirty(ref Properties);
		}

		void IPropertyManagerContainer.ResetDirty()
		{
			ResetDirty();
		}

		protected virtual void MakeSetDirty()
		{
			var containers = GetPropertyManagerContainers();
			
			containers.MakeSetDirty(ref Properties);
		}

		void IPropertyManagerContainer.MakeSetDirty()
		{
			MakeSetDirty();
		}

		#region IPersistable Members

		void IPersistable.Save(IPersistWriter writer)
		{
			Save(writer);
		}

		[CLSCompliant(false)]
		protected virtual void Save(IPersistWriter writer)
		{
			bool isPrivate = false;
			if (isPrivate)
				return;

			// The manager's own state is written first. Load calls Properties.Load first, and
			// every ShouldSerialize check after it depends on that state.
			Properties.Save(writer);

			PersistableStyle style = writer.Style;

			// Written without a ShouldSerialize check, like the other indices listed when
			// Properties is created. Load reads Type before anything else.
			writer.Write("Type", m_type);

			if (Properties.ShouldSerialize(writer, PropertyIndex.DataPath)) writer.Write("DataPath", m_dataPath);
			if (Properties.ShouldSerialize(writer, PropertyIndex.Visible)) writer.Write("Visible", m_visible);
			if (Properties.ShouldSerialize(writer, PropertyIndex.DisplayName)) writer.Write("DisplayName", m_displayName);
			if (Properties.ShouldSerialize(writer, PropertyIndex.ParentField)) writer.WriteObject("ParentField", m_parentField, null);
			if (Properties.ShouldSerialize(writer, PropertyIndex.SortDirection)) writer.WriteEnum("SortDirection", (ulong)m_sortDirection, typeof(SortDirection));
			// SortingExpression and AggregationMethodList are always written, even when they are
			// null.
			writer.WriteObject("SortingExpression", m_sortingExpression, null);
			if (Properties.ShouldSerialize(writer, PropertyIndex.IsMeasure)) writer.Write("IsMeasure", m_isMeasure);
			if (Properties.ShouldSerialize(writer, PropertyIndex.NullUsage)) writer.WriteEnum("NullUsage", (ulong)m_nullUsage, typeof(NullUsage));
			if (Properties.ShouldSerialize(writer, PropertyIndex.CanFilterBy)) writer.Write("CanFilterBy", m_canFilterBy);
			if (Properties.ShouldSerialize(writer, PropertyIndex.CanGroupBy)) writer.Write("CanGroupBy", m_canGroupBy);
			if (Properties.ShouldSerialize(writer, PropertyIndex.CanSortBy)) writer.Write("CanSortBy", m_canSortBy);
			if (Properties.ShouldSerialize(writer, PropertyIndex.ReadOnly)) writer.Write("ReadOnly", m_readOnly);
			if (Properties.ShouldSerialize(writer, PropertyIndex.IsKey)) writer.Write("IsKey", m_isKey);
			if (Properties.ShouldSerialize(writer, PropertyIndex.Culture)) writer.Write("Culture", m_culture);
			if (Properties.ShouldSerialize(writer, PropertyIndex.ID)) writer.Write("ID", m_id);
			writer.WriteCollection("AggregationMethodList", m_aggregationMethodList, typeof(List<IAggregationMethod>), null);
			if (Properties.ShouldSerialize(writer, PropertyIndex.GroupMembershipList)) writer.WriteCollection("GroupMembershipList", m_groupMembershipList, typeof(GroupMembershipCollection), null);
			
			// Always written, even with zero items, because Load reads the DynamicProperties
			// element whenever ShouldSerialize allows it.
			SaveDynamicProperties(writer);

			if (Properties.ShouldSerialize(writer, PropertyIndex.Format)) writer.Write("Format", m_format);
			if (Properties.ShouldSerialize(writer, PropertyIndex.CanPivotBy)) writer.Write("CanPivotBy", m_canPivotBy);

			// Always written, which matches index 21 in the list of always-serialized properties
			// given to the property manager.
			writer.Write("PropertyDescriptorCountInternal", PropertyDescriptorCountInternal);			
		
			// Must stay last, because AfterLoad reads SerializeNull and NullValue after every
			// other property.
			AfterSave(writer);
		}

		void IPersistable.Load(IPersistReader reader)
		{
			Load(reader);
		}

		[CLSCompliant(false)]
		protected virtual void Load(IPersistReader reader)
		{
			bool isPrivate = false;
			if (isPrivate)
				return;

			// Must come first. The ShouldSerialize checks below depend on the state that this call
			// reads.
			Properties.Load(reader);

			PersistableStyle style = reader.Style;
			// Outside the default style, a property missing from the stream is reset to its
			// default rather than left unchanged.
			bool resetMissingProperties = (style & PersistableStyle.KeepOldValues) == 0;
			bool isPropertyRead = false;

			// special property pre-processing

			if (Properties.ShouldSerialize(reader, PropertyIndex.Type))
			{
				Type tempvalue = null;
				isPropertyRead = reader.Read("Type", ref tempvalue);

				if (isPropertyRead)
					m_type = (Type)tempvalue;
			}

			// Type is read before the other properties.
			if (resetMissingProperties && !isPropertyRead)
				m_type = null;

			// standard properties
			isPropertyRead = false;
	
			// Each property below follows the same pattern. It is read only if ShouldSerialize
			// allows it, stored only if the read succeeded, and otherwise reset to its default
			// when missing properties are reset. isPropertyRead is cleared between properties so
			// that one property's result never leaks into the next.
			if (Properties.ShouldSerialize(reader, PropertyIndex.DataPath))
			{
				string tempvalue = null;
				isPropertyRead = reader.Read("DataPath", ref tempvalue);

				if (isPropertyRead)
					m_dataPath = Properties.Set<string>(tempvalue, PropertyIndex.DataPath);

			}
			
			if (resetMissingProperties && !isPropertyRead)
				ResetDataPath();

			isPropertyRead = false;
	
			if (Properties.ShouldSerialize(reader, PropertyIndex.Visible))
			{
				bool tempvalue = false;
				isPropertyRead = reader.Read("Visible", ref tempvalue);

				if (isPropertyRead)
					m_visible = Properties.Set<bool>(tempvalue, PropertyIndex.Visible);

			}
			
			if (resetMissingProperties && !isPropertyRead)
				ResetVisible();

			isPropertyRead = false;
	
			if (Properties.ShouldSerialize(reader, PropertyIndex.DisplayName))
			{
				string tempvalue = null;
				isPropertyRead = reader.Read("DisplayName", ref tempvalue);

				if (isPropertyRead)
					m_displayName = Properties.Set<string>(tempvalue, PropertyIndex.DisplayName);

			}
			
			if (resetMissingProperties && !isPropertyRead)
				ResetDisplayName();

			isPropertyRead = false;
	
			if (Properties.ShouldSerialize(reader, PropertyIndex.ParentField))
			{
				// The current parent is passed in as the object to fill, so ReadObject can load
				// into it instead of creating a new field.
				DataField tempvalue = (DataField)m_parentField;
				tempvalue = (DataField)reader.ReadObject("ParentField", tempvalue, null, out isPropertyRead);

				if (isPropertyRead)
					m_parentField = Properties.Set<DataField>(tempvalue, PropertyIndex.ParentField);

			}
			
			if (resetMissingProperties && !isPropertyRead)
				m_parentField = Properties.Reset<DataField>(PropertyIndex.ParentField, null);

			isPropertyRead = false;
	
			if (Properties.ShouldSerialize(reader, PropertyIndex.SortDirection))
			{
				// The enum comes back as a number and is cast through int to the enum type.
				SortDirection tempvalue = (SortDirection)(int)reader.ReadEnum("SortDirection", typeof(SortDirection), out isPropertyRead);

				if (isPropertyRead)
					m_sortDirection = Properties.Set<SortDirection>(tempvalue, PropertyIndex.SortDirection);

			}
			
			if (resetMissingProperties && !isPropertyRead)
				ResetSortDirection();

			isPropertyRead = false;
	
			if (Properties.ShouldSerialize(reader, PropertyIndex.SortingExpression))
			{
				IDataFieldSortingExpression tempvalue = (IDataFieldSortingExpression)reader.ReadObject("SortingExpression", m_sortingExpression, null, out isPropertyRead);
				
				// Like the setter, the loaded expression is stored without being recorded in the
				// property manager.
				if (isPropertyRead)
					m_sortingExpression = tempvalue;

			}
			
			if (resetMissingProperties && !isPropertyRead)
				m_sortingExpression = null;

			isPropertyRead = false;
	
			if (Properties.ShouldSerialize(reader, PropertyIndex.IsMeasure))
			{
				bool tempvalue = false;
				isPropertyRead = reader.Read("IsMeasure", ref tempvalue);

				if (isPropertyRead)
					m_isMeasure = Properties.Set<bool>(tempvalue, PropertyIndex.IsMeasure);

			}
			
			if (resetMissingProperties && !isPropertyRead)
				ResetIsMeasure();

			isPropertyRead = false;
	
			if (Properties.ShouldSerialize(reader, PropertyIndex.NullUsage))
			{
				NullUsage tempvalue = (NullUsage)(int)reader.ReadEnum("NullUsage", typeof(NullUsage), out isPropertyRead);

				if (isPropertyRead)
					m_nullUsage = Properties.Set<NullUsage>(tempvalue, PropertyIndex.NullUsage);

			}
			
			if (resetMissingProperties && !isPropertyRead)
				ResetNullUsage();

			isPropertyRead = false;
	
			if (Properties.ShouldSerialize(reader, PropertyIndex.CanFilterBy))
			{
				bool tempvalue = false;
				isPropertyRead = reader.Read("CanFilterBy", ref tempvalue);

				if (isPropertyRead)
					m_canFilterBy = Properties.Set<bool>(tempvalue, PropertyIndex.CanFilterBy);

			}
			
			if (resetMissingProperties && !isPropertyRead)
				ResetCanFilterBy();

			isPropertyRead = false;
	
			if (Properties.ShouldSerialize(reader, PropertyIndex.CanGroupBy))
			{
				bool tempvalue = false;
				isPropertyRead = reader.Read("CanGroupBy", ref tempvalue);

				if (isPropertyRead)
					m_canGroupBy = Properties.Set<bool>(tempvalue, PropertyIndex.CanGroupBy);

			}
			
			if (resetMissingProperties && !isPropertyRead)
				ResetCanGroupBy();

			isPropertyRead = false;
	
			if (Properties.ShouldSerialize(reader, PropertyIndex.CanSortBy))
			{
				bool tempvalue = false;
				isPropertyRead = reader.Read("CanSortBy", ref tempvalue);

				if (isPropertyRead)
					m_canSortBy = Properties.Set<bool>(tempvalue, PropertyIndex.CanSortBy);

			}

			if (resetMissingProperties && !isPropertyRead)
				ResetCanSortBy();

			isPropertyRead = false;
	
			if (Properties.ShouldSerialize(reader, PropertyIndex.ReadOnly))
			{
				bool tempvalue = false;
				isPropertyRead = reader.Read("ReadOnly", ref tempvalue);

				if (isPropertyRead)
					m_readOnly = Properties.Set<bool>(tempvalue, PropertyIndex.ReadOnly);

			}
			
			if (resetMissingProperties && !isPropertyRead)
				ResetReadOnly();

			isPropertyRead = false;
	
			if (Properties.ShouldSerialize(reader, PropertyIndex.IsKey))
			{
				bool tempvalue = false;
				isPropertyRead = reader.Read("IsKey", ref tempvalue);

				if (isPropertyRead)
					m_isKey = Properties.Set<bool>(tempvalue, PropertyIndex.IsKey);

			}
			
			if (resetMissingProperties && !isPropertyRead)
				ResetIsKey();

			isPropertyRead = false;
	
			if (Properties.ShouldSerialize(reader, PropertyIndex.Culture))
			{
				CultureInfo tempvalue = null;
				isPropertyRead = reader.Read("Culture", ref tempvalue);

				if (isPropertyRead)
					m_culture = Properties.Set<CultureInfo>(tempvalue, PropertyIndex.Culture);

			}
			
			if (resetMissingProperties && !isPropertyRead)
				ResetCulture();

			isPropertyRead = false;
	
			if (Properties.ShouldSerialize(reader, PropertyIndex.ID))
			{
				string tempvalue = null;
				isPropertyRead = reader.Read("ID", ref tempvalue);

				if (isPropertyRead)
					m_id = Properties.Set<string>(tempvalue, PropertyIndex.ID);

			}
			
			if (resetMissingProperties && !isPropertyRead)
				ResetID();

			isPropertyRead = false;
	
			if (Properties.ShouldSerialize(reader, PropertyIndex.AggregationMethodList))
			{
				// The current list is passed in to be filled. When it is null, the getter later
				// rebuilds the list from DefaultAggregationMethodList.
				List<IAggregationMethod> tempvalue = (List<IAggregationMethod>)reader.ReadCollection("AggregationMethodList", m_aggregationMethodList, typeof(List<IAggregationMethod>), null, out isPropertyRead);

				if (isPropertyRead)
					m_aggregationMethodList = tempvalue;

			}
			
			if (resetMissingProperties && !isPropertyRead)
				ResetAggregationMethodList();

			isPropertyRead = false;
	
			if (Properties.ShouldSerialize(reader, PropertyIndex.GroupMembershipList))
			{
				GroupMembershipCollection tempvalue = (GroupMembershipCollection)reader.ReadCollection("GroupMembershipList", m_groupMembershipList, typeof(GroupMembershipCollection), null, out isPropertyRead);

				if (isPropertyRead)
					m_groupMembershipList = Properties.Set<GroupMembershipCollection>(tempvalue, PropertyIndex.GroupMembershipList);

			}
			
			if (resetMissingProperties && !isPropertyRead)
				ResetGroupMembershipList();

			isPropertyRead = false;

			if (Properties.ShouldSerialize(reader, PropertyIndex.DynamicProperties))
			{
				// Dynamic properties are never cleared when missing, and LoadDynamicProperties
				// adds to what is already there.
				LoadDynamicProperties(reader);
			}

			isPropertyRead = false;
	
			if (Properties.ShouldSerialize(reader, PropertyIndex.Format))
			{
				string tempvalue = null;
				isPropertyRead = reader.Read("Format", ref tempvalue);

				if (isPropertyRead)
					m_format = Properties.Set<string>(tempvalue, PropertyIndex.Format);

			}
			
			if (resetMissingProperties && !isPropertyRead)
				ResetFormat();

			isPropertyRead = false;
	
			if (Properties.ShouldSerialize(reader, PropertyIndex.CanPivotBy))
			{
				bool tempvalue = false;
				isPropertyRead = reader.Read("CanPivotBy", ref tempvalue);

				if (isPropertyRead)
					m_canPivotBy = Properties.Set<bool>(tempvalue, PropertyIndex.CanPivotBy);

			}
			
			if (resetMissingProperties && !isPropertyRead)
				ResetCanPivotBy();

			isPropertyRead = false;
	
			if (Properties.ShouldSerialize(reader, PropertyIndex.PropertyDescriptorCountInternal))
			{
				int tempvalue = 0;
				isPropertyRead = reader.Read("PropertyDescriptorCountInternal", ref tempvalue);

				if (isPropertyRead)
					PropertyDescriptorCountInternal = tempvalue;

			}
			
			if (resetMissingProperties && !isPropertyRead)
				PropertyDescriptorCountInternal = 0;
			
			// Must stay last, reading the entries that AfterSave wrote last.
			AfterLoad(reader);
		}

		// property access methods

		[Obfuscation(Exclude = true)]
		private bool ShouldSerializeDataPath()
		{
			// The component model looks for ShouldSerialize and Reset methods by name for each
			// property. Each pair below therefore has to keep its property's exact name, and it
			// decides whether a designer writes the value.
			return Properties.IsSet(PropertyIndex.DataPath);
		}

		/// <summary>
		/// Resets bypass InvalidateData. A caller that resets a value while data is shown has to
		/// invalidate the container itself.
		/// </summary>
		[HiddenAPI]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetDataPath()
		{
			m_dataPath = Properties.Reset<string>(PropertyIndex.DataPath, null);
		}

		[Obfuscation(Exclude = true)]
		private bool ShouldSerializeVisible()
		{
			return Properties.IsSet(PropertyIndex.Visible);
		}

		[HiddenAPI]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetVisible()
		{
			m_visible = Properties.Reset<bool>(PropertyIndex.Visible, true);
		}

		[Obfuscation(Exclude = true)]
		private bool ShouldSerializeDisplayName()
		{
			return Properties.IsSet(PropertyIndex.DisplayName);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[HiddenAPI]
		public void ResetDisplayName()
		{
			m_displayName = Properties.Reset<string>(PropertyIndex.DisplayName, null);
		}

		[Obfuscation(Exclude = true)]
		private bool ShouldSerializeSortDirection()
		{
			return Properties.IsSet(PropertyIndex.SortDirection);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[HiddenAPI]
		public void ResetSortDirection()
		{
			m_sortDirection = Properties.Reset<SortDirection>(PropertyIndex.SortDirection, SortDirection.Ascending);
		}

		[Obfuscation(Exclude = true)]
		private bool ShouldSerializeIsMeasure()
		{
			return Properties.IsSet(PropertyIndex.IsMeasure);
		}

		[HiddenAPI]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetIsMeasure()
		{
			// Goes back to the subclass's DefaultIsMeasure, which is also the fallback of the
			// IsMeasure getter.
			m_isMeasure = Properties.Reset<bool>(PropertyIndex.IsMeasure, DefaultIsMeasure);
		}

		[Obfuscation(Exclude = true)]
		private bool ShouldSerializeNullUsage()
		{
			return Properties.IsSet(PropertyIndex.NullUsage);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[HiddenAPI]
		public void ResetNullUsage()
		{
			m_nullUsage = Properties.Reset<NullUsage>(PropertyIndex.NullUsage, NullUsage.Ignore);
		}

		[Obfuscation(Exclude = true)]
		private bool ShouldSerializeCanFilterBy()
		{
			return Properties.IsSet(PropertyIndex.CanFilterBy);
		}

		[HiddenAPI]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetCanFilterBy()
		{
			m_canFilterBy = Properties.Reset<bool>(PropertyIndex.CanFilterBy, true);
		}

		[Obfuscation(Exclude = true)]
		private bool ShouldSerializeCanGroupBy()
		{
			return Properties.IsSet(PropertyIndex.CanGroupBy);
		}

		[HiddenAPI]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetCanGroupBy()
		{
			m_canGroupBy = Properties.Reset<bool>(PropertyIndex.CanGroupBy, true);
		}

		[Obfuscation(Exclude = true)]
		private bool ShouldSerializeCanSortBy()
		{
			return Properties.IsSet(PropertyIndex.CanSortBy);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[HiddenAPI]
		public void ResetCanSortBy()
		{
			m_canSortBy = Properties.Reset<bool>(PropertyIndex.CanSortBy, true);
		}

		[Obfuscation(Exclude = true)]
		private bool ShouldSerializeReadOnly()
		{
			return Properties.IsSet(PropertyIndex.ReadOnly);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[HiddenAPI]
		public void ResetReadOnly()
		{
			m_readOnly = Properties.Reset<bool>(PropertyIndex.ReadOnly, false);
		}

		[Obfuscation(Exclude = true)]
		private bool ShouldSerializeIsKey()
		{
			return Properties.IsSet(PropertyIndex.IsKey);
		}

		[HiddenAPI]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetIsKey()
		{
			m_isKey = Properties.Reset<bool>(PropertyIndex.IsKey, false);
		}

		[Obfuscation(Exclude = true)]
		private bool ShouldSerializeCulture()
		{
			return Properties.IsSet(PropertyIndex.Culture);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[HiddenAPI]
		public void ResetCulture()
		{
			// Clearing the culture lets the getter fall back again to the container's culture or
			// the current thread culture.
			m_culture = Properties.Reset<CultureInfo>(PropertyIndex.Culture, null);
		}

		[Obfuscation(Exclude = true)]
		private bool ShouldSerializeID()
		{
			return Properties.IsSet(PropertyIndex.ID);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[HiddenAPI]
		public void ResetID()
		{
			m_id = Properties.Reset<string>(PropertyIndex.ID, null);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[HiddenAPI]
		public void ResetAggregationMethodList()
		{
			// The list is not tracked by the property manager, so a reset only drops it. The
			// getter rebuilds it from the defaults on the next read.
			m_aggregationMethodList = null;
		}

		[Obfuscation(Exclude = true)]
		private bool ShouldSerializeGroupMembershipList()
		{
			return Properties.IsSet(PropertyIndex.GroupMembershipList);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[HiddenAPI]
		public void ResetGroupMembershipList()
		{
			// The nested collection is dropped, and the getter rebuilds it from
			// DefaultGroupMembershipList on the next read.
			m_groupMembershipList = Properties.Reset<GroupMembershipCollection>(PropertyIndex.GroupMembershipList, null);
		}

		[Obfuscation(Exclude = true)]
		private bool ShouldSerializeFormat()
		{
			return Properties.IsSet(PropertyIndex.Format);
		}

		[HiddenAPI]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetFormat()
		{
			m_format = Properties.Reset<string>(PropertyIndex.Format, null);
		}

		[Obfuscation(Exclude = true)]
		private bool ShouldSerializeCanPivotBy()
		{
			return Properties.IsSet(PropertyIndex.CanPivotBy);
		}

		[HiddenAPI]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetCanPivotBy()
		{
			m_canPivotBy = Properties.Reset<bool>(PropertyIndex.CanPivotBy, true);
		}

		#endregion

		#region IAggregationMethod support

		/// <summary>
		/// The method currently chosen for this field. Subclasses store and apply it in their own
		/// way.
		/// </summary>
		public abstract IAggregationMethod AggregationMethod
		{
			get;
			set;
		}
			
		/// <summary>
		/// Subclasses choose T and a conversion function and pass both to Aggregate below, together
		/// with the group.
		/// </summary>
		internal protected abstract object AggregateGroup(IDataGroup group);

		/// <summary>
		/// Reads one item ahead so that only the final item is aggregated with last = true, which
		/// LastAggregation relies on. An empty group returns default(T) without calling the
		/// aggregation method. A single item is aggregated once, with index 0 and last = true.
		/// </summary>
		protected T Aggregate<T>(IDataGroup group, IAggregationMethod<T> aggregationMethod, ConversionFunction<T> conversionFunction)
		{
			T result = default(T);
			// The enumerator is advanced one step ahead of the item being aggregated, so the code
			// knows whether the current item is the final one.
			IEnumerator<IDataGroupItem> items = group.GetEnumerator();

			if (!items.MoveNext())
				return result;

			int index = 0;
			IDataGroupItem current = items.Current;
			
			while (items.MoveNext())
			{
				// index counts aggregated positions, including items that AggregateItem skips as
				// null. FirstAggregation therefore keeps its accumulator when the first item is
				// null and ignored.
				result = AggregateItem<T>(current, aggregationMethod, conversionFunction, result, index, false);
				index++;
				current = items.Current;
			}

			// The item held back by the loop is aggregated last with last = true. Example with
			// items a, b and c: a goes in at index 0 and b at index 1, both with last = false,
			// then c at index 2 with last = true.
			result = AggregateItem<T>(current, aggregationMethod, conversionFunction, result, index, true);

			return result;
		}

		private T AggregateItem<T>(IDataGroupItem item, IAggregationMethod<T> aggregationMethod, ConversionFunction<T> conversionFunction, T acum, int index, bool last)
		{
			object value = GetValue(item);

			// A null value either leaves the accumulator unchanged (NullUsage.Ignore) or is
			// replaced by NullValue before conversion.
			if (value == null)
			{
				if (this.NullUsage == NullUsage.Ignore)
					return acum;

				value = NullValue;
			}

			// When a value is replaced, the conversion function receives NullValue, which may
			// itself be null.
			return aggregationMethod.Aggregate(conversionFunction(value), acum, index, last);
		}

		protected abstract IAggregationMethod[] DefaultAggregationMethodList
		{
			get;
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IList<IAggregationMethod> AggregationMethodList
		{
			get 
			{ 
				// Built from the subclass defaults on first read. Callers can then add or remove
				// methods in this list without changing the defaults.
				if (m_aggregationMethodList == null)
					m_aggregationMethodList = new List<IAggregationMethod>(DefaultAggregationMethodList);

				return m_aggregationMethodList;
			}
		}

		/// <summary>
		/// A named aggregation choice. Key identifies the method, for example "First" or "Last",
		/// and DisplayName is its localized label.
		/// </summary>
		public interface IAggregationMethod
		{
			string DisplayName
			{
				get;
			}

			string Key
			{
				get;
			}
		}

		public interface IAggregationMethod<T> : IAggregationMethod
		{
			/// <summary>
			/// Receives the converted value of one item, the result so far (default(T) before the
			/// first item), the item's position and whether it is the final item. It returns the
			/// new result.
			/// </summary>
			T Aggregate(T current, T lastResult, int index, bool last);
		}

		protected class FirstAggregation<T> : IAggregationMethod<T>, IAggregationMethod
		{
			#region IAggregationMethod Members

			public string DisplayName
			{
				// The label comes from localized resources, while Key stays fixed whatever the
				// culture.
				get { return Resources.FirstAggregationMethodName; }
			}

			public string Key
			{
				get { return "First"; }
			}

			public NumericConverter GetCustomConverter(Type type)
			{
				return null;
			}

			public T Aggregate(T current, T lastResult, int index, bool last)
			{
				// Keeps the value seen at index 0 and ignores every later value.
				if (index == 0) return current;
				return lastResult;
			}

			#endregion
		}

		protected class LastAggregation<T> : IAggregationMethod<T>, IAggregationMethod
		{
			#region IAggregationMethod Members

			public string DisplayName
			{
				get { return Resources.LastAggregationMethodName; }
			}

			public string Key
			{
				get { return "Last"; }
			}

			public NumericConverter GetCustomConverter(Type type)
			{
				return null;
			}

			/// <summary>
			/// Example with items 5, 7 and 9: the results after each step are default, default and
			/// 9.
			/// </summary>
			public T Aggregate(T current, T lastResult, int index, bool last)
			{
				// Keeps the previous result until the final item, then takes that item's value.
				if (last) return current;
				return lastResult;
			}

			#endregion
		}

		#endregion

		#region IGrouping support

		/// <summary>
		/// The grouping currently chosen for this field. Subclasses decide how it is stored.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public abstract IGroupMembership GroupMembership
		{
			get;
			set;
		}

		protected abstract DataField.IGroupMembership[] DefaultGroupMembershipList
		{
			get;
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IList<IGroupMembership> GroupMembershipList
		{
			get
			{
				// Built from the subclass defaults on first read, like AggregationMethodList. Save
				// and Load persist the collection itself.
				if (m_groupMembershipList == null)
					m_groupMembershipList = new GroupMembershipCollection(DefaultGroupMembershipList);

				return m_groupMembershipList;
			}
		}

        /// <summary>
        /// Turns a raw field value into T. Aggregation and grouping call it on every value they
        /// see, with the same delegate that GroupMembershipBase&lt;T&gt; stores at Initialize.
        /// </summary>
        public delegate T ConversionFunction<T>(object value);

		/// <summary>
		/// Gets the value of this field for a data item. GetValueDelegatePropertyDescriptor wraps
		/// it as a descriptor.
		/// </summary>
		public delegate object DataFieldDelegate(object item);

		public interface IGroupMembership<T> : IGroupMembership
		{
			/// <summary>
			/// Gives the grouping its conversion function and owning field. This has to happen
			/// before grouping, titles, filters or Culture are used.
			/// </summary>
			void Initialize(ConversionFunction<T> conversionFunction, DataField dataField);
		}

		public interface IGroupMembership
		{
			/// <summary>
			/// A grouping turns field values into groups. Title is the format string whose macros
			/// are expanded for each group, CreateGroupFromValue works in memory, and
			/// GetGroupExpression builds a tree for the expression engine.
			/// </summary>
			string Title
			{
				get; set;
			}

			string Name
			{
				get;
			}

			DataField DataField
			{
				get;
			}

			IComparer GetComparer();
			
			GroupDefinition CreateGroupFromValue(object value, SortDirection sortDirection, DataFieldCollection dataFields);
			IGroupingExpression GetGroupExpression(IEnumerable<DataField> dataFields, SortDirection sortDirection, out bool supported);
			
			ICollection<string> GetAvailableMacros();
		}

		/// <summary>
		/// One group made from a value. Belongs tests whether later values join it, and Title
		/// expands the grouping's format for this group.
		/// </summary>
		public abstract class GroupDefinition
		{
			private FormatStringExpander m_stringExpander;
			private DataFieldCollection m_dataFields;
			private GroupMembershipBase m_groupMembership;

			internal GroupDefinition(FormatStringExpander formatStringExpander, DataFieldCollection dataFields, GroupMembershipBase groupMembership)
			{
				m_stringExpander = formatStringExpander;
				// Binds the expander to this group's macros. An expander shared between groups
				// would expand only the last group's values.
				m_stringExpander.MacroExpander = new FormatStringExpander.MacroExpanderDelegate(ExpandMacro);
				// The field collection is used only to look up macro names as field IDs.
				m_dataFields = dataFields;
				m_groupMembership = groupMembership;
			}

			public abstract bool Belongs(object value);

			/// <summary>
			/// Set by the caller to the data group that this definition describes. Field macros
			/// read their values from it, so it must be set before Title is read.
			/// </summary>
			public IDataGroup Group { get; set; }

			internal FormatStringExpander FormatStringExpander
			{
				get { return m_stringExpander; }
			}

			protected virtual string ExpandFormat(object value)
			{
				return m_groupMembership.ExpandFormat(value);
			}

			public string Title
			{
				// Expanded again on every read, so values of field macros follow the current
				// contents of Group.
				get { return m_stringExpander.Expand(); }
			}

			private FormatStringExpander.IRenderableItem ExpandMacro(FormatStringExpander.ExpandableMacro macro)
			{
				var token = (FormatStringExpander.Token)macro;
				FormatStringExpander.IRenderableItem renderableItem = token.RenderableItem;
				// A macro whose name is a field ID renders that field's value for this group.
				// Other names go to the virtual ExpandMacro. Names that neither handles render as
				// an unknown-macro error text.
				DataField dataField = m_dataFields.Find(token.Value);

				if (dataField != null)
				{
					object value = dataField.GetValue(Group);

					// A renderable item left by an earlier expansion is reused and only its value
					// is replaced.
					if (renderableItem == null)
						renderableItem = dataField.CreateRenderableItem();

					renderableItem.Value = value;
				}
				else
				{
					// Receives either null or the item to fill. Leaving it null makes the code
					// below render the unknown-macro text.
					ExpandMacro(ref renderableItem, token, m_groupMembership.Culture);
				}

				if (renderableItem == null)
					renderableItem = new FormatStringExpander.TextItem(string.Format(Resources.ErrorUnknownMacro, token.Value));

				return renderableItem;
			}

			/// <summary>
			/// The base definition knows no extra macros. Subclasses handle names such as Key, From
			/// and To here.
			/// </summary>
			protected virtual void ExpandMacro(ref FormatStringExpander.IRenderableItem renderableItem, FormatStringExpander.Token token, CultureInfo culture)
			{
			}

			public override string ToString()
			{
				return Title;
			}
		}

		/// <summary>
		/// Holds what every grouping shares: a title format, a name that decides equality, a link
		/// to the field, persistence, and one expander that serves as the template for each group's
		/// title.
		/// </summary>
		public abstract class GroupMembershipBase : IGroupMembership, IPropertyManagerContainer, IPersistable
		{
			private static readonly string[] PropertyNames = new string[] { "Title", "Name" };

			private static class PropertyIndex
			{
				public const int Title = 0;
				public const int Name = 1;
			}
		 
			/// <summary>
			/// Index 1, Name, is always written.
			/// </summary>
			PropertyManager Properties = new PropertyManager(PropertyNames, 1);

			string m_title;
			string m_name;
			FormatStringExpander m_formatStringExpander;

			public GroupMembershipBase()
			{
				// DefaultTitle is read here, in the base constructor, before a subclass's
				// constructor body runs. Overrides must therefore return their text without
				// depending on their own instance state.
				m_formatStringExpander = new FormatStringExpander(DefaultTitle);
			}

			internal void InvalidateData()
			{
				// Forwards to the field, so a change to a grouping resets the data of the
				// container that owns the field. Without a field nothing happens.
				if (this.DataField != null) this.DataField.InvalidateData();
			}
		 
			internal string ExpandFormat(object value)
			{
				// Formats with the field's Format and Culture. Without a field the text is empty,
				// not the raw value.
				if (this.DataField != null) return this.DataField.FormatValue(value);
				return string.Empty;
			}

			public DataField DataField { get; protected set; }
		 
			public string Title
			{
				// Falls back to DefaultTitle while no title has been set.
				get { return Properties.Get(m_title, PropertyIndex.Title, DefaultTitle); }
				set 
				{
					// Also pushes the new text into the expander, so group titles follow it.
					// Setting the same value again does nothing.
					if (m_title != value)
					{
						m_title = Properties.Set(value, PropertyIndex.Title);
						m_formatStringExpander.FormatString = value;
						InvalidateData();
					}
				}
			}

			public string Name
			{
				get 
				{
					// Never returns null, so Equals and GetHashCode can be called safely on a
					// grouping without a name.
					return m_name ?? string.Empty;
				}
				set 
				{
					if (m_name != value)
					{
						m_name = Properties.Set(value, PropertyIndex.Name);
						InvalidateData();
					}
				}
			}

			public CultureInfo Culture
			{
				// Reads the field's culture, so the grouping has to be initialized with a field
				// first, or this throws.
				get { return this.DataField.Culture; }
			}
		 
			IComparer IGroupMembership.GetComparer()
			{
				return GetComparer();
			}
		 
			IGroupingExpression IGroupMembership.GetGroupExpression(IEnumerable<DataField> dataFields, SortDirection sortDirection, out bool supported)
			{
				return GetGroupExpression(dataFields, sortDirection, out supported);
			}
		 
			GroupDefinition IGroupMembership.CreateGroupFromValue(object value, SortDirection sortDirection, DataFieldCollection dataFields)
			{
				return CreateGroupFromValue(value, sortDirection, m_formatStringExpander, dataFields);
			}
		 
			ICollection<string> IGroupMembership.GetAvailableMacros()
			{
				// Starts from the subclass's own macros, such as Key, or From and To for
				// intervals, then adds the ID of each visible field in the container.
				ICollection<string> macros = GetMacros();

				if (this.DataField != null)
				{
					// Assumes Container is set whenever DataField is set. Only visible fields are
					// offered as macros.
					DataFieldCollection dataFields = this.DataField.Container.DataFields;

					foreach (DataField field in dataFields)
					{
						if (field.Visible)
							macros.Add(field.ID);
					}
				}

				return macros;
			}
		 
			protected virtual ICollection<string> GetMacros()
			{
				return new List<string> { "Key" };
			}
		 
			protected virtual IComparer GetComparer()
			{
				// By default groups are ordered with the field's own comparer, where null and
				// DBNull come before other values.
				return this.DataField;
			}
			
			protected abstract IGroupingExpression GetGroupExpression(IEnumerable<DataField> dataFields, SortDirection sortDirection, out bool supported);
			protected abstract GroupDefinition CreateGroupFromValue(object value, SortDirection sortDirection, FormatStringExpander formatStringExpander, DataFieldCollection dataFields);
			protected abstract string DefaultTitle { get; }
		 
			public override string ToString()
			{
				return Name;
			}

			public override bool Equals(object obj)
			{
				var other = obj as IGroupMembership;

				if (other == null) return false;

				// Groupings are equal when their names are equal, regardless of type or settings.
				// GetHashCode uses the same rule.
				return Name.Equals(other.Name);
			}

			public override int GetHashCode()
			{
				// Based on Name, which is never null, so it stays consistent with Equals.
				return Name.GetHashCode();
			}

			#region IPropertyManagerContainer Members

			PropertyManager.ContainerCollection GetPropertyManagerContainers()
			{
				return null;
			}

			[CLSCompliant(false)]
			protected virtual void ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
			{
				// A plain grouping has no nested containers, so its own manager alone decides both
				// flags.
				Properties.SaveState(savedPropertyManagers, level, index);

				isAnyPropertySet = Properties.IsAnySet;
				isAnyPropertyDirty = Properties.IsAnyDirty;
			}

			void IPropertyManagerContainer.ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
			{
				ResolveNestedProperties(savedPropertyManagers, level, index, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);
			}

			[CLSCompliant(false)]
			protected virtual void RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
			{
				Properties.RestoreFromState(savedPropertyManagers, level, index);
			}

			void IPropertyManagerContainer.RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
			{
				RestorePropertyManagers(savedPropertyManagers, level, index, reverseOperations);
			}

			protected virtual void ResetDirty()
			{
				Properties.ResetDirty();
			}

			void IPropertyManagerContainer.ResetDirty()
			{
				ResetDirty();
			}

			protected virtual void MakeSetDirty()
			{
				Properties.MakeSetDirty();
			}

			void IPropertyManagerContainer.MakeSetDirty()
			{
				MakeSetDirty();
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
				bool isPrivate = false;
				if (isPrivate)
					return;

				Properties.Save(writer);

				PersistableStyle style = writer.Style;

				// The value written comes from the getter, but only when the title has been set. A
				// title that was never set is not written and falls back to DefaultTitle on load.
				if (Properties.ShouldSerialize(writer, PropertyIndex.Title)) writer.Write("Title", this.Title);
				
				// Name is always written. That matches index 1 in the property manager's
				// constructor.
				writer.Write("Name", m_name);
			}

			void IPersistable.Load(IPersistReader reader)
			{
				Load(reader);
			}

			[CLSCompliant(false)]
			protected virtual void Load(IPersistReader reader)
			{
				bool isPrivate = false;
				if (isPrivate)
					return;

				Properties.Load(reader);

				PersistableStyle style = reader.Style;
				bool resetMissingProperties = (style & PersistableStyle.KeepOldValues) == 0;
				bool isPropertyRead = false;

				// standard properties
				isPropertyRead = false;

				if (Properties.ShouldSerialize(reader, PropertyIndex.Title))
				{
					string tempvalue = null;
					isPropertyRead = reader.Read("Title", ref tempvalue);

					if (isPropertyRead)
						this.Title = Properties.Set<string>(tempvalue, PropertyIndex.Title);
				}

				if (resetMissingProperties && !isPropertyRead)
					ResetTitle();

				isPropertyRead = false;

				if (Properties.ShouldSerialize(reader, PropertyIndex.Name))
				{
					string tempvalue = null;
					isPropertyRead = reader.Read("Name", ref tempvalue);

					if (isPropertyRead)
						m_name = tempvalue;

				}

				if (resetMissingProperties && !isPropertyRead)
					m_name = null;
			}

			[Obfuscation(Exclude = true)]
			private bool ShouldSerializeTitle()
			{
				return Properties.IsSet(PropertyIndex.Title);
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			[HiddenAPI]
			public void ResetTitle()
			{
				// Goes through the Title setter so that the expander and data are updated too.
				this.Title = Properties.Reset<string>(PropertyIndex.Title, this.DefaultTitle);
			}

			#endregion
		 }

		/// <summary>
		/// Adds the typed conversion function and filter-condition building on top of
		/// GroupMembershipBase.
		/// </summary>
		public abstract class GroupMembershipBase<T> : GroupMembershipBase, IGroupMembership<T>, IGroupMembership, IPersistable, IGroupMembershipEx
		{
			protected ConversionFunction<T> ConversionFunction { get; private set; }
		 
			void IGroupMembership<T>.Initialize(ConversionFunction<T> conversionFunction, DataField dataField)
			{
				// The same conversion function later reaches every GroupDefinition that this
				// grouping creates.
				this.ConversionFunction = conversionFunction;
				this.DataField = dataField;
			}

			IOperand<bool> IGroupMembershipEx.CreateFilterCondition(ILeafOperand left, ILeafOperand right)
			{
				return CreateFilterConditionInternal(left, right);
			}

			protected virtual IOperand<bool> CreateFilterConditionInternal(ILeafOperand left, ILeafOperand right)
			{
				// Null means that this grouping supplies no filter condition. Subclasses override
				// this to filter by their own kind of group.
				return null;
			}

			protected IOperand<bool> CreateConditionOperand(string operationKey, ILeafOperand left, ILeafOperand right)
			{
				// Builds a binary comparison named by operationKey, such as "equal", for operands
				// of type T. The cast assumes that the built operation implements IBinaryOperation
				// and yields a bool result.
				var condition = (IBinaryOperation)OperationBuilder.BuildOperation(operationKey, typeof(T));

				condition.LeftHandOperand = left;
				condition.RightHandOperand = right;

				return (IOperand<bool>)condition;
			}

			protected virtual Control GetInputControlsInternal()
			{
				// The input control is bound to this grouping, so edits in the control act on it
				// directly.
				return new GroupMembershipUserControl() { GroupMembership = this };
			}

			Control IGroupMembershipEx.GetInputControls()
			{
				return GetInputControlsInternal();
			}
		}

		// EqualValueGrouping
		public class EqualValueGrouping<T> : GroupMembershipBase<T>, IPropertyManagerContainer
		{
			/// <summary>
			/// Has no properties of its own. The empty manager still takes its place in the save
			/// and restore chain, so that the levels line up with subclasses that do add
			/// properties.
			/// </summary>
			private static readonly string[] PropertyNames = new string[] { };

			PropertyManager Properties = new PropertyManager(PropertyNames);

			/// <summary>
			/// One group per distinct converted value. Title macros use the Key held here.
			/// </summary>
			private class GroupDefinitionByKey : GroupDefinition
			{
				public const string DefaultTitleFormat = "{Key}";

				public GroupDefinitionByKey(T key, ConversionFunction<T> conversionFunction, FormatStringExpander expander, DataFieldCollection dataFields, GroupMembershipBase groupMembership)
					: base(expander, dataFields, groupMembership)
				{
					this.Key = key;
					this.m_conversionFunction = conversionFunction;
				}

				public T Key { get; private set; }

				ConversionFunction<T> m_conversionFunction;

				public override bool Belongs(object value)
				{
					// The tested value is converted with the same function that made the key, so
					// both sides compare as T.
					T key = m_conversionFunction(value);

					// The reference test also matches two null keys. That gives all null values
					// one group, whose title is NullGroupTitle.
					if (!object.ReferenceEquals(this.Key, key))
					{
						if (this.Key != null)
						{
							// Value types are boxed here, so equality goes through Equals rather
							// than through the reference test.
							if (!this.Key.Equals(key))
								return false;
						}
						else
							return false;
					}

					return true;
				}

				protected override void ExpandMacro(ref FormatStringExpander.IRenderableItem renderableItem, FormatStringExpander.Token token, CultureInfo culture)
				{
					if (token.Value == "Key")
					{
						if (renderableItem == null)
							renderableItem = new FormatStringExpander.TextItem();

						// A null key shows the null-group resource text. Any other key is
						// formatted with the field's Format and Culture.
						renderableItem.Value = (this.Key == null) ? Resources.NullGroupTitle : ExpandFormat(this.Key);
					}
				}
			}

			protected override GroupDefinition CreateGroupFromValue(object value, SortDirection sortDirection, FormatStringExpander formatStringExpander, DataFieldCollection dataFields)
			{
				formatStringExpander.ParseXmlIfNeeded();
				// Each group needs its own expander, because the GroupDefinition constructor binds
				// MacroExpander to that group. Parsing before cloning means the parse happens
				// once, on the shared expander.
				formatStringExpander = (FormatStringExpander)((ICloneable)formatStringExpander).Clone();
				
				// The key is converted once, here. Belongs then converts each tested value with
				// the same function.
				return new GroupDefinitionByKey(this.ConversionFunction(value), this.ConversionFunction, formatStringExpander, dataFields, this);
			}

			protected override IGroupingExpression GetGroupExpression(IEnumerable<DataField> dataFields, SortDirection sortDirection, out bool supported)
			{
				// Reports the grouping as supported but offers no expression tree.
				supported = true;

				return null;
			}

			protected override IOperand<bool> CreateFilterConditionInternal(ILeafOperand left, ILeafOperand right)
			{
				return CreateConditionOperand("equal", left, right);
			}

			protected override string DefaultTitle
			{
				get { return "{Key}"; }
			}

			#region IPropertyManagerContainer Members

			PropertyManager.ContainerCollection GetPropertyManagerContainers()
			{
				return null;
			}

			[CLSCompliant(false)]
			protected override void ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
			{
				Properties.SaveState(savedPropertyManagers, level, index);

				// The subclass's state is saved at this level and the base at level + 1, index 0.
				// The flags from both are ORed together. Every grouping subclass below repeats
				// this pattern, so each inheritance layer sits one level deeper.
				base.ResolveNestedProperties(savedPropertyManagers, level + 1, 0, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);

				isAnyPropertySet |= Properties.IsAnySet;
				isAnyPropertyDirty |= Properties.IsAnyDirty;
			}

			[CLSCompliant(false)]
			protected override void RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
			{
				Properties.RestoreFromState(savedPropertyManagers, level, index);

				base.RestorePropertyManagers(savedPropertyManagers, level + 1, 0, reverseOperations);
			}

			protected override void ResetDirty()
			{
				base.ResetDirty();

				Properties.ResetDirty();
			}

			protected override void MakeSetDirty()
			{
				base.MakeSetDirty();

				Properties.MakeSetDirty();
			}

			#endregion

			#region IPersistable Members

			[CLSCompliant(false)]
			protected override void Save(IPersistWriter writer)
			{
				// The base is saved first, and Load reads the base first, so the two orders match.
				base.Save(writer);

				bool isPrivate = false;

				if (isPrivate)
					return;

				Properties.Save(writer);
			}

			[CLSCompliant(false)]
			protected override void Load(IPersistReader reader)
			{
				base.Load(reader);

				bool isPrivate = false;

				if (isPrivate)
					return;

				Properties.Load(reader);
			}
			
			#endregion
		}

		// ConstantGrouping
		public class ConstantGrouping<T> : GroupMembershipBase<T>, IPropertyManagerContainer, IConstantGrouping
		{
			/// <summary>
			/// All rows fall into a single group, both in memory and in the expression engine.
			/// </summary>
			private static readonly string[] PropertyNames = new string[] { };

			PropertyManager Properties = new PropertyManager(PropertyNames);

			private class ConstantGroupDefinition : GroupDefinition
			{
				public ConstantGroupDefinition(FormatStringExpander expander, DataFieldCollection dataFields, GroupMembershipBase groupMembership)
					: base(expander, dataFields, groupMembership) { }

				public override bool Belongs(object value)
				{
					// Every value belongs, so the first group created collects all rows.
					return true;
				}
			}

			private sealed class ConstantComparer : IComparer
			{
				#region IComparer Members

				public int Compare(object x, object y)
				{
					// Treats all values as equal, which keeps the source order inside the single
					// group.
					return 0;
				}

				#endregion
			}

			private static ConstantComparer g_constantComparer;

			protected override IGroupingExpression GetGroupExpression(IEnumerable<DataField> dataFields, SortDirection sortDirection, out bool supported)
			{
				var exp = new TreeGroupingExpression();

				// Every row gets the same constant key, so all rows form one group.
				exp.Tree = new StringLeaf() { Value = Resources.AllGroupTitle };

				supported = true;

				return exp;
			}

			protected override GroupDefinition CreateGroupFromValue(object value, SortDirection sortDirection, FormatStringExpander formatStringExpander, DataFieldCollection dataFields)
			{
				formatStringExpander.ParseXmlIfNeeded();
				formatStringExpander = (FormatStringExpander)((ICloneable)formatStringExpander).Clone();
				
				// The value is not used, because every group made here is identical.
				return new ConstantGroupDefinition(formatStringExpander, dataFields, this);
			}

			/// <summary>
			/// ConstantComparer has no state, so one instance is shared by all constant groupings.
			/// </summary>
			protected override IComparer GetComparer()
			{
				if (g_constantComparer == null)
					g_constantComparer = new ConstantComparer();

				return g_constantComparer;
			}

			protected override string DefaultTitle
			{
				// The default title comes from a localized resource rather than from Key, since
				// this grouping has no key macro of its own.
				get { return Resources.ConstantGroupingDefaultTitle; }
			}

			#region IPropertyManagerContainer Members

			PropertyManager.ContainerCollection GetPropertyManagerContainers()
			{
				return null;
			}

			[CLSCompliant(false)]
			protected override void ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
			{
				Properties.SaveState(savedPropertyManagers, level, index);

				base.ResolveNestedProperties(savedPropertyManagers, level + 1, 0, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);

				isAnyPropertySet |= Properties.IsAnySet;
				isAnyPropertyDirty |= Properties.IsAnyDirty;
			}

			[CLSCompliant(false)]
			protected override void RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
			{
				Properties.RestoreFromState(savedPropertyManagers, level, index);

				base.RestorePropertyManagers(savedPropertyManagers, level + 1, 0, reverseOperations);
			}

			protected override void ResetDirty()
			{
				base.ResetDirty();

				Properties.ResetDirty();
			}

			protected override void MakeSetDirty()
			{
				base.MakeSetDirty();

				Properties.MakeSetDirty();
			}

			#endregion

			#region IPersistable Members

			[CLSCompliant(false)]
			protected override void Save(IPersistWriter writer)
			{
				base.Save(writer);

				bool isPrivate = false;

				if (isPrivate)
					return;

				Properties.Save(writer);
			}

			[CLSCompliant(false)]
			protected override void Load(IPersistReader reader)
			{
				base.Load(reader);

				bool isPrivate = false;

				if (isPrivate)
					return;

				Properties.Load(reader);
			}

			#endregion
		}

		// EqualKeyGrouping
		public abstract class EqualKeyGrouping<TKey, TValue> : GroupMembershipBase<TValue?>, IPropertyManagerContainer, IComparer
			where TKey : struct, IComparable<TKey>
			where TValue : struct, IComparable<TValue>
		{
			/// <summary>
			/// Groups nullable values by a TKey key that a subclass derives from each value.
			/// Comparison, group creation and filtering all use that key.
			/// </summary>
			private static readonly string[] PropertyNames = new string[] { "StringExpander" };

			private static class PropertyIndex
			{
				public const int StringExpander = 0;
			}

			/// <summary>
			/// Index 0, StringExpander, is always written.
			/// </summary>
			PropertyManager Properties = new PropertyManager(PropertyNames, 0);

			protected abstract TKey? GetKeyFromValue(TValue value);
			protected abstract GroupDefinition CreateGroupFromKey(TKey? key, SortDirection sortDirection, FormatStringExpander formatStringExpander, DataFieldCollection dataFields);

			public FormatStringExpander StringExpander { get; set; }

			protected override GroupDefinition CreateGroupFromValue(object value, SortDirection sortDirection, FormatStringExpander formatStringExpander, DataFieldCollection dataFields)
			{
				// Goes through the object overload below, so null and DBNull become a null key
				// before the typed overload runs.
				TKey? key = GetKeyFromValue(value);

				return CreateGroupFromKey(key, sortDirection, formatStringExpander, dataFields);
			}

			protected override IOperand<bool> CreateFilterConditionInternal(ILeafOperand left, ILeafOperand right)
			{
				// Filters by key equality. The right value is reduced to its key before it is
				// compared.
				return CreateConditionOperand("equal", left, this.DataField.CreateLeafOperand(GetKeyFromValue(right.Value)));
			}

			protected internal TKey? GetKeyFromValue(object value)
			{
				TKey? key = null;

				// null and DBNull both map to a null key.
				if (value != null && !(value is DBNull))
				{
					// When the conversion yields null for a non-null input, Convert.ChangeType
					// turns the raw value into TKey. It throws for values that cannot be
					// converted.
					TValue? converted = this.ConversionFunction(value);

					// ConversionFunction returns TValue?, so a value it cannot convert comes back
					// empty and takes the Convert.ChangeType path.
					if (!converted.HasValue)
						key = (TKey?)Convert.ChangeType(value, typeof(TKey));
					else
						key = GetKeyFromValue(converted.Value);
				}

				return key;
			}

			protected internal static int Compare(TKey? x, TKey? y)
			{
				// Null keys sort first, and two null keys compare equal.
				if (!x.HasValue)
					return y.HasValue ? -1 : 0;

				if (!y.HasValue)
					return 1;

				// Both keys have values here, so the plain CompareTo of TKey decides.
				return Compare(x.Value, y.Value);
			}

			protected internal static int Compare(TKey x, TKey y)
			{
				return x.CompareTo(y);
			}

			protected override IComparer GetComparer()
			{
				// The grouping is its own comparer, so values that share a key sort as equal.
				return this;
			}

			int IComparer.Compare(object x, object y)
			{
				return CompareObjects(x, y);
			}

			protected virtual int CompareObjects(object x, object y)
			{
				TKey? left = GetKeyFromValue(x);
				TKey? right = GetKeyFromValue(y);

				return Compare(left, right);
			}

			#region IPropertyManagerContainer Members

			PropertyManager.ContainerCollection GetPropertyManagerContainers()
			{
				return null;
			}

			[CLSCompliant(false)]
			protected override void ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
			{
				Properties.SaveState(savedPropertyManagers, level, index);

				base.ResolveNestedProperties(savedPropertyManagers, level + 1, 0, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);

				isAnyPropertySet |= Properties.IsAnySet;
				isAnyPropertyDirty |= Properties.IsAnyDirty;
			}

			[CLSCompliant(false)]
			protected override void RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
			{
				Properties.RestoreFromState(savedPropertyManagers, level, index);

				base.RestorePropertyManagers(savedPropertyManagers, level + 1, 0, reverseOperations);
			}

			protected override void ResetDirty()
			{
				base.ResetDirty();

				Properties.ResetDirty();
			}

			protected override void MakeSetDirty()
			{
				base.MakeSetDirty();

				Properties.MakeSetDirty();
			}

			#endregion

			#region IPersistable Members

			[CLSCompliant(false)]
			protected override void Save(IPersistWriter writer)
			{
				base.Save(writer);

				bool isPrivate = false;

				if (isPrivate)
					return;

				Properties.Save(writer);

				PersistableStyle style = writer.Style;

				// Always written, which matches index 0 in the manager's always-serialized list.
				writer.WriteObject("StringExpander", this.StringExpander, typeof(FormatStringExpander));
			}

			[CLSCompliant(false)]
			protected override void Load(IPersistReader reader)
			{
				base.Load(reader);

				bool isPrivate = false;

				if (isPrivate)
					return;

				Properties.Load(reader);

				PersistableStyle style = reader.Style;
				bool resetMissingProperties = (style & PersistableStyle.KeepOldValues) == 0;
				bool isPropertyRead = false;

				if (Properties.ShouldSerialize(reader, PropertyIndex.StringExpander))
				{
					FormatStringExpander tempvalue = (FormatStringExpander)reader.ReadObject("StringExpander", this.StringExpander, typeof(FormatStringExpander), out isPropertyRead);

					if (isPropertyRead)
						this.StringExpander = tempvalue;
				}

				if (resetMissingProperties && !isPropertyRead)
					this.StringExpander = null;
			}

			#endregion
		}

		/// <summary>
		/// Splits values into ranges. Each value is mapped to a bucket start, end and title for the
		/// current sort direction, null values get a group of their own, and the same buckets are
		/// built as expression trees for the expression engine.
		/// </summary>
		public abstract class IntervalGrouping<T> : EqualValueGrouping<T?>, IPropertyManagerContainer, IComparer
			where T : struct, IComparable<T>
		{
			private static readonly string[] PropertyNames = new string[]
			{
				"Origin",
				"OriginMode",
				"OpenEndPoint",
				"PrecisionDigits",
				"Epsilon"
			};
			private static class PropertyIndex
			{
				public const int Origin = 0;
				public const int OriginMode = 1;
				public const int OpenEndPoint = 2;
				public const int PrecisionDigits = 3;
				public const int Epsilon = 4;
			}

			/// <summary>
			/// Origin, PrecisionDigits and Epsilon are the indices listed here, and Save writes
			/// them without a ShouldSerialize check.
			/// </summary>
			PropertyManager Properties = new PropertyManager(PropertyNames,
			                                                 0, 3, 4);
			

			private EndPoint m_openEndPoint;
			private IntervalOriginMode m_originMode;
			/// <summary>
			/// The value used as origin. In FirstRecord mode it is overwritten by the first value
			/// seen until DataOriginIsKnown is cleared.
			/// </summary>
			private T m_origin;
			/// <summary>
			/// Set once the first value has fixed the origin in FirstRecord mode. Other modes
			/// ignore it, except Fixed, which counts as always known.
			/// </summary>
			private bool m_originIsKnown;

			public IntervalGrouping()
			{
				// The constructor defaults differ from the load defaults. A load that resets
				// missing values sets both to 0.
				Epsilon = 1e-10; PrecisionDigits = 10;
			}

			protected bool DataOriginIsKnown
			{
				get
				{
					// A Fixed origin is always known. Other modes are known only after a first
					// value has been seen.
					return m_originMode == IntervalOriginMode.Fixed || m_originIsKnown;
				}

				set
				{
					m_originIsKnown = value;
				}
			}

			protected IOperand<double> OriginNumericOperand
			{
				get
				{
					// Until the origin is known, the expression uses the field's first value as
					// its origin, which matches the FirstRecord behaviour of GetIntervalStart.
					if (DataOriginIsKnown)
						return OriginNumericOperandProtected;
					else
						return TOperandToNumeric(new First<T>(this.DataField));
				}
			}

			/// <summary>
			/// The origin as a numeric expression, used once the origin is known.
			/// </summary>
			protected abstract IOperand<double> OriginNumericOperandProtected { get; }
			
			protected IOperand<double> FieldOperandNumeric
			{
				get
				{
					var numericOperand = TOperandToNumeric((IOperand<T>)this.DataField.CreateLeafOperand());

					// With AssumeValue and a NullValue, null rows are evaluated as NullValue so
					// that they fall into a bucket. Otherwise the raw operand is used and nulls
					// are left for the caller to handle.
					if (this.DataField.NullUsage == NullUsage.AssumeValue && this.DataField.NullValue != null)
					{
						var cond = new NumericCondition();

						// The null test is on the raw field, so the substitute value applies
						// exactly to null rows.
						cond.TestCondition = this.FieldIsNull;
						cond.TrueExpression = TOperandToNumeric((IOperand<T>)this.DataField.CreateLeafOperand(this.DataField.NullValue));
						cond.FalseExpression = numericOperand;

						return cond;
					}

					return numericOperand;
				}
			}

			protected IOperand<bool> FieldIsNull
			{
				get
				{
					// Built fresh on each read, so each expression tree gets its own test node.
					var isNull = (IOperand<bool>)Expressions.Internal.OperationBuilder.BuildOperation("isNull", typeof(T));

					isNull.AddChild((IOperand<T>)this.DataField.CreateLeafOperand());

					return isNull;
				}
			}

			/// <summary>
			/// The direction last passed to GetIntervalStart, GetIntervalEnd or GetIntervalTitle.
			/// CreateFilterConditionInternal reads it later.
			/// </summary>
			protected SortDirection SortDirection { get; set; }

			protected abstract IOperand<double> TOperandToNumeric(IOperand<T> operand);
			protected abstract string GetIntervalTitleAscending(T value);
			protected abstract string GetIntervalTitleDescending(T value);
			protected abstract T GetIntervalStartAscending(T value);
			protected abstract T GetIntervalStartDescending(T value);
			protected abstract T GetIntervalEndAscending(T value);
			protected abstract T GetIntervalEndDescending(T value);
			protected abstract T MinValue { get; }
			protected abstract T MaxValue { get; }
			/// <summary>
			/// Bucket arithmetic is done in double. ToNumeric and FromNumeric convert between T and
			/// that numeric space, and must undo each other for bucket bounds to round-trip.
			/// </summary>
			protected abstract double ToNumeric(T value);
			protected abstract T FromNumeric(double value);

			protected override ICollection<string> GetMacros()
			{
				var macros = base.GetMacros();

				// Interval titles are built from their bounds, so Key is replaced by From and To.
				macros.Remove("Key");
				macros.Add("From");
				macros.Add("To");

				return macros;
			}

			protected override IComparer GetComparer()
			{
				return this;
			}

			protected override IOperand<bool> CreateFilterConditionInternal(ILeafOperand left, ILeafOperand right)
			{
				// Example, ascending with the right end open, size 10 and origin 0: a right value
				// of 25 gives start 20 and end 30, so the filter becomes left >= 20 and left < 30.
				var start = this.DataField.CreateLeafOperand(GetIntervalStart((T)right.Value, this.SortDirection));
				var end = this.DataField.CreateLeafOperand(GetIntervalEnd((T)right.Value, this.SortDirection));

				// Mirrors IntervalGroupDefinition.Belongs. The right operand's value is cast to T,
				// so it must hold a T.
				if(this.SortDirection == SortDirection.Ascending && this.OpenEndPoint == EndPoint.Right)
				{
					return new And(CreateConditionOperand("greaterThanEqual", left, start),
								   CreateConditionOperand("lessThan", left, end));
				}
				else if(this.SortDirection == SortDirection.Ascending)
				{
					return new And(CreateConditionOperand("greaterThan", left, start),
								   CreateConditionOperand("lessThanEqual", left, end));
				}
				else if(this.OpenEndPoint == EndPoint.Right)
				{
					return new And(CreateConditionOperand("lessThan", left, start),
								   CreateConditionOperand("greaterThanEqual", left, end));
				}
				else
				{
					return new And(CreateConditionOperand("lessThanEqual", left, start),
								   CreateConditionOperand("greaterThan", left, end));
				}
			}

			public T Origin
			{
				get { return m_origin; }
				set
				{
					if (!m_origin.Equals(value))
					{
						// A value equal to the current origin is ignored, so it is neither
						// recorded as set nor invalidates anything.
						m_origin = Properties.Set(value, PropertyIndex.Origin);
						InvalidateData();
					}
				}
			}

			public IntervalOriginMode OriginMode
			{
				get { return m_originMode; }
				set
				{
					if (m_originMode != value)
					{
						// Changing the mode does not reset m_originIsKnown. An origin fixed
						// earlier in FirstRecord mode stays in place until DataOriginIsKnown is
						// cleared.
						m_originMode = Properties.Set(value, PropertyIndex.OriginMode);
						InvalidateData();
					}
				}
			}

			public EndPoint OpenEndPoint
			{
				get { return m_openEndPoint; }
				set
				{
					if (m_openEndPoint != value)
					{
						// Changing the open end moves boundary values between neighbouring
						// buckets, so the data is invalidated.
						m_openEndPoint = Properties.Set(value, PropertyIndex.OpenEndPoint);
						InvalidateData();
					}
				}
			}

			protected T GetIntervalStart(T value, SortDirection sortDirection)
			{
				// Remembers the direction last used. CreateFilterConditionInternal reads it later,
				// so the filter follows the most recent grouping direction.
				this.SortDirection = sortDirection;
				
				// In FirstRecord mode the first value passed through here becomes the origin and
				// stays fixed until DataOriginIsKnown is cleared. The buckets therefore depend on
				// which value is processed first.
				if(this.OriginMode == IntervalOriginMode.FirstRecord && !this.DataOriginIsKnown)
				{
					m_origin = value;
					this.DataOriginIsKnown = true;
				}

				if(sortDirection == SortDirection.Ascending)
				{
					return GetIntervalStartAscending(value);
				}
				else
				{
					return GetIntervalStartDescending(value);
				}
			}

			protected T GetIntervalEnd(T value, SortDirection sortDirection)
			{
				// Unlike GetIntervalStart, this never sets the origin. In FirstRecord mode it
				// relies on GetIntervalStart having run first for the same data.
				this.SortDirection = sortDirection;

				if (sortDirection == SortDirection.Ascending)
				{
					return GetIntervalEndAscending(value);
				}
				else
				{
					return GetIntervalEndDescending(value);
				}
			}

			protected string GetIntervalTitle(T value, SortDirection sortDirection)
			{
				// Also records the direction, so that every one of the three helpers leaves
				// SortDirection equal to the direction last used.
				this.SortDirection = sortDirection;

				if (sortDirection == SortDirection.Ascending)
				{
					return GetIntervalTitleAscending(value);
				}
				else
				{
					return GetIntervalTitleDescending(value);
				}
			}

			internal class IntervalGroupDefinition : GroupDefinition
			{
				/// <summary>
				/// True for the group that holds only null values. The bounds and the direction are
				/// left at their defaults for it.
				/// </summary>
				internal bool NullGroup { get; set; }
				
				protected SortDirection SortDirection { get; set; }
				
				public T From { get; private set; }
				public T To { get; private set; }
				public EndPoint OpenEndPoint { get; set; }
				
				private T m_minValue, m_maxValue;
				private ConversionFunction<T?> m_conversionFunction;

				public IntervalGroupDefinition(ConversionFunction<T?> conversionFunction,
						FormatStringExpander formatStringExpander, DataFieldCollection dataFields, EndPoint openEndPoint,
						GroupMembershipBase groupMembership)
					: base(formatStringExpander, dataFields, groupMembership)
				{
					m_conversionFunction = conversionFunction;
					// This constructor builds the null group. The bounded constructor below calls
					// it first and then clears the flag.
					NullGroup = true;
					OpenEndPoint = openEndPoint;
				}

				public IntervalGroupDefinition(T from, T to, ConversionFunction<T?> conversionFunction, SortDirection sortDirection,
						FormatStringExpander formatStringExpander, DataFieldCollection dataFields, EndPoint openEndPoint,
						T minValue, T maxValue, GroupMembershipBase groupMembership)
					: this(conversionFunction, formatStringExpander, dataFields, openEndPoint, groupMembership)
				{
					this.From = from;
					this.To = to;

					NullGroup = false;

					this.SortDirection = sortDirection;
					
					// MinValue and MaxValue are kept so that Belongs can accept the extreme value
					// itself in the outermost bucket.
					m_minValue = minValue;
					m_maxValue = maxValue;
				}

				public override bool Belongs(object value)
				{
					T testedValue;
					
					// The null group accepts only null. Every other group rejects null before the
					// conversion below, which would otherwise call .Value on an empty nullable.
					if (this.NullGroup)
						return (value == null);

					if (value == null)
						return false;

					// Assumes the conversion returns a value for any non-null input. An empty
					// nullable here throws InvalidOperationException.
					testedValue = m_conversionFunction(value).Value;
					
					// The closed end of the outermost bucket is widened to include the MinValue or
					// MaxValue boundary itself. The test is true for ascending with the left end
					// open, or descending with the right end open, so that a value equal to the
					// extreme is not lost.
					if ((OpenEndPoint == EndPoint.Left) == (this.SortDirection == SortDirection.Ascending))
					{
						// Example: ascending with the left end open, the lowest bucket runs from
						// MinValue to the origin with MinValue excluded. This test lets a value
						// exactly equal to MinValue in.
						if (From.Equals(m_minValue) && testedValue.Equals(m_minValue))
							return true;
					}
					else if (To.Equals(m_maxValue) && testedValue.Equals(m_maxValue))
						return true;

					// There are four combinations of sort direction and open end. In descending
					// order From is the larger bound, so the comparisons are mirrored.
					if (this.SortDirection == SortDirection.Ascending && OpenEndPoint == EndPoint.Right)
						return Compare(testedValue, From) >= 0 && Compare(testedValue, To) < 0;
					else if (this.SortDirection == SortDirection.Ascending)
						return Compare(testedValue, From) > 0 && Compare(testedValue, To) <= 0;
					else if (OpenEndPoint == EndPoint.Right)
						return Compare(testedValue, From) < 0 && Compare(testedValue, To) >= 0;
					else
						return Compare(testedValue, From) <= 0 && Compare(testedValue, To) > 0;
				}

				private static int Compare(T x, T y)
				{
					// T is constrained to IComparable<T>, so the first branch is always taken. The
					// other branches return 0 only if it were not.
					IComparable<T> c1 = x as IComparable<T>;

					if (c1 != null)
						return c1.CompareTo(y);

					IComparable c2 = x as IComparable;

					if (c2 != null)
						return c2.CompareTo(y);

					return 0;
				}

				protected override void ExpandMacro(ref FormatStringExpander.IRenderableItem renderableItem, FormatStringExpander.Token token, CultureInfo culture)
				{
					string result = null;

					// Only From and To are handled here. Other names leave renderableItem
					// untouched, and the base then renders unknown names as an error text.
					if (token.Value == "From")
					{
						// In descending order From holds the larger bound. The From and To macros
						// are swapped so that titles still read from the smaller value to the
						// larger one.
						result = (this.SortDirection == SortDirection.Ascending) ? ExpandFormat(this.From) : ExpandFormat(this.To);
					}
					else if (token.Value == "To")
					{
						result = (this.SortDirection == SortDirection.Ascending) ? ExpandFormat(this.To) : ExpandFormat(this.From);
					}

					if (result != null)
					{
						if (renderableItem == null)
							renderableItem = new FormatStringExpander.TextItem();

						renderableItem.Value = result;
					}
				}
			}

			protected override GroupDefinition CreateGroupFromValue(object value, SortDirection sortDirection, FormatStringExpander formatStringExpander, DataFieldCollection dataFields)
			{
				var conversionFunction = this.ConversionFunction;
				// The value is converted once here. The bounds, the title and later Belongs tests
				// all work on the converted value.
				var v = conversionFunction(value);

				// A value that converts to null gets a group with no bounds, titled with the
				// null-group resource, which accepts only null.
				if (!v.HasValue)
				{
					// The expander passed in is not used. Each interval group gets a new expander
					// holding its own title.
					formatStringExpander = new FormatStringExpander(Resources.NullGroupTitle);

					return new IntervalGroupDefinition(conversionFunction, formatStringExpander, dataFields, this.OpenEndPoint, this);
				}

				var val = v.Value;
				// GetIntervalStart runs before GetIntervalEnd and GetIntervalTitle, so in
				// FirstRecord mode the origin is fixed before the other two read it.
				var from = this.GetIntervalStart(val, sortDirection);
				var to = this.GetIntervalEnd(val, sortDirection);
				var title = GetIntervalTitle(val, sortDirection);
				
				formatStringExpander = new FormatStringExpander(title);

				return new IntervalGroupDefinition(from, to, conversionFunction, sortDirection,
						formatStringExpander, dataFields, this.OpenEndPoint, this.MinValue, this.MaxValue, this);
			}

			#region IComparer Members

			int IComparer.Compare(object x, object y)
			{
				var left = this.ConversionFunction(x);
				var right = this.ConversionFunction(y);

				// Null values sort before all other values.
				if (!left.HasValue && !right.HasValue) return 0;
				// Example: comparing 5 with a value that converts to null gives 1, so nulls come
				// first.
				if (!right.HasValue) return 1;
				if (!left.HasValue) return -1;

				// sort by real values not by getstart values when using firstrecord mode
				if (OriginMode == IntervalOriginMode.FirstRecord)
					return left.Value.CompareTo(right.Value);

				// Comparing bucket starts makes all values in one bucket compare equal. Because of
				// GetIntervalStart this call can also set the origin in FirstRecord mode.
				return GetIntervalStart(left.Value, this.DataField.SortDirection).CompareTo(GetIntervalStart(right.Value, this.DataField.SortDirection));
			}

			#endregion
			
			protected override string DefaultTitle
			{
				get { return Resources.IntervalGroupTitle; }
			}
			
			/// <summary>
			/// Used as the digit count for Math.Round in the fixed-size bucket math. Math.Round
			/// accepts 0 to 15 digits and throws ArgumentOutOfRangeException for any other count.
			/// </summary>
			public int PrecisionDigits { get; set; }
			/// <summary>
			/// Added to or subtracted from the bucket quotient before Floor, depending on
			/// OpenEndPoint. A value of 0 makes boundary values and floating-point error fall
			/// wherever the plain division puts them.
			/// </summary>
			public double Epsilon { get; set; }

			#region IPropertyManagerContainer Members

			PropertyManager.ContainerCollection GetPropertyManagerContainers()
			{
				return null;
			}

			[CLSCompliant(false)]
			protected override void ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
			{
				Properties.SaveState(savedPropertyManagers, level, index);

				base.ResolveNestedProperties(savedPropertyManagers, level + 1, 0, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);

				isAnyPropertySet |= Properties.IsAnySet;
				isAnyPropertyDirty |= Properties.IsAnyDirty;
			}

			[CLSCompliant(false)]
			protected override void RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
			{
				Properties.RestoreFromState(savedPropertyManagers, level, index);

				base.RestorePropertyManagers(savedPropertyManagers, level + 1, 0, reverseOperations);
			}

			protected override void ResetDirty()
			{
				base.ResetDirty();

				Properties.ResetDirty();
			}

			protected override void MakeSetDirty()
			{
				base.MakeSetDirty();

				Properties.MakeSetDirty();
			}

			#endregion

			#region IPersistable Members

			[CLSCompliant(false)]
			protected override void Save(IPersistWriter writer)
			{
				base.Save(writer);

				bool isPrivate = false;

				if (isPrivate)
					return;

				Properties.Save(writer);

				PersistableStyle style = writer.Style;

				// Origin is always written, typed as T, which matches index 0 in the
				// always-serialized list.
				SerializationExtenders.WriteGeneric(writer, "Origin", m_origin, typeof(T));

				if (Properties.ShouldSerialize(writer, PropertyIndex.OriginMode)) writer.WriteEnum("OriginMode", (ulong)m_originMode, typeof(IntervalOriginMode));
				if (Properties.ShouldSerialize(writer, PropertyIndex.OpenEndPoint)) writer.WriteEnum("OpenEndPoint", (ulong)m_openEndPoint, typeof(EndPoint));

				// PrecisionDigits and Epsilon are always written, which matches indices 3 and 4 in
				// the always-serialized list.
				writer.Write("PrecisionDigits", this.PrecisionDigits);
				writer.Write("Epsilon", this.Epsilon);
			}

			[CLSCompliant(false)]
			protected override void Load(IPersistReader reader)
			{
				base.Load(reader);

				bool isPrivate = false;

				if (isPrivate)
					return;

				Properties.Load(reader);

				PersistableStyle style = reader.Style;
				bool resetMissingProperties = (style & PersistableStyle.KeepOldValues) == 0;
				bool isPropertyRead = false;

				if (Properties.ShouldSerialize(reader, PropertyIndex.Origin))
				{
					// Starts from the current origin, so a failed read leaves it unchanged unless
					// missing values are reset.
					T tempvalue = m_origin;

					tempvalue = (T)SerializationExtenders.ReadGeneric(reader, "Origin", typeof(T), tempvalue, out isPropertyRead);

					if (isPropertyRead)
						m_origin = tempvalue;
				}

				if (resetMissingProperties && !isPropertyRead)
					m_origin = default(T);

				isPropertyRead = false;

				if (Properties.ShouldSerialize(reader, PropertyIndex.OriginMode))
				{
					IntervalOriginMode tempvalue = (IntervalOriginMode)(int)reader.ReadEnum("OriginMode", typeof(IntervalOriginMode), out isPropertyRead);

					if (isPropertyRead)
						m_originMode = Properties.Set<IntervalOriginMode>(tempvalue, PropertyIndex.OriginMode);
				}

				if (resetMissingProperties && !isPropertyRead)
					ResetOriginMode();

				isPropertyRead = false;

				if (Properties.ShouldSerialize(reader, PropertyIndex.OpenEndPoint))
				{
					EndPoint tempvalue = (EndPoint)(int)reader.ReadEnum("OpenEndPoint", typeof(EndPoint), out isPropertyRead);

					if (isPropertyRead)
						m_openEndPoint = Properties.Set<EndPoint>(tempvalue, PropertyIndex.OpenEndPoint);
				}

				if (resetMissingProperties && !isPropertyRead)
					ResetOpenEndPoint();

				isPropertyRead = false;

				if (Properties.ShouldSerialize(reader, PropertyIndex.PrecisionDigits))
				{
					int tempvalue = 0;
					isPropertyRead = reader.Read("PrecisionDigits", ref tempvalue);

					if (isPropertyRead)
						this.PrecisionDigits = tempvalue;
				}

				// A missing value is reset to 0, not to the constructor's 10.
				if (resetMissingProperties && !isPropertyRead)
					this.PrecisionDigits = 0;

				isPropertyRead = false;

				if (Properties.ShouldSerialize(reader, PropertyIndex.Epsilon))
				{
					double tempvalue = 0d;
					isPropertyRead = reader.Read("Epsilon", ref tempvalue);

					if (isPropertyRead)
						this.Epsilon = tempvalue;
				}

				// A missing value is reset to 0, not to the constructor's 1e-10.
				if (resetMissingProperties && !isPropertyRead)
					this.Epsilon = 0d;
			}

			[Obfuscation(Exclude = true)]
			private bool ShouldSerializeOriginMode()
			{
				return Properties.IsSet(PropertyIndex.OriginMode);
			}

			[HiddenAPI]
			[EditorBrowsable(EditorBrowsableState.Never)]
			public void ResetOriginMode()
			{
				m_originMode = Properties.Reset<IntervalOriginMode>(PropertyIndex.OriginMode, IntervalOriginMode.Fixed);
			}

			[Obfuscation(Exclude = true)]
			private bool ShouldSerializeOpenEndPoint()
			{
				return Properties.IsSet(PropertyIndex.OpenEndPoint);
			}

			[HiddenAPI]
			[EditorBrowsable(EditorBrowsableState.Never)]
			public void ResetOpenEndPoint()
			{
				m_openEndPoint = Properties.Reset<EndPoint>(PropertyIndex.OpenEndPoint, EndPoint.Right);
			}

			#endregion
		}

		/// <summary>
		/// Buckets of equal width Size, laid out from Origin in both directions.
		/// </summary>
		public abstract class FixedSizeIntervalGrouping<TValue, TSize> : IntervalGrouping<TValue>,
			IPropertyManagerContainer
			where TValue : struct, IComparable<TValue>
		{
			private static readonly string[] PropertyNames = new string[]
			{
				"Size"
			};

			private static class PropertyIndex
			{
				public const int Size = 0;
			}

			PropertyManager Properties = new PropertyManager(PropertyNames,
			                                                 0);

			private TSize m_size;
			public TSize Size
			{
				get { return m_size; }
				set
				{
					// A size equal to the current one is ignored. Any other value is recorded and
					// invalidates the data.
					if (!m_size.Equals(value))
					{
						m_size = Properties.Set(value, PropertyIndex.Size);
						InvalidateData();
					}
				}
			}

			/// <summary>
			/// Size as a numeric expression, for the expression-tree path that must match
			/// GetIntervalStartNumeric.
			/// </summary>
			protected abstract IOperand<double> SizeNumeric
			{
				get;
			}

			protected abstract double ToNumericSize(TSize value);

			private IOperand<double> PrecisionLeaf
			{
				get
				{
					// PrecisionDigits is read when the expression is built, so a later change
					// needs a new expression.
					return new NumericLeaf() { Value = this.PrecisionDigits };
				}
			}

			protected sealed override TValue GetIntervalStartAscending(TValue value)
			{
				// Ascending buckets are named by their lower bound. Example with size 10: 25
				// starts at 20.
				return FromNumeric(GetIntervalStartNumeric(value));
			}
			protected sealed override TValue GetIntervalStartDescending(TValue value)
			{
				// In descending order a bucket is named by its upper bound. For example, with size
				// 10, a value of 25 starts at 30 and ends at 20.
				return FromNumeric(Math.Round(GetIntervalStartNumeric(value) + ToNumericSize(this.Size), this.PrecisionDigits));
			}
			protected sealed override TValue GetIntervalEndAscending(TValue value)
			{
				// The result is rounded again after adding the size, so that a result like
				// 0.30000000000000004 becomes 0.3 and matches other bucket bounds.
				return FromNumeric(Math.Round(GetIntervalStartNumeric(value) + ToNumericSize(this.Size), this.PrecisionDigits));
			}
			protected sealed override TValue GetIntervalEndDescending(TValue value)
			{
				// In descending order the end is the lower bound. Example with size 10: 25 ends at
				// 20.
				return FromNumeric(GetIntervalStartNumeric(value));
			}

			private IOperand<double> GetExpression()
			{
				// The epsilon sign must match GetIntervalStartNumeric, or boundary values would
				// fall into different buckets on the two paths.
				var epsilon =  new NumericLeaf() { Value = (this.OpenEndPoint == EndPoint.Right) ? this.Epsilon : - this.Epsilon };

				// Builds the same formula as GetIntervalStartNumeric as an expression tree, so
				// grouping done by the expression engine gives the same buckets as grouping done
				// in memory. Keep the two in step when either changes.
				return new Round(new Addition(this.OriginNumericOperand,
				                              new Multiplication(this.SizeNumeric,
				                                                 new Floor(new Addition(new Division(new Subtraction(this.FieldOperandNumeric, this.OriginNumericOperand), this.SizeNumeric), epsilon)))),
				                 PrecisionLeaf);
			}

			protected sealed override IGroupingExpression GetGroupExpression(IEnumerable<DataField> dataFields, SortDirection sortDirection, out bool supported)
			{
				supported = true;

				IOperand<double> expression = null;

				// With AssumeValue and a NullValue, nulls are already replaced inside
				// FieldOperandNumeric, so no null test is needed. Otherwise null rows get a null
				// key and so form a group of their own.
				if (this.DataField.NullUsage == NullUsage.AssumeValue && this.DataField.NullValue != null)
				{
					// Nulls have already been replaced inside FieldOperandNumeric, so the plain
					// formula covers every row.
					expression = GetExpression();
				}
				else
				{
					// A null key here puts all null rows in one group, in the same way as the null
					// group made in memory.
					expression = new NumericCondition()
					{
						TestCondition = this.FieldIsNull,
						TrueExpression = new NumericLeaf() { Value = null },
						FalseExpression = GetExpression()
					};
				}

				var gexp = new TreeGroupingExpression();

				gexp.Tree = expression;

				return gexp;
			}

			private double GetIntervalStartNumeric(TValue value)
			{
				double size = ToNumericSize(this.Size);

				// A zero size would divide by zero below. Every value then starts at 0.
				if (size == 0) return 0;

				// Origin and value both go through ToNumeric, so the arithmetic below is in the
				// subclass's numeric space.
				double origin = ToNumeric(this.Origin);
				double tValue = ToNumeric(value);
				// The sign of epsilon decides which bucket takes a value lying exactly on a
				// boundary. It also absorbs floating-point error in the division, for example 0.3
				// / 0.1 coming out slightly below 3.
				double epsilon = (this.OpenEndPoint == EndPoint.Right) ? Epsilon : -Epsilon;

				// Snaps a value to the start of its fixed-size bucket: floor((value - origin) /
				// size + epsilon) * size + origin, rounded to PrecisionDigits. Example with origin
				// 0, size 10 and Epsilon 1e-10: for OpenEndPoint.Right, 25 gives floor(2.5 +
				// 1e-10) = 2, so 20, and 20 itself gives floor(2 + 1e-10) = 2, so 20, which puts
				// 20 in [20, 30). For OpenEndPoint.Left the epsilon is negated, so 20 gives
				// floor(2 - 1e-10) = 1, so 10, which puts 20 in (10, 20].
				return Math.Round(Math.Floor(((tValue - origin) / size) + epsilon) * size + origin, this.PrecisionDigits);
			}

			protected override string GetIntervalTitleAscending(TValue value)
			{
				// Every bucket shares the grouping's Title format. IntervalGroupDefinition fills
				// in the From and To macros for each group.
				return this.Title;
			}

			protected override string GetIntervalTitleDescending(TValue value)
			{
				return this.Title;
			}

			#region IPropertyManagerContainer Members

			PropertyManager.ContainerCollection GetPropertyManagerContainers()
			{
				return null;
			}

			[CLSCompliant(false)]
			protected override void ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
			{
				Properties.SaveState(savedPropertyManagers, level, index);

				base.ResolveNestedProperties(savedPropertyManagers, level + 1, 0, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);

				isAnyPropertySet |= Properties.IsAnySet;
				isAnyPropertyDirty |= Properties.IsAnyDirty;
			}

			[CLSCompliant(false)]
			protected override void RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
			{
				Properties.RestoreFromState(savedPropertyManagers, level, index);

				base.RestorePropertyManagers(savedPropertyManagers, level + 1, 0, reverseOperations);
			}

			protected override void ResetDirty()
			{
				base.ResetDirty();

				Properties.ResetDirty();
			}

			protected override void MakeSetDirty()
			{
				base.MakeSetDirty();

				Properties.MakeSetDirty();
			}

			#endregion

			#region IPersistable Members

			[CLSCompliant(false)]
			protected override void Save(IPersistWriter writer)
			{
				base.Save(writer);

				bool isPrivate = false;

				if (isPrivate)
					return;

				Properties.Save(writer);

				PersistableStyle style = writer.Style;

				// Size is always written, which matches index 0 in the always-serialized list.
				SerializationExtenders.WriteGeneric(writer, "Size", m_size, typeof(TSize));
			}

			[CLSCompliant(false)]
			protected override void Load(IPersistReader reader)
			{
				base.Load(reader);

				bool isPrivate = false;

				if (isPrivate)
					return;

				Properties.Load(reader);

				PersistableStyle style = reader.Style;
				bool resetMissingProperties = (style & PersistableStyle.KeepOldValues) == 0;
				bool isPropertyRead = false;

				// standard properties
				isPropertyRead = false;

				if (Properties.ShouldSerialize(reader, PropertyIndex.Size))
				{
					TSize tempvalue = (TSize)m_size;

					tempvalue = (TSize)SerializationExtenders.ReadGeneric(reader, "Size", typeof(TSize), tempvalue, out isPropertyRead);

					if (isPropertyRead)
						m_size = tempvalue;

				}

				if (resetMissingProperties && !isPropertyRead)
					m_size = default(TSize);
			}
			#endregion
		}

		/// <summary>
		/// Consecutive intervals of the given sizes from Origin, with a lower and an upper
		/// catch-all group outside them. Ascending grouping walks the intervals forward from
		/// Origin, and descending grouping walks them backward after reversing the stored list.
		/// </summary>
		public abstract class VariableSizeIntervalGrouping<TValue, TSize> : IntervalGrouping<TValue>,
			IPropertyManagerContainer
			where TValue : struct, IComparable<TValue>
		{
			private static readonly string[] PropertyNames = new string[]
			{
				"LowerGroupTitle",
				"UpperGroupTitle",
				"Intervals",
				"IntervalsReversed",
			};

			private static class PropertyIndex
			{
				public const int LowerGroupTitle = 0;
				public const int UpperGroupTitle = 1;
				public const int Intervals = 2;
				public const int IntervalsReversed = 3;
			}

			/// <summary>
			/// IntervalsReversed, at index 3, is written without a ShouldSerialize check.
			/// </summary>
			PropertyManager Properties = new PropertyManager(PropertyNames,
			                                                 3);

			private string m_lowerGroupTitle;
            private string m_upperGroupTitle;
            /// <summary>
            /// Created lazily by Intervals or replaced by Load. Its ListChanged handler has to be
            /// attached in both cases.
            /// </summary>
            private MonitoredCollection<IntervalDefinition<TSize>> m_intervals;

			/// <summary>
			/// A zero or negative size makes an interval that no value can match.
			/// </summary>
			internal abstract double ToNumericSize(TSize value);

			#region IPropertyManagerContainer Members

			PropertyManager.ContainerCollection GetPropertyManagerContainers()
			{
				var containerCollection = new PropertyManager.ContainerCollection(1);

				// Index 2, Intervals, is the only nested container here.
				containerCollection.Add(m_intervals, PropertyIndex.Intervals);

				return containerCollection;
			}

			[CLSCompliant(false)]
			protected override void ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
			{
				Properties.SaveState(savedPropertyManagers, level, index);

				base.ResolveNestedProperties(savedPropertyManagers, level + 1, 0, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);

				// The interval collection sits at level + 1 with index 1, after the base, which
				// took index 0 at the same level.
				GetPropertyManagerContainers().ResolveNestedProperties(ref Properties, savedPropertyManagers, level + 1, 1, reverseOperations, ref isAnyPropertySet, ref isAnyPropertyDirty);
			}

			[CLSCompliant(false)]
			protected override void RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
			{
				Properties.RestoreFromState(savedPropertyManagers, level, index);

				base.RestorePropertyManagers(savedPropertyManagers, level + 1, 0, reverseOperations);

				// Restores in the same order as ResolveNestedProperties: own state, then the base,
				// then the intervals.
				GetPropertyManagerContainers().RestorePropertyManagers(ref Properties, savedPropertyManagers, level + 1, 1, reverseOperations);
			}

			protected override void ResetDirty()
			{
				base.ResetDirty();

				GetPropertyManagerContainers().ResetDirty(ref Properties);
			}

			protected override void MakeSetDirty()
			{
				base.MakeSetDirty();

				GetPropertyManagerContainers().MakeSetDirty(ref Properties);
			}

			#endregion

			#region IPersistable Members

			[CLSCompliant(false)]
			protected override void Save(IPersistWriter writer)
			{
				base.Save(writer);

				bool isPrivate = false;

				if (isPrivate)
					return;

				Properties.Save(writer);

				PersistableStyle style = writer.Style;

				if (Properties.ShouldSerialize(writer, PropertyIndex.LowerGroupTitle)) writer.Write("LowerGroupTitle", m_lowerGroupTitle);
				if (Properties.ShouldSerialize(writer, PropertyIndex.UpperGroupTitle)) writer.Write("UpperGroupTitle", m_upperGroupTitle);
				if (Properties.ShouldSerialize(writer, PropertyIndex.Intervals)) writer.WriteCollection("Intervals", m_intervals, typeof(MonitoredCollection<IntervalDefinition<TSize>>), typeof(IntervalDefinition<TSize>));
				// Always written, which matches index 3. The stored interval order and this flag
				// must stay together, because the list may be saved while reversed.
				writer.Write("IntervalsReversed", this.IntervalsReversed);
			}

			[CLSCompliant(false)]
			protected override void Load(IPersistReader reader)
			{
				base.Load(reader);

				bool isPrivate = false;

				if (isPrivate)
					return;

				Properties.Load(reader);

				PersistableStyle style = reader.Style;
				bool resetMissingProperties = (style & PersistableStyle.KeepOldValues) == 0;
				bool isPropertyRead = false;

				// standard properties
				isPropertyRead = false;

				if (Properties.ShouldSerialize(reader, PropertyIndex.LowerGroupTitle))
				{
					string tempvalue = null;
					isPropertyRead = reader.Read("LowerGroupTitle", ref tempvalue);

					if (isPropertyRead)
						m_lowerGroupTitle = Properties.Set<string>(tempvalue, PropertyIndex.LowerGroupTitle);

				}

				if (resetMissingProperties && !isPropertyRead)
					ResetLowerGroupTitle();

				isPropertyRead = false;

				if (Properties.ShouldSerialize(reader, PropertyIndex.UpperGroupTitle))
				{
					string tempvalue = null;
					isPropertyRead = reader.Read("UpperGroupTitle", ref tempvalue);

					if (isPropertyRead)
						m_upperGroupTitle = Properties.Set<string>(tempvalue, PropertyIndex.UpperGroupTitle);

				}

				if (resetMissingProperties && !isPropertyRead)
					ResetUpperGroupTitle();

				isPropertyRead = false;

				if (Properties.ShouldSerialize(reader, PropertyIndex.Intervals))
				{
					var tempvalue = (MonitoredCollection<IntervalDefinition<TSize>>)reader.ReadCollection("Intervals", m_intervals, typeof(MonitoredCollection<IntervalDefinition<TSize>>), typeof(IntervalDefinition<TSize>), out isPropertyRead);

					// The list is read in its stored order. IntervalsReversed, read after it, says
					// whether that order is reversed.
					if (isPropertyRead)
						m_intervals = Properties.Set<MonitoredCollection<IntervalDefinition<TSize>>>(tempvalue, PropertyIndex.Intervals);

				}

				if (resetMissingProperties && !isPropertyRead)
					m_intervals = Properties.Reset<MonitoredCollection<IntervalDefinition<TSize>>>(PropertyIndex.Intervals, null);

				isPropertyRead = false;

				if (Properties.ShouldSerialize(reader, PropertyIndex.IntervalsReversed))
				{
					bool tempvalue = false;
					isPropertyRead = reader.Read("IntervalsReversed", ref tempvalue);

					if (isPropertyRead)
						this.IntervalsReversed = tempvalue;

				}

				if (resetMissingProperties && !isPropertyRead)
					this.IntervalsReversed = false;

				// Calls this class's private AfterLoad, not DataField.AfterLoad.
				AfterLoad(reader);
			}

			[Obfuscation(Exclude = true)]
			private bool ShouldSerializeLowerGroupTitle()
			{
				return Properties.IsSet(PropertyIndex.LowerGroupTitle);
			}

			[HiddenAPI]
			[EditorBrowsable(EditorBrowsableState.Never)]
			public void ResetLowerGroupTitle()
			{
				m_lowerGroupTitle = Properties.Reset<string>(PropertyIndex.LowerGroupTitle, Resources.IntervalLowerGroupTitle);
			}

			[Obfuscation(Exclude = true)]
			private bool ShouldSerializeUpperGroupTitle()
			{
				return Properties.IsSet(PropertyIndex.UpperGroupTitle);
			}

			[HiddenAPI]
			[EditorBrowsable(EditorBrowsableState.Never)]
			public void ResetUpperGroupTitle()
			{
				m_upperGroupTitle = Properties.Reset<string>(PropertyIndex.UpperGroupTitle, Resources.IntervalUpperGroupTitle);
			}

			private void OnIntervalsChanged(object sender, ListChangedEventArgs e)
			{
				if (e.ListChangedType == ListChangedType.ItemAdded)
				{
					// A new interval needs a back reference so that changes to its Size or Title
					// invalidate this grouping's data.
					m_intervals[e.NewIndex].GroupMembership = this;
				}

				InvalidateData();
			}

			private void AfterLoad(IPersistReader reader)
			{
				// A loaded collection replaces the one created lazily, so the change handler has
				// to be attached again. The handler is not attached for null.
				if (m_intervals != null)
					m_intervals.CollectionChanged += new ListChangedEventHandler(OnIntervalsChanged);
			}

			#endregion

			public string LowerGroupTitle
			{
				// Falls back to a localized resource while no title is set. ResetLowerGroupTitle
				// stores that resource text as an explicit value.
				get { return m_lowerGroupTitle ?? Resources.IntervalLowerGroupTitle; }
				set 
				{
					if (m_lowerGroupTitle != value)
					{
						m_lowerGroupTitle = Properties.Set(value, PropertyIndex.LowerGroupTitle);
						InvalidateData();
					}
				}
			}

			public string UpperGroupTitle
			{
				get { return m_upperGroupTitle ?? Resources.IntervalUpperGroupTitle; }
				set 
				{
					if (m_upperGroupTitle != value)
					{
						m_upperGroupTitle = Properties.Set(value, PropertyIndex.UpperGroupTitle);
						InvalidateData();
					}
				}
			}

			/// <summary>
			/// The collection is exposed directly. Adding, replacing or reversing its items raises
			/// CollectionChanged, which invalidates the data and sets the back reference on new
			/// items.
			/// </summary>
			public Collection<IntervalDefinition<TSize>> Intervals
			{
				get 
				{
					if (m_intervals == null)
					{
						m_intervals = new MonitoredCollection<IntervalDefinition<TSize>>();
						m_intervals.CollectionChanged += new ListChangedEventHandler(OnIntervalsChanged);
					}

					return m_intervals;
				}
			}

			/// <summary>
			/// Read by MatchOriginAndIntervalOrderWithSortDirection to decide whether the stored
			/// list must be flipped.
			/// </summary>
			protected bool IntervalsReversed { get; private set; }

			protected sealed override TValue GetIntervalStartAscending(TValue value)
			{
				// The interval list is stored reversed for descending order, so the walk below
				// goes from the origin downward. Every descending method assumes this reversal has
				// been done.
				MatchOriginAndIntervalOrderWithSortDirection(SortDirection.Ascending);

				double intervalStart = ToNumeric(this.Origin);
				double converted = ToNumeric(value);
				
				// Values below the origin, or equal to it when the left end is open, go to the
				// lower catch-all bucket, which starts at MinValue.
				if ((intervalStart > converted && this.OpenEndPoint == EndPoint.Right) ||
				    (intervalStart >= converted && this.OpenEndPoint == EndPoint.Left))
				{
					// The lower catch-all bucket starts at MinValue, so it sorts before every real
					// interval.
					return this.MinValue;
				}

				if (m_intervals != null)
				{
					// Every interval size is counted in order. An interval with a size of zero or
					// less is skipped over without moving the running start forward.
					foreach (var interval in m_intervals)
					{
						double size = ToNumericSize(interval.Size);

						// Walks the consecutive intervals from the origin. Example with origin 0,
						// sizes 10 and 20, right end open: a value of 15 misses [0, 10), then
						// matches [10, 30), so its start is 10. Values at 30 or above run past the
						// last interval and start at 30, the upper catch-all bucket.
						if (converted >= intervalStart && converted < intervalStart + size && this.OpenEndPoint == EndPoint.Right ||
						    converted > intervalStart && converted <= intervalStart + size && this.OpenEndPoint == EndPoint.Left)
							break;

						// Moves to the next interval's start. After the loop without a break,
						// intervalStart is the end of the last interval, which is where the upper
						// catch-all bucket begins.
						intervalStart = intervalStart + size;
					}
				}

				return FromNumeric(intervalStart);
			}

			protected sealed override TValue GetIntervalStartDescending(TValue value)
			{
				MatchOriginAndIntervalOrderWithSortDirection(SortDirection.Descending);

				// Descending walks downward from the origin, using the list that was reversed at
				// the start of this method.
				double intervalStart = ToNumeric(this.Origin);
				double converted = ToNumeric(value);

				if ((intervalStart <= converted && this.OpenEndPoint == EndPoint.Right) ||
				    (intervalStart < converted && this.OpenEndPoint == EndPoint.Left))
				{
					return this.MaxValue;
				}

				if (m_intervals != null)
				{
					foreach (var interval in m_intervals)
					{
						double size = ToNumericSize(interval.Size);

						// Example with origin 100, reversed sizes 20 and 10, right end open: a
						// value of 85 misses [80, 100), then matches [70, 80), so its start is 80.
						// Values at or above the origin were already sent to MaxValue.
						if (converted < intervalStart && converted >= intervalStart - size && this.OpenEndPoint == EndPoint.Right ||
						    converted <= intervalStart && converted > intervalStart - size && this.OpenEndPoint == EndPoint.Left)
							break;

						intervalStart = intervalStart - size;
					}
				}

				return FromNumeric(intervalStart);
			}

			/// <summary>
			/// This method does not reverse the intervals. It relies on GetIntervalStart having run
			/// first, as it does in CreateGroupFromValue.
			/// </summary>
			protected sealed override TValue GetIntervalEndAscending(TValue value)
			{
				// Uses the same walk and tests as GetIntervalStartAscending, so that the start and
				// end of one value describe the same bucket.
				double intervalStart = ToNumeric(this.Origin);
				double converted = ToNumeric(value);

				if ((intervalStart > converted && this.OpenEndPoint == EndPoint.Right) ||
				    (intervalStart >= converted && this.OpenEndPoint == EndPoint.Left))
				{
					// The lower catch-all bucket ends at the origin.
					return this.Origin;
				}

				if (m_intervals != null)
				{
					foreach (var interval in m_intervals)
					{
						double size = ToNumericSize(interval.Size);

						// Example with origin 0, sizes 10 and 20 and the right end open: 15
						// matches the second interval, so its end is 30. A value of 35 runs past
						// both and ends at MaxValue.
						if (converted >= intervalStart && converted < intervalStart + size && this.OpenEndPoint == EndPoint.Right ||
						    converted > intervalStart && converted <= intervalStart + size && this.OpenEndPoint == EndPoint.Left)
							return FromNumeric(intervalStart + size);

						intervalStart = intervalStart + size;
					}
				}

				// Past the last interval, the upper catch-all bucket ends at MaxValue.
				return this.MaxValue;
			}

			protected sealed override TValue GetIntervalEndDescending(TValue value)
			{
				// Example with origin 100, stored sizes 20 and then 10, and the right end open: 85
				// lies within the first step, so its end is 80, while 75 lies within the second
				// and ends at 70.
				double intervalStart = ToNumeric(this.Origin);
				double converted = ToNumeric(value);

				if ((intervalStart <= converted && this.OpenEndPoint == EndPoint.Right) ||
				    (intervalStart < converted && this.OpenEndPoint == EndPoint.Left))
				{
					return this.Origin;
				}

				if (m_intervals != null)
				{
					foreach (var interval in m_intervals)
					{
						double size = ToNumericSize(interval.Size);

						if (converted < intervalStart && converted >= intervalStart - size && this.OpenEndPoint == EndPoint.Right ||
						    converted <= intervalStart && converted > intervalStart - size && this.OpenEndPoint == EndPoint.Left)
							return FromNumeric(intervalStart - size);

						intervalStart = intervalStart - size;
					}
				}

				return this.MinValue;
			}

			protected sealed override string GetIntervalTitleAscending(TValue value)
			{
				// Uses the same walk as the start and end methods. A value inside an interval gets
				// that interval's Title, or the grouping's Title when the interval has none.
				double intervalStart = ToNumeric(this.Origin);
				double converted = ToNumeric(value);

				if ((intervalStart > converted && this.OpenEndPoint == EndPoint.Right) ||
				    (intervalStart >= converted && this.OpenEndPoint == EndPoint.Left))
				{
					return this.LowerGroupTitle;
				}

				if (m_intervals != null)
				{
					foreach (var interval in m_intervals)
					{
						double size = ToNumericSize(interval.Size);

						if (converted >= intervalStart && converted < intervalStart + size && this.OpenEndPoint == EndPoint.Right ||
						    converted > intervalStart && converted <= intervalStart + size && this.OpenEndPoint == EndPoint.Left)
							return (interval.Title == null) ? this.Title : interval.Title;

						intervalStart = intervalStart + size;
					}
				}

				return this.UpperGroupTitle;
			}

			protected sealed override string GetIntervalTitleDescending(TValue value)
			{
				// A value at or above the origin, with the right end open, gets UpperGroupTitle,
				// matching MaxValue from GetIntervalStartDescending.
				double intervalStart = ToNumeric(this.Origin);
				double converted = ToNumeric(value);

				if ((intervalStart <= converted && this.OpenEndPoint == EndPoint.Right) ||
				    (intervalStart < converted && this.OpenEndPoint == EndPoint.Left))
				{
					return this.UpperGroupTitle;
				}

				if (m_intervals != null)
				{
					foreach (var interval in m_intervals)
					{
						double size = ToNumericSize(interval.Size);

						if (converted < intervalStart && converted >= intervalStart - size && this.OpenEndPoint == EndPoint.Right ||
						    converted <= intervalStart && converted > intervalStart - size && this.OpenEndPoint == EndPoint.Left)
							return (interval.Title == null) ? this.Title : interval.Title;

						intervalStart = intervalStart - size;
					}
				}

				return this.LowerGroupTitle;
			}

			protected void ReverseIntevals(bool reversed)
			{
				// A null list has nothing to reverse, and IntervalsReversed is then left
				// unchanged.
				if (m_intervals == null)
					return;

				// Swaps elements in place. Each assignment raises CollectionChanged and so
				// InvalidateData.
				for (int i = 0, j = m_intervals.Count - 1; i < j; i++, j--)
				{
					// Example: sizes 10, 20 and 30 become 30, 20 and 10, with the middle item left
					// where it is.
					var k = this.m_intervals[i];

					this.m_intervals[i] = this.m_intervals[j];
					this.m_intervals[j] = k;
				}

				IntervalsReversed = reversed;
			}

			/// <summary>
			/// Keeps the interval order in step with the direction. Calling it twice with the same
			/// direction does nothing the second time.
			/// </summary>
			protected virtual void MatchOriginAndIntervalOrderWithSortDirection(SortDirection sortDirection)
			{
				// Runs on every ascending or descending start calculation, so switching direction
				// flips the stored list at most once for each switch.
				if (sortDirection == SortDirection.Ascending)
				{
					if (IntervalsReversed)
						ReverseIntevals(false);
				}
				else
				{
					if (!IntervalsReversed)
						ReverseIntevals(true);
				}
			}


			private IOperand<double> GetExpression(SortDirection sortDirection)
			{
				// The first test splits off the catch-all side beyond the origin. Only values on
				// the interval side reach the chain from CreateCondition.
				if (sortDirection == SortDirection.Ascending && this.OpenEndPoint == EndPoint.Right)
				{
					return new NumericCondition()
					{
						TestCondition = new NumericLessThan(this.FieldOperandNumeric, this.OriginNumericOperand),
						TrueExpression = new NumericLeaf() { Value = ToNumeric(this.MinValue) },
						FalseExpression = CreateCondition(0, this.OriginNumericOperand, sortDirection)
					};
				}
				else if (sortDirection == SortDirection.Ascending && this.OpenEndPoint == EndPoint.Left)
				{
					// With the left end open, a value equal to the origin belongs to the lower
					// catch-all bucket, so the test uses less-than-or-equal.
					return new NumericCondition()
					{
						TestCondition = new NumericLessThanEqual(this.FieldOperandNumeric, this.OriginNumericOperand),
						TrueExpression = new NumericLeaf() { Value = ToNumeric(this.MinValue) },
						FalseExpression = CreateCondition(0, this.OriginNumericOperand, sortDirection)
					};
				}
				else if (this.OpenEndPoint == EndPoint.Right)
				{
					// In descending order the catch-all side is at or above the origin, and it
					// takes MaxValue as its key.
					return new NumericCondition()
					{
						TestCondition = new NumericGreaterThanEqual(this.FieldOperandNumeric, this.OriginNumericOperand),
						TrueExpression = new NumericLeaf() { Value = ToNumeric(this.MaxValue) },
						FalseExpression = CreateCondition(0, this.OriginNumericOperand, sortDirection)
					};
				}
				else
				{
					return new NumericCondition()
					{
						TestCondition = new NumericGreaterThan(this.FieldOperandNumeric, this.OriginNumericOperand),
						TrueExpression = new NumericLeaf() { Value = ToNumeric(this.MaxValue) },
						FalseExpression = CreateCondition(0, this.OriginNumericOperand, sortDirection)
					};
				}
			}

			/// <summary>
			/// Builds a chain of nested conditions, one per interval, where total is the running
			/// boundary. Example with origin 0, sizes 10 and 20, ascending, right end open: value
			/// &lt; 10 gives 0, value &lt; 30 gives 10, otherwise MaxValue.
			/// </summary>
			private IOperand<double> CreateCondition(int index, IOperand<double> total, SortDirection sortDirection)
			{
				// Reached once the value lies past every interval. It yields the catch-all bound
				// for that side.
				if (index == this.Intervals.Count)
				{
					return (sortDirection == SortDirection.Ascending) ? new NumericLeaf() { Value = ToNumeric(this.MaxValue) } :
					                                                    new NumericLeaf() { Value = ToNumeric(this.MinValue) };
				}

				// Reads Intervals in stored order, so the list has to be reversed for the
				// direction before the chain is built.
				var interv = this.Intervals[index];
				var size = ToNumericSize(interv.Size);

				// For ascending order with the right end open, a value below total + size gets key
				// total, which is the start of its interval.
				if (sortDirection == SortDirection.Ascending && this.OpenEndPoint == EndPoint.Right)
				{
					return new NumericCondition()
					{
						TestCondition = new NumericLessThan(this.FieldOperandNumeric, new Addition(total, (NumericLeaf)size)),
						TrueExpression = total,
						FalseExpression = CreateCondition(index + 1, new Addition(total, (NumericLeaf)size), sortDirection)
					};
				}
				else if (sortDirection == SortDirection.Ascending && this.OpenEndPoint == EndPoint.Left)
				{
					// With the left end open, a value equal to total + size still belongs to this
					// interval, so the test uses less-than-or-equal and the key is total + size.
					return new NumericCondition()
					{
						TestCondition = new NumericLessThanEqual(this.FieldOperandNumeric, new Addition(total, (NumericLeaf)size)),
						TrueExpression = new Addition(total, (NumericLeaf)size),
						FalseExpression = CreateCondition(index + 1, new Addition(total, (NumericLeaf)size), sortDirection)
					};
				}
				else if (this.OpenEndPoint == EndPoint.Right)
				{
					// Descending with the right end open: a value at or above total - size gets
					// key total - size, and the running boundary moves down by size.
					return new NumericCondition()
					{
						TestCondition = new NumericGreaterThanEqual(this.FieldOperandNumeric, new Subtraction(total, (NumericLeaf)size)),
						TrueExpression = new Subtraction(total, (NumericLeaf)size),
						FalseExpression = CreateCondition(index + 1, new Subtraction(total, (NumericLeaf)size), sortDirection)
					};
				}
				else
				{
					// Descending with the left end open: a value above total - size gets key
					// total, the upper bound of its interval.
					return new NumericCondition()
					{
						TestCondition = new NumericGreaterThan(this.FieldOperandNumeric, new Subtraction(total, (NumericLeaf)size)),
						TrueExpression = total,
						FalseExpression = CreateCondition(index + 1, new Subtraction(total, (NumericLeaf)size), sortDirection)
					};
				}
			}

			protected override IGroupingExpression GetGroupExpression(IEnumerable<DataField> dataFields, SortDirection sortDirection, out bool supported)
			{
				// Must run before the expression is built, because CreateCondition walks Intervals
				// in stored order.
				MatchOriginAndIntervalOrderWithSortDirection(sortDirection);

				var numericCondition = new NumericCondition();
				
				// The expression branches on the raw field first, so that the null case can be
				// handled before the interval chain.
				numericCondition.TestCondition = this.FieldIsNull;
				
				// With AssumeValue, null rows take the same bucketing path as other rows, since
				// FieldOperandNumeric already substitutes NullValue. Otherwise they get a null
				// key.
				if (this.DataField.NullUsage == NullUsage.AssumeValue && this.DataField.NullValue != null)
				{
					// With AssumeValue, FieldOperandNumeric already substitutes NullValue, so null
					// rows go through the same chain as every other row.
					numericCondition.TrueExpression = this.GetExpression(sortDirection);
				}
				else
				{
					// Without a substitute, every null row gets a null key and so forms one group.
					numericCondition.TrueExpression = new NumericLeaf() { Value = null };
				}
				
				numericCondition.FalseExpression = this.GetExpression(sortDirection);

				supported = true;

				return new TreeGroupingExpression() { Tree = numericCondition };
			}
		}

		/// <summary>
		/// One interval of a variable-size grouping: its Size, an optional Title, and a back
		/// reference to the grouping so that edits invalidate its data.
		/// </summary>
		public sealed class IntervalDefinition<T> : IPropertyManagerContainer, IPersistable
		{
			private string m_title;
			private T m_size;

			GroupMembershipBase m_groupMembership;
			/// <summary>
			/// Created in the constructor, before Title is set there, because the Title setter
			/// writes to it.
			/// </summary>
			PropertyManager Properties;
			private static readonly string[] PropertyNames = new string[]
			{
				"Size",
				"Title"
			};

			private static class PropertyIndex
			{
				public const int Size = 0;
				public const int Title = 1;
			}

			PropertyManager.ContainerCollection GetPropertyManagerContainers()
			{
				return null;
			}

			private void ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
			{
				Properties.SaveState(savedPropertyManagers, level, index);

				// An interval has no nested containers, so its own manager alone gives both flags.
				isAnyPropertySet = Properties.IsAnySet;
				isAnyPropertyDirty = Properties.IsAnyDirty;
			}

			void IPropertyManagerContainer.ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
			{
				ResolveNestedProperties(savedPropertyManagers, level, index, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);
			}

			private void RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
			{
				Properties.RestoreFromState(savedPropertyManagers, level, index);
			}

			void IPropertyManagerContainer.RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
			{
				RestorePropertyManagers(savedPropertyManagers, level, index, reverseOperations);
			}

			private void ResetDirty()
			{
				Properties.ResetDirty();
			}

			void IPropertyManagerContainer.ResetDirty()
			{
				ResetDirty();
			}

			private void MakeSetDirty()
			{
				Properties.MakeSetDirty();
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
				bool isPrivate = false;

				if (isPrivate)
					return;

				Properties.Save(writer);

				PersistableStyle style = writer.Style;
				// Size is always written, which matches index 0 in the always-serialized list.
				SerializationExtenders.WriteGeneric(writer, "Size", m_size, typeof(T));

				if (Properties.ShouldSerialize(writer, PropertyIndex.Title)) writer.Write("Title", m_title);
			}

			void IPersistable.Load(IPersistReader reader)
			{
				Load(reader);
			}

			private void Load(IPersistReader reader)
			{
				bool isPrivate = false;

				if (isPrivate)
					return;

				Properties.Load(reader);

				PersistableStyle style = reader.Style;
				bool resetMissingProperties = (style & PersistableStyle.KeepOldValues) == 0;
				bool isPropertyRead = false;

				// standard properties
				isPropertyRead = false;

				if (Properties.ShouldSerialize(reader, PropertyIndex.Size))
				{
					T tempvalue = (T)m_size;

					tempvalue = (T)SerializationExtenders.ReadGeneric(reader, "Size", typeof(T), tempvalue, out isPropertyRead);

					if (isPropertyRead)
						m_size = tempvalue;

				}

				if (resetMissingProperties && !isPropertyRead)
					m_size = default(T);

				isPropertyRead = false;

				if (Properties.ShouldSerialize(reader, PropertyIndex.Title))
				{
					string tempvalue = null;
					isPropertyRead = reader.Read("Title", ref tempvalue);

					if (isPropertyRead)
						m_title = Properties.Set<string>(tempvalue, PropertyIndex.Title);

				}

				if (resetMissingProperties && !isPropertyRead)
					ResetTitle();
			}

			[Obfuscation(Exclude = true)]
			private bool ShouldSerializeTitle()
			{
				return Properties.IsSet(PropertyIndex.Title);
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			[HiddenAPI]
			public void ResetTitle()
			{
				// Resets to null, so that GetIntervalTitle falls back to the grouping's Title.
				m_title = Properties.Reset<string>(PropertyIndex.Title, null);
			}

			public IntervalDefinition()
			{
				// Index 0, Size, is always serialized.
				Properties = new PropertyManager(PropertyNames, 0);

				// A new interval is titled with its bounds unless a title is given.
				Title = "{From} - {To}";
			}

			public IntervalDefinition(T size) : this()
			{
				// No grouping is attached yet during construction, so setting Size here
				// invalidates nothing.
				Size = size;
			}

			public IntervalDefinition(T size, string title) : this(size)
			{   
				// An explicit null title replaces the default "{From} - {To}", and the grouping's
				// own Title is then used for this interval.
				Title = title;
			}

			internal GroupMembershipBase GroupMembership
			{
				get { return m_groupMembership; }
				set { m_groupMembership = value; }
			}

			public T Size
			{
				get { return m_size; }
				set
				{
					// The property manager records the change first. Only an interval that is
					// already part of a grouping then invalidates that grouping's data.
					m_size = Properties.Set(value, PropertyIndex.Size); 
					
					// Before the interval is added to a grouping there is no back reference, so
					// changes do not invalidate anything.
					if (m_groupMembership != null) m_groupMembership.InvalidateData();
				}
			}

			public string Title
			{
				get { return m_title; }
				set
				{ 
					m_title = Properties.Set(value, PropertyIndex.Title); 
					
					if (m_groupMembership != null) m_groupMembership.InvalidateData();
				}
			}

			public override string ToString()
			{
				// Returns the raw format string, which may be null or still hold unexpanded macros
				// such as {From}.
				return Title;
			}
		}

		protected class DistinctGroupDefinition : GroupDefinition
		{
			/// <summary>
			/// The exact value used to build this group. No conversion is applied, either here or
			/// in Belongs.
			/// </summary>
			public object Key { get; private set; }

			public DistinctGroupDefinition(object key, FormatStringExpander formatStringExpander, DataFieldCollection dataFields, GroupMembershipBase groupMembership)
				: base(formatStringExpander, dataFields, groupMembership)
			{
				this.Key = key;
			}

			public override bool Belongs(object value)
			{
				// Uses object.Equals, so a boxed 1 and a boxed 1L are in different groups.
				return object.Equals(this.Key, value);
			}

			protected override void ExpandMacro(ref FormatStringExpander.IRenderableItem renderableItem, FormatStringExpander.Token token, CultureInfo culture)
			{
				if (token.Value == "Key")
				{
					if (renderableItem == null)
						renderableItem = new FormatStringExpander.TextItem();

					// A null key shows the null-group resource text. Any other key is formatted
					// with the field's Format and Culture.
					renderableItem.Value = (this.Key == null) ? Resources.NullGroupTitle : ExpandFormat(this.Key);
				}
			}
		}

		#endregion
	}
}
