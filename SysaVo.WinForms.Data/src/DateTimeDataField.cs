/*
 * Describes a DateTime column for a data view: it picks display formats from content and
 * precision, turns filter values into expression leaves, aggregates with Max, Min, First or Last,
 * and offers groupings by date part, time of day or interval. Settable properties go through a
 * PropertyManager that tracks set and dirty state. Save, Load and the nested-state methods each
 * handle the field's own state first, then the base, then the grouping. A grouping must receive
 * the ConvertToDateTime converter before it reads rows, and the setter, the fallback getter and
 * AfterLoad provide it. Each keyed grouping computes keys both in memory and as expression trees,
 * and the two must agree.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlTypes;
using System.Reflection;
using System.Windows.Forms;

using SysaVo.WinForms.Data.Internal;
using SysaVo.WinForms.Data.Expressions;
using SysaVo.WinForms.Internal;
using PropertyManager = SysaVo.WinForms.Internal.PropertyManager;

namespace SysaVo.WinForms.Data
{
	#region DateTimeDataField
	/// <summary>
	/// Sealed field type for DateTime columns. It implements IPropertyManagerContainer so that
	/// ResolveNestedProperties and RestorePropertyManagers save and restore the nested state of its
	/// current grouping together with its own state.
	/// </summary>
	public sealed class DateTimeDataField : DataField, IPropertyManagerContainer
	{
		/// <summary>
		/// Selects which part of the value the field shows. DefaultFormat and
		/// DefaultGroupMembershipList both switch on it, so a new member must be handled in both.
		/// An unlisted value formats by precision alone and gets a null grouping list.
		/// </summary>
		public enum DateTimeContent
		{
			Date,
			Time,
			DateTime
		};
		/// <summary>
		/// Ordered from finest to coarsest. Default is an alias with the same value as Minute, so a
		/// switch case on Minute also matches Default, and the two names cannot appear as separate
		/// cases in one switch.
		/// </summary>
		public enum DateTimePrecision
		{
			Millisecond,
			Second,
			Minute,
			Hour,
			Day,
			Month,
			Year,
			Default = DateTimeDataField.DateTimePrecision.Minute
		};

		#region EditorFactories
		/// <summary>
		/// Each property builds a new editor on every read, so two callers never share one editor's
		/// state. GetDefaultConditionEditorList collects them.
		/// </summary>
		public static class EditorFactories
		{
			public static ConditionEditorBase Equal
			{
				get
				{
					return new SysaVo.WinForms.Data.Internal.DateTimeEqualEditor();
				}
			}
			public static ConditionEditorBase NotEqual
			{
				get
				{
					return new SysaVo.WinForms.Data.Internal.DateTimeNotEqualEditor();
				}
			}
			public static ConditionEditorBase LessThan
			{
				get
				{
					return new SysaVo.WinForms.Data.Internal.DateTimeLessThanEditor();
				}
			}
			public static ConditionEditorBase LessThanEqual
			{
				get
				{
					return new SysaVo.WinForms.Data.Internal.DateTimeLessThanEqualEditor();
				}
			}
			public static ConditionEditorBase GreaterThan
			{
				get
				{
					return new SysaVo.WinForms.Data.Internal.DateTimeGreaterThanEditor();
				}
			}
			public static ConditionEditorBase GreaterThanEqual
			{
				get
				{
					return new SysaVo.WinForms.Data.Internal.DateTimeGreaterThanEqualEditor();
				}
			}
			public static ConditionEditorBase DayOfWeek
			{
				get
				{
					return new SysaVo.WinForms.Data.Internal.DateTimeDayOfWeekEditor();
				}
			}
			public static ConditionEditorBase NotDayOfWeek
			{
				get
				{
					return new SysaVo.WinForms.Data.Internal.DateTimeNotDayOfWeekEditor();
				}
			}
			public static ConditionEditorBase WeekOfMonth
			{
				get
				{
					return new SysaVo.WinForms.Data.Internal.DateTimeWeekOfMonthEditor();
				}
			}
			public static ConditionEditorBase NotWeekOfMonth
			{
				get
				{
					return new SysaVo.WinForms.Data.Internal.DateTimeNotWeekOfMonthEditor();
				}
			}
		}
		#endregion

		/// <summary>
		/// Returns ten fresh editors in the listed order: the comparisons first, then the
		/// day-of-week and week-of-month tests, each followed by its negation. Every call makes a
		/// new array and new editors.
		/// </summary>
		protected override IFilteringConditionEditorFactory[] GetDefaultConditionEditorList()
		{
			return new IFilteringConditionEditorFactory[] {
				EditorFactories.Equal,
				EditorFactories.NotEqual,
				EditorFactories.LessThan,
				EditorFactories.LessThanEqual,
				EditorFactories.GreaterThan,
				EditorFactories.GreaterThanEqual,
				EditorFactories.DayOfWeek,
				EditorFactories.NotDayOfWeek,
				EditorFactories.WeekOfMonth,
				EditorFactories.NotWeekOfMonth,
			};
		}

		/// <summary>
		/// Starts at Date, the enum's zero value, which is also the value ResetContentType
		/// restores.
		/// </summary>
		DateTimeContent m_contentType;
		/// <summary>
		/// Set to Minute by the constructor. Precision, ResetPrecision and Load change it later.
		/// </summary>
		DateTimePrecision m_precision;
		/// <summary>
		/// Null until it is assigned or first read through GetAggregationMethod, which fills in
		/// Min.
		/// </summary>
		IAggregationMethod<DateTime?> m_aggregationMethod;
		/// <summary>
		/// Null until it is assigned, loaded or first read through GroupMembership, which falls
		/// back to EqualDate. AfterLoad and both GroupMembership accessors give it the converter.
		/// </summary>
		IGroupMembership<DateTime?> m_groupMembership;
		/// <summary>
		/// Holds set and dirty flags per property. A property's index is its position in
		/// PropertyNames, so PropertyIndex and that array must stay in the same order. The static
		/// array is initialized before any instance exists, so it is ready when this field
		/// initializer runs.
		/// </summary>
		PropertyManager Properties = new PropertyManager(PropertyNames, new int[] { });


		/// <summary>
		/// Precision is assigned straight to the field and not through Properties.Set. A new field
		/// therefore reports Precision as not set, and ShouldSerializePrecision returns false until
		/// someone assigns it.
		/// </summary>
		public DateTimeDataField()
		{
			this.Type = typeof(DateTime);
			this.m_precision = DateTimePrecision.Minute;
		}
		
		private void AfterLoad(IPersistReader reader)
		{
			// A grouping restored from storage has not been given the converter yet. Without it,
			// grouping cannot read values.
			if (m_groupMembership != null)
			{
				m_groupMembership.Initialize(new ConversionFunction<DateTime?>(ConvertToDateTime), this);
			}
		}

		/// <summary>
		/// Only a boxed DateTime yields a value. Anything else, including a string such as
		/// "2021-03-01", yields null with no parsing, so groupings and aggregation see such cells
		/// as null.
		/// </summary>
		private DateTime? ConvertToDateTime(object value)
		{
			return value as DateTime?;
		}

		protected internal override ILeafOperand CreateLeafOperand(object value)
		{
			// A null argument is rejected. A VariableDateTime supplies its own leaf. Any other
			// value must convert to DateTime, and a failed conversion is rethrown as
			// ArgumentException with the cause attached.
			if (value == null)
				throw new ArgumentException("value cannot be null", "value");

			if (value is VariableDateTime)
				return (ILeafOperand)((VariableDateTime)value).GetLeaf();

			DateTimeLeaf leaf = new DateTimeLeaf();
			try
			{
				// Convert.ChangeType works through IConvertible. A DateTime passes through, a
				// string is parsed with the current thread culture, and an integer throws
				// InvalidCastException, which the catch below wraps.
				leaf.Value = (DateTime)Convert.ChangeType(value, typeof(DateTime));
			}
			catch (Exception exception)
			{
				throw new ArgumentException(string.Format("value='{0}' cannot be converted to DateTime", value), "value", exception);
			}
			return leaf;
		}

		protected internal override ILeafOperand CreateLeafOperand()
		{
			// A leaf bound to this field, not to a fixed value, so expressions read the row's
			// value.
			return new DateTimeLeaf { Value = this };
		}

		/// <summary>
		/// Gets the default format.
		/// </summary>
		/// <value>The default format.</value>
		public override string DefaultFormat
		{
			get
			{
				// Date and Time content pick a format from the precision. DateTime content, and
				// any other value, falls through to the switch below.
				switch (m_contentType)
				{
					case DateTimeContent.Date:
						switch (m_precision)
						{
							case DateTimePrecision.Year:
								return "yyyy";
							case DateTimePrecision.Month:
								// "y" is the culture's year-month pattern, for example March 2021
								// in an English culture.
								return "y";
						}

						// Day and any finer precision all show the short date.
						return "d";
					case DateTimeContent.Time:
						switch (m_precision)
						{
							case DateTimePrecision.Millisecond:
								// "hh" is the 12-hour clock, "FFFF" shows up to four fractional
								// digits without trailing zeros, and "tt" is the AM/PM designator.
								// Example: 14:05:09.12 renders as 02:05:09.12 PM in an English
								// culture.
								return "hh:mm:ss.FFFF tt";
							case DateTimePrecision.Second:
								// "T" is the culture's long time pattern, which includes seconds.
								// "t" below is the short time pattern, which omits them.
								return "T";
							case DateTimePrecision.Minute:
								return "t";
						}

						// Hour and any coarser precision show the hour only.
						return "h tt";
				}

				switch (m_precision)
				{
					case DateTimePrecision.Millisecond:
						// Expanded to the culture's date pattern because a standard specifier like
						// "d" cannot be joined with custom time parts.
						return GetCustomFormat("d", this.Culture) + " hh:mm:ss.FFFF tt";
					case DateTimePrecision.Second:
						// "G" is the short date plus the long time, and "g" below is the short
						// date plus the short time, so Second and Minute differ only in whether
						// seconds show.
						return "G";
					case DateTimePrecision.Minute:
						return "g";
					case DateTimePrecision.Hour:
						// Hour precision joins the culture's short date pattern with the hour and
						// the designator. Example: with a short date pattern of M/d/yyyy this
						// gives "M/d/yyyy h tt".
						return GetCustomFormat("d", this.Culture) + " h tt";
					case DateTimePrecision.Day:
						return "d";
					case DateTimePrecision.Month:
						return "y";
					case DateTimePrecision.Year:
					// Year ends here, and so does any value outside the enum, such as one cast
					// from an int.
					default:
						return "yyyy";
				}
			}
		}

		/// <summary>
		/// Formats the value.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns></returns>
		public override string FormatValue(object value)
		{
			string format = this.Format;

			// Only the part before the first ';' is used. A ';' at index 0 keeps the whole string.
			int semicolon = format.IndexOf(";");
			// Example: a Format of "d;(none)" becomes "d", and then "{0:d}" below. Text after the
			// first ';' never reaches string.Format.
			if (semicolon > 0)
			{
				format = format.Substring(0, semicolon);
			}

			// The format is wrapped as "{0:fmt}" so string.Format applies it with the field
			// culture. An empty format prints the plain value.
			format = string.IsNullOrEmpty(format) ? "{0}" : string.Format("{{0:{0}}}", format);
			// A null value formats as an empty string, because string.Format writes nothing for a
			// null argument.
			return string.Format(this.Culture, format, value);
		}

		/// <summary>
		/// Determines whether the specified type is supported.
		/// </summary>
		/// <param name="type">Type of the data.</param>
		/// <returns>
		/// 	<c>true</c> if the type is a date and time type; otherwise, <c>false</c>.
		/// </returns>
		public static bool SupportsDataType(Type type)
		{
			// The underlying type is taken first, and only TypeCode.DateTime passes.
			// DateTimeOffset and TimeSpan report TypeCode.Object, so they are rejected.
			switch (Type.GetTypeCode(DataField.GetUnderlyingType(type)))
			{
				case TypeCode.DateTime:
					return true;
			}
			return false;
		}

		/// <summary>
		/// Property names in index order. PropertyIndex below supplies the positions, and Save and
		/// Load use the same names as stream keys.
		/// </summary>
		private static readonly string[] PropertyNames = { "AggregationMethod", "GroupMembership", "ContentType", "Precision" };

		private static class PropertyIndex
		{
			public const int AggregationMethod = 0;
			public const int GroupMembership = 1;
			public const int ContentType = 2;
			public const int Precision = 3;
		}

		#region ContentType
		/// <summary>
		/// NotifyParentProperty makes a property grid refresh the parent object when this value
		/// changes.
		/// </summary>
		[NotifyParentProperty(true)]
		[XmlDocDescription("DateTimeDataField.ContentType")]
		public DateTimeContent ContentType
		{
			get
			{
				return m_contentType;
			}
			set
			{
				// Going through Properties.Set is what lets ShouldSerializeContentType report the
				// value as set.
				m_contentType = Properties.Set(value, PropertyIndex.ContentType);
				// The grouping list is reset before the check below, so Contains tests against the
				// groupings allowed for the new content type.
				ResetGroupMembershipList();
				// Changing the content type changes the allowed groupings. A current grouping that
				// is no longer allowed is replaced by the first entry of the new list.
				if (m_groupMembership != null && this.GroupMembershipList.Contains(m_groupMembership) == false)
				{
					// The replacement goes into the field directly, not through the
					// GroupMembership setter, so it is neither marked as set nor added to the list
					// again.
					m_groupMembership = (IGroupMembership<DateTime?>)this.GroupMembershipList[0];
				}
			}
		}

		[Obfuscation(Exclude = true)]
		bool ShouldSerializeContentType()
		{
			return Properties.IsSet(PropertyIndex.ContentType);
		}
		[HiddenAPI]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetContentType()
		{
			m_contentType = Properties.Reset(PropertyIndex.ContentType, DateTimeContent.Date);
		}
		#endregion
	        
		#region Precision
		/// <summary>
		/// DefaultValue matches the constructor's Minute, so a property grid shows Minute as
		/// unmodified.
		/// </summary>
		[NotifyParentProperty(true)]
		[XmlDocDescription("DateTimeDataField.Precision")]
		[DefaultValue(DateTimePrecision.Minute)]
		public DateTimePrecision Precision
		{
			get
			{
				return m_precision;
			}
			set
			{
				// DefaultFormat reads m_precision on every call, so the default display format
				// follows this change at once.
				m_precision = Properties.Set(value, PropertyIndex.Precision);
			}
		}

		[Obfuscation(Exclude = true)]
		bool ShouldSerializePrecision()
		{
			return Properties.IsSet(PropertyIndex.Precision);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		[HiddenAPI]
		public void ResetPrecision()
		{
			// Restores Minute and clears the set flag.
			m_precision = Properties.Reset(PropertyIndex.Precision, DateTimePrecision.Minute);
		}
		#endregion

		#region NestedPropertyManager Support
		/// <summary>
		/// Builds a collection with room for one entry. The as cast yields null when no grouping is
		/// stored or the grouping does not implement IPropertyManagerContainer, and that null is
		/// added unchanged.
		/// </summary>
		PropertyManager.ContainerCollection GetPropertyManagerContainers()
		{
			PropertyManager.ContainerCollection _ContainerCollection = new PropertyManager.ContainerCollection(1);
			// Only the grouping can hold nested settings, so it is the sole nested container, at
			// index GroupMembership.
			_ContainerCollection.Add(m_groupMembership as IPropertyManagerContainer, PropertyIndex.GroupMembership);
			return _ContainerCollection;
		}
		[CLSCompliant(false)]
		protected override void ResolveNestedProperties(System.IO.BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations,
			out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			// The own state is saved first, the base at the next level and the grouping after it.
			// RestorePropertyManagers must read them back in the same order.
			Properties.SaveState(savedPropertyManagers, level, index);
			// The base gets level + 1 and index 0, which places its state one level below this
			// field's. RestorePropertyManagers uses the same level and index.
			base.ResolveNestedProperties(savedPropertyManagers, level + 1, 0, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);

			// The out flags from the base call are passed on by ref, so the grouping's state adds
			// to them instead of replacing them.
			this.GetPropertyManagerContainers().ResolveNestedProperties(
				ref Properties, savedPropertyManagers, level + 1, PropertyIndex.GroupMembership,
				reverseOperations, ref isAnyPropertySet, ref	isAnyPropertyDirty);
		}
		[CLSCompliant(false)]
		protected override void RestorePropertyManagers(System.IO.BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
		{
			// Reads in the order ResolveNestedProperties wrote: the field's own state, then the
			// base one level down, then the grouping.
			Properties.RestoreFromState(savedPropertyManagers, level, index);
			base.RestorePropertyManagers(savedPropertyManagers, level + 1, 0, reverseOperations);

			this.GetPropertyManagerContainers().RestorePropertyManagers(
				ref Properties, savedPropertyManagers, level + 1, PropertyIndex.GroupMembership, reverseOperations);
		}
		/// <summary>
		/// The base flags are cleared first, then the grouping's. This field's own Properties is
		/// handed to the container collection by ref.
		/// </summary>
		protected override void ResetDirty()
		{
			base.ResetDirty();
			this.GetPropertyManagerContainers().ResetDirty(ref Properties);
		}
		/// <summary>
		/// Same order as ResetDirty: the base first, then the container collection with Properties
		/// passed by ref.
		/// </summary>
		protected override void MakeSetDirty()
		{
			base.MakeSetDirty();
			this.GetPropertyManagerContainers().MakeSetDirty(ref Properties);
		}
		#endregion
		
		/// <summary>
		/// Writes the base state, then the PropertyManager's own record, then each of the four
		/// properties, but only when ShouldSerialize allows it. The names used here are the keys
		/// Load looks up.
		/// </summary>
		[CLSCompliant(false)]
		protected override void Save(IPersistWriter writer)
		{
			base.Save(writer);

			bool shouldCopy = false;

			if (shouldCopy)
				return;

			Properties.Save(writer);

			PersistableStyle Style = writer.Style;
			if (Properties.ShouldSerialize(writer, PropertyIndex.AggregationMethod))     writer.WriteObject   ("AggregationMethod", m_aggregationMethod,   null);
			if (Properties.ShouldSerialize(writer, PropertyIndex.GroupMembership))       writer.WriteObject   ("GroupMembership",   m_groupMembership,     null);
			// Enums are written as ulong together with their enum type, and Load casts them back
			// through ReadEnum with the same type.
			if (Properties.ShouldSerialize(writer, PropertyIndex.ContentType))           writer.WriteEnum     ("ContentType",       (ulong)m_contentType,  typeof(DateTimeContent));
			if (Properties.ShouldSerialize(writer, PropertyIndex.Precision))             writer.WriteEnum     ("Precision",         (ulong)m_precision,    typeof(DateTimePrecision));
		}
		/// <summary>
		/// Mirrors Save: the base state, the PropertyManager record, then the four properties,
		/// followed by AfterLoad.
		/// </summary>
		[CLSCompliant(false)]
		protected override void Load(IPersistReader reader)
		{
			base.Load(reader);

			bool shouldCopy = false;

			if (shouldCopy)
				return;

			Properties.Load(reader);

			PersistableStyle Style = reader.Style;
			// Reset is flagged when the KeepOldValues style bit is clear, and then each property not found
			// in the stream is reset to its default.
			bool Resetting = (Style & PersistableStyle.KeepOldValues) == 0, Loaded;
			Loaded = false; if (Properties.ShouldSerialize(reader, PropertyIndex.AggregationMethod)) {var V = (IAggregationMethod<DateTime?>)reader.ReadObject    ("AggregationMethod", m_aggregationMethod,  null, out Loaded); if (Loaded) m_aggregationMethod  = Properties.Set(V, PropertyIndex.AggregationMethod); } if (Resetting && !Loaded) ResetAggregationMethod();
			// A grouping read here has not yet received the converter. AfterLoad at the end
			// supplies it.
			Loaded = false; if (Properties.ShouldSerialize(reader, PropertyIndex.GroupMembership)  ) {var V = (IGroupMembership<DateTime?>)reader.ReadObject    ("GroupMembership",   m_groupMembership,    null, out Loaded); if (Loaded) m_groupMembership    = Properties.Set(V, PropertyIndex.GroupMembership);   } if (Resetting && !Loaded) ResetGroupMembership();
			// ContentType is stored in the field rather than through the property setter, so
			// loading neither resets the grouping list nor replaces the loaded grouping.
			Loaded = false; if (Properties.ShouldSerialize(reader, PropertyIndex.ContentType)      ) {var V = (DateTimeContent)reader.ReadEnum       ("ContentType",       typeof(DateTimeContent), out Loaded);     if (Loaded) m_contentType        = Properties.Set(V, PropertyIndex.ContentType);       } if (Resetting && !Loaded) ResetContentType();
			// Example: if the stream has no Precision and the style lacks KeepOldValues,
			// ResetPrecision runs and gives Minute with no set flag. With KeepOldValues, the
			// current precision stays.
			Loaded = false; if (Properties.ShouldSerialize(reader, PropertyIndex.Precision)        ) {var V = (DateTimePrecision)reader.ReadEnum     ("Precision",         typeof(DateTimePrecision), out Loaded);   if (Loaded) m_precision          = Properties.Set(V, PropertyIndex.Precision);         } if (Resetting && !Loaded) ResetPrecision();

			// Must run after all properties load, so a restored grouping gets the converter.
			AfterLoad(reader);
		}
		
		#region AggregationMethod
		[Obfuscation(Exclude = true)]
		bool ShouldSerializeAggregationMethod()
		{
			// True only after an explicit assignment or a load. The Min fallback from
			// GetAggregationMethod is never marked as set.
			return Properties.IsSet(PropertyIndex.AggregationMethod);
		}
		[HiddenAPI]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetAggregationMethod()
		{
			// Nulls the field and clears the set flag, so the next read of AggregationMethod
			// builds Min again.
			m_aggregationMethod = Properties.Reset(PropertyIndex.AggregationMethod, (IAggregationMethod<DateTime?>)null);
		}
		#endregion

		#region GroupMembership
		[Obfuscation(Exclude = true)]
		bool ShouldSerializeGroupMembership()
		{
			// True only after an explicit assignment or a load, not for the EqualDate fallback.
			return Properties.IsSet(PropertyIndex.GroupMembership);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		[HiddenAPI]
		public void ResetGroupMembership()
		{
			// Nulls the field and clears the set flag, so the next read of GroupMembership builds
			// and initializes EqualDate again.
			m_groupMembership = Properties.Reset(PropertyIndex.GroupMembership, (IGroupMembership<DateTime?>)null);
		}
		#endregion

		private IAggregationMethod<DateTime?> GetAggregationMethod()
		{
			// Without an explicit choice, aggregation uses the earliest value (Min). The default
			// is built on demand and is not marked as set.
			if (m_aggregationMethod == null)
				m_aggregationMethod = DateTimeDataField.AggregationMethods.Min;
			return m_aggregationMethod;
		}

		/// <summary>
		/// Content visibility tells the designer serializer to write the object's own properties
		/// rather than a reference. The converter lets a property grid expand the object.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public override IAggregationMethod AggregationMethod
		{
			get
			{
				return GetAggregationMethod();
			}
			set
			{
				// An aggregation with the same display name replaces that list entry in place.
				// Otherwise it is appended, so the list holds at most one entry per name set
				// through this setter.
				m_aggregationMethod = Properties.Set((IAggregationMethod<DateTime?>)value, PropertyIndex.AggregationMethod);
				for (int i = 0; i < this.AggregationMethodList.Count; i++)
				{
					// Example: with the default list Max, Min, First, Last, assigning a new Max
					// replaces index 0 and the list keeps four entries. An aggregation with a new
					// display name becomes a fifth entry.
					if (m_aggregationMethod.DisplayName == this.AggregationMethodList[i].DisplayName)
					{
						this.AggregationMethodList.RemoveAt(i);
						this.AggregationMethodList.Insert(i, (IAggregationMethod)m_aggregationMethod);
						this.InvalidateData();
						return;
					}
				}
				this.AggregationMethodList.Add((IAggregationMethod)m_aggregationMethod);
				this.InvalidateData();
			}
		}

		/// <summary>
		/// Hidden from designer serialization. Save and Load persist it under the GroupMembership
		/// key instead.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public override IGroupMembership GroupMembership
		{
			get
			{
				// Falls back to equal-date grouping, initialized with the converter so it can read
				// row values.
				if (m_groupMembership == null)
				{
					// EqualDate builds a new grouping on each access, so this field owns the
					// instance it stores.
					m_groupMembership = DateTimeDataField.GroupMemberships.EqualDate;
					m_groupMembership.Initialize(new ConversionFunction<DateTime?>(ConvertToDateTime), this);
				}
				return m_groupMembership;
			}
			set
			{
				// A grouping that is not an IGroupMembership<DateTime?> fails this cast with
				// InvalidCastException.
				m_groupMembership = Properties.Set((IGroupMembership<DateTime?>)value, PropertyIndex.GroupMembership);
				// Every grouping assigned here needs the conversion function before use. Loaded
				// groupings get it in AfterLoad.
				m_groupMembership.Initialize(new ConversionFunction<DateTime?>(ConvertToDateTime), this);
				// Appended on every assignment, without searching for an existing entry.
				this.GroupMembershipList.Add((IGroupMembership)m_groupMembership);
				this.InvalidateData();
			}
		}

		#region AggregationMethods

		/// <summary>
		/// Each getter returns a new instance, so aggregations never share state between fields.
		/// </summary>
		public static class AggregationMethods
		{
			public static IAggregationMethod<DateTime?> Max
			{
				get
				{
					return new DateTimeDataField.MaxAggregation();
				}
			}
			public static IAggregationMethod<DateTime?> Min
			{
				get
				{
					return new DateTimeDataField.MinAggregation();
				}
			}
			public static IAggregationMethod<DateTime?> First
			{
				get
				{
					// First and Last come from DataField's generic implementations, instantiated
					// for DateTime?.
					return new DataField.FirstAggregation<DateTime?>();
				}
			}
			public static IAggregationMethod<DateTime?> Last
			{
				get
				{
					return new DataField.LastAggregation<DateTime?>();
				}
			}
		}

		#region MaxAggregation
		/// <summary>
		/// Keeps the latest non-null DateTime in a group. Key is the fixed identifier and
		/// DisplayName the localized label; the AggregationMethod setter matches list entries by
		/// DisplayName.
		/// </summary>
		private class MaxAggregation : DataField.IAggregationMethod<DateTime?>
		{
			#region IAggregationMethod Members

			public string DisplayName
			{
				get
				{
					return Resources.MaxAggregationMethodName;
				}
			}
			public string Key
			{
				get
				{
					return "Max";
				}
			}
			/// <summary>
			/// Returns null for every type, so no custom numeric converter applies.
			/// </summary>
			public SysaVo.WinForms.Data.Internal.NumericConverter GetCustomConverter(Type type)
			{
				return null;
			}

			public DateTime? Aggregate(DateTime? current, DateTime? lastResult, int index, bool last)
			{
				// Nulls are skipped: the first non-null value seeds the result and later nulls
				// keep it. Ties keep the earlier value.
				if (lastResult == null)
				{
					return current;
				}
				if (current == null)
				{
					return lastResult;
				}
				// Example: over 2021-03-01, null, 2021-05-01, the result goes from null to
				// 2021-03-01, stays there on the null, then becomes 2021-05-01. index and last
				// play no part in the result.
				if (current > lastResult)
				{
					return current;
				}
				return lastResult;
			}

			#endregion
		}
		#endregion

		#region MinAggregation
		/// <summary>
		/// Keeps the earliest non-null DateTime. It is the default aggregation that
		/// GetAggregationMethod falls back to.
		/// </summary>
		private class MinAggregation : DataField.IAggregationMethod<DateTime?>
		{
			#region IAggregationMethod Members

			public string DisplayName
			{
				get
				{
					return Resources.MinAggregationMethodName;
				}
			}
			public string Key
			{
				get
				{
					return "Min";
				}
			}
			public SysaVo.WinForms.Data.Internal.NumericConverter GetCustomConverter(Type type)
			{
				return null;
			}

			public DateTime? Aggregate(DateTime? current, DateTime? lastResult, int index, bool last)
			{
				// Same null handling as Max, but the smaller value is kept.
				if (lastResult == null)
				{
					return current;
				}
				if (current == null)
				{
					return lastResult;
				}
				// Example: over 2021-05-01, 2021-03-01, null, the result is 2021-03-01. A group
				// that holds only nulls yields null.
				if (current < lastResult)
				{
					return current;
				}
				return lastResult;
			}

			#endregion
		}
		#endregion
		#endregion

		/// <summary>
		/// Every read builds four new instances in the order Max, Min, First, Last. The Min
		/// fallback stored by GetAggregationMethod is a separate instance from the one in this
		/// list.
		/// </summary>
		protected override IAggregationMethod[] DefaultAggregationMethodList
		{
			get
			{
				return new IAggregationMethod[] {
					DateTimeDataField.AggregationMethods.Max,
					DateTimeDataField.AggregationMethods.Min,
					DateTimeDataField.AggregationMethods.First,
					DateTimeDataField.AggregationMethods.Last,
				};
			}
		}

		protected override IGroupMembership[] DefaultGroupMembershipList
		{
			get
			{
				// The content type decides the choices: nine date-part and date-interval groupings
				// for Date, three time-of-day groupings for Time, and thirteen covering both for
				// DateTime. Constant appears in none of these lists. Each read builds new
				// instances.
				switch (m_contentType)
				{
					case DateTimeContent.Date:
						return new IGroupMembership[] {
							DateTimeDataField.GroupMemberships.DayOfMonth,
							DateTimeDataField.GroupMemberships.DayOfWeek,
							DateTimeDataField.GroupMemberships.EqualDate,
							DateTimeDataField.GroupMemberships.FixedSizeInterval,
							DateTimeDataField.GroupMemberships.Month,
							DateTimeDataField.GroupMemberships.Outlook,
							DateTimeDataField.GroupMemberships.VariableSizeInterval,
							DateTimeDataField.GroupMemberships.Week,
							DateTimeDataField.GroupMemberships.Year,
						};
					case DateTimeContent.Time:
						return new IGroupMembership[] {
							DateTimeDataField.GroupMemberships.EqualTime,
							DateTimeDataField.GroupMemberships.FixedSizeTimeInterval,
							DateTimeDataField.GroupMemberships.VariableSizeTimeInterval,
						};
					case DateTimeContent.DateTime:
						return new IGroupMembership[] {
							DateTimeDataField.GroupMemberships.EqualValue,
							DateTimeDataField.GroupMemberships.EqualDate,
							DateTimeDataField.GroupMemberships.EqualTime,
							DateTimeDataField.GroupMemberships.DayOfMonth,
							DateTimeDataField.GroupMemberships.DayOfWeek,
							DateTimeDataField.GroupMemberships.FixedSizeInterval,
							DateTimeDataField.GroupMemberships.FixedSizeTimeInterval,
							DateTimeDataField.GroupMemberships.Month,
							DateTimeDataField.GroupMemberships.VariableSizeInterval,
							DateTimeDataField.GroupMemberships.VariableSizeTimeInterval,
							DateTimeDataField.GroupMemberships.Outlook,
							DateTimeDataField.GroupMemberships.Week,
							DateTimeDataField.GroupMemberships.Year,
						};
					// Unknown content types give no grouping list.
					default:
						return null;
				}
			}
		}

		#region GroupMemberships


		/// <summary>
		/// Factory properties: each one builds a new grouping named from Resources. Interval
		/// groupings with a size also get a default Size.
		/// </summary>
		public static class GroupMemberships
		{
			#region EqualValueInterval
			public static EqualValueGrouping<DateTime?> EqualValue
			{
				get
				{
					return new EqualValueGrouping<DateTime?>() { Name = Resources.DateTimeEqualValueGrouping };
				}
			}
			#endregion

			#region EqualTimeInterval
			public static EqualTimeGrouping EqualTime
			{
				get
				{
					return new EqualTimeGrouping() { Name = Resources.DateTimeEqualTimeGrouping };
				}
			}
			#endregion
			#region EqualDateInterval
			public static EqualDateGrouping EqualDate
			{
				get
				{
					return new EqualDateGrouping() { Name = Resources.DateTimeEqualDateGrouping };
				}
			}
			#endregion
			#region FixedSizeTimeIntervalGrouping
			public static FixedSizeTimeIntervalGrouping FixedSizeTimeInterval
			{
				get
				{
					// The default size is one millisecond, the smallest size the Size setter
					// accepts in a convenient unit.
					return new FixedSizeTimeIntervalGrouping() { Size = new TimeSpan(0, 0, 0, 0, 1), Name = Resources.FixedSizeTimeIntervalGrouping };
				}
			}
			#endregion
			#region VariableSizeTimeIntervalGrouping
			public static VariableSizeTimeIntervalGrouping VariableSizeTimeInterval
			{
				get
				{
					return new VariableSizeTimeIntervalGrouping() { Name = Resources.VariableSizeTimeIntervalGrouping };
				}
			}
			#endregion

			#region YearInterval
			public static YearGroupMembership Year
			{
				get
				{
					return new YearGroupMembership() { Name = Resources.YearGroupMembership };
				}
			}
			#endregion
			#region MonthInterval
			public static MonthGroupMembership Month
			{
				get
				{
					return new MonthGroupMembership() { Name = Resources.MonthGroupMembership };
				}
			}
			#endregion
			#region DayOfMonthInterval
			public static DayOfMonthGroupMembership DayOfMonth
			{
				get
				{
					return new DayOfMonthGroupMembership() { Name = Resources.DayOfMonth };
				}
			}
			#endregion

			#region WeekInterval
			public static WeekGroupMembership Week
			{
				get
				{
					return new WeekGroupMembership() { Name = Resources.WeekGroupMembership };
				}
			}
			#endregion
			#region DayOfWeekInterval
			public static DayOfWeekGroupMembership DayOfWeek
			{
				get
				{
					return new DayOfWeekGroupMembership() { Name = Resources.DayOfWeekGroupMembership };
				}
			}
			#endregion

			#region FixedSizeIntervalGrouping
			public static FixedSizeIntervalGrouping FixedSizeInterval
			{
				get
				{
					// The default interval is one day.
					return new FixedSizeIntervalGrouping() { Size = new TimeSpan(1, 0, 0, 0), Name = Resources.FixedSizeIntervalGrouping };
				}
			}
			#endregion
			#region VariableSizeIntervalGrouping
			public static VariableSizeIntervalGrouping VariableSizeInterval
			{
				get
				{
					return new VariableSizeIntervalGrouping() { Name = Resources.VariableSizeIntervalGrouping };
				}
			}
			#endregion
			#region OutlookIntervalGrouping
			public static OutlookIntervalGrouping Outlook
			{
				get
				{
					return new OutlookIntervalGrouping() { Name = Resources.OutlookIntervalGrouping };
				}
			}
			#endregion

			#region ConstantInterval
			/// <summary>
			/// DefaultGroupMembershipList offers this for no content type, so it is reachable only
			/// by direct assignment.
			/// </summary>
			public static ConstantGrouping<DateTime?> Constant
			{
				get
				{
					return new ConstantGrouping<DateTime?>() { Name = Resources.ConstantIntervalGrouping };
				}
			}
			#endregion
		}

		#region EqualTime
		/// <summary>
		/// Groups values by clock time and ignores the date. The key is the time-of-day tick count
		/// stored as a double, and the expression form uses TimeOfDate.
		/// </summary>
		public sealed class EqualTimeGrouping : DataField.EqualKeyGrouping<double, DateTime>
		{
			protected override string DefaultTitle
			{
				get
				{
					// The title is the {Key} macro, which EqualTimeGroupDefinition expands to the
					// time of day.
					return "{Key}";
				}
			}
			protected override int CompareObjects(object x, object y)
			{
				DateTime? xdt = x as DateTime?;
				DateTime? ydt = y as DateTime?;
				// Only the time of day is compared: the date's ticks are subtracted, leaving a
				// DateTime on day zero.
				if (xdt != null)
					xdt = xdt.Value.AddTicks(-xdt.Value.Date.Ticks);
				if (ydt != null)
					ydt = ydt.Value.AddTicks(-ydt.Value.Date.Ticks);
				// A null sorts before any value. When both are null the result is 0.
				if (xdt != null)
					return xdt.Value.CompareTo(ydt);
				if (ydt != null)
					return -ydt.Value.CompareTo(xdt);
				return 0;
			}
			protected override DataField.GroupDefinition CreateGroupFromKey(double? key, SortDirection sortDirection, FormatStringExpander formatStringExpander, DataFieldCollection dataFields)
			{
				// This grouping is passed both as the comparer and as the owning grouping.
				return new EqualTimeGroupDefinition(this, key, formatStringExpander, dataFields, this);
			}
			protected override double? GetKeyFromValue(DateTime value)
			{
				// The key is the time-of-day tick count held as a double, and Belongs compares it
				// exactly against TimeOfDay.Ticks.
				return value.TimeOfDay.Ticks;
			}
			protected override IGroupingExpression GetGroupExpression(IEnumerable<DataField> dataFields, SortDirection sortDirection, out bool supported)
			{
				// Set to true because the grouping has an expression form: the TimeOfDate tree
				// over this field.
				supported = true;
				return new TreeGroupingExpression
				{
					Tree = new TimeOfDate((DateTimeDataField)this.DataField)
				};
			}

			private sealed class EqualTimeGroupDefinition : DataField.GroupDefinition
			{
				/// <summary>
				/// Time-of-day ticks, or null for the null group.
				/// </summary>
				double? m_key;

				public EqualTimeGroupDefinition(DataField.EqualKeyGrouping<double, DateTime> comparer, double? key,
					FormatStringExpander formatStringExpander, DataFieldCollection dataFields, 
					DataField.GroupMembershipBase groupMembership)
					: base(formatStringExpander, dataFields, groupMembership)
				{
					m_key = key;
				}

				protected override void ExpandMacro(ref FormatStringExpander.IRenderableItem renderableItem, FormatStringExpander.Token token, System.Globalization.CultureInfo culture)
				{
					if (token.Value == "Key")
					{
						if (renderableItem == null)
						{
							renderableItem = new FormatStringExpander.TextItem();
						}
						// The key is turned back into a TimeSpan to render the time of day.
						renderableItem.Value = m_key == null? Resources.NullGroupTitle: this.ExpandFormat(new TimeSpan((long)m_key.Value));
					}
					else
					{
						base.ExpandMacro(ref renderableItem, token, culture);
					}
				}
				public override bool Belongs(object value)
				{
					DateTime? dt = value as DateTime?;
					if (dt == null)
					{
						return m_key == null;
					}
					if (m_key == null)
					{
						return false;
					}
					// The long tick count converts to double for the comparison. Time-of-day ticks
					// stay below 864,000,000,000, well inside the range a double holds exactly.
					return m_key.Value == dt.Value.TimeOfDay.Ticks;
				}
			}
		}
		#endregion
		#region EqualDate
		/// <summary>
		/// Groups values by calendar day. The key is the date at midnight, and the expression form
		/// uses DateOfDateTime.
		/// </summary>
		public sealed class EqualDateGrouping : DataField.EqualKeyGrouping<DateTime, DateTime>
		{
			protected override string DefaultTitle
			{
				get
				{
					return "{Key}";
				}
			}
			protected override int CompareObjects(object x, object y)
			{
				DateTime? xdt = x as DateTime?;
				DateTime? ydt = y as DateTime?;
				// Only the date part is compared, so all times within a day group together.
				if (xdt != null)
					xdt = xdt.Value.Date;
				if (ydt != null)
					ydt = ydt.Value.Date;
				if (xdt != null)
					return xdt.Value.CompareTo(ydt);
				if (ydt != null)
					return -ydt.Value.CompareTo(xdt);
				return 0;
			}
			protected override DateTime? GetKeyFromValue(DateTime value)
			{
				// Example: 2021-03-01 14:30 and 2021-03-01 08:00 both give 2021-03-01 00:00.
				return value.Date;
			}
			protected override DataField.GroupDefinition CreateGroupFromKey(DateTime? key, SortDirection sortDirection, FormatStringExpander formatStringExpander, DataFieldCollection dataFields)
			{
				// The expander is parsed once and then cloned, so each group renders from its own
				// copy.
				formatStringExpander.ParseXmlIfNeeded();
				formatStringExpander = (FormatStringExpander)((ICloneable)formatStringExpander).Clone();
				return new EqualDateGroupDefinition(key, formatStringExpander, dataFields, this);
			}
			protected override IGroupingExpression GetGroupExpression(IEnumerable<DataField> dataFields, SortDirection sortDirection, out bool supported)
			{
				supported = true;
				return new TreeGroupingExpression
				{
					Tree = new DateOfDateTime((DateTimeDataField)this.DataField)
				};
			}

			private sealed class EqualDateGroupDefinition : DataField.GroupDefinition
			{
				DateTime? m_key;

				public EqualDateGroupDefinition(DateTime? key, FormatStringExpander formatStringExpander, DataFieldCollection dataFields, DataField.GroupMembershipBase groupMembership)
					: base(formatStringExpander, dataFields, groupMembership)
				{
					m_key = key;
				}

				protected override void ExpandMacro(ref FormatStringExpander.IRenderableItem renderableItem, FormatStringExpander.Token token, System.Globalization.CultureInfo culture)
				{
					if (token.Value == "Key")
					{
						if (renderableItem == null)
						{
							renderableItem = new FormatStringExpander.TextItem();
						}
						// ToShortDateString uses the current thread culture, not the culture
						// argument.
						renderableItem.Value = m_key == null ? Resources.NullGroupTitle : m_key.Value.Date.ToShortDateString();
					}
					else
					{
						base.ExpandMacro(ref renderableItem, token, culture);
					}
				}
				public override bool Belongs(object value)
				{
					DateTime? dt = value as DateTime?;
					if (dt == null)
					{
						return m_key == null;
					}
					if (m_key == null)
					{
						return false;
					}
					// The time is dropped before comparing, so any time on the key's day belongs.
					return m_key.Value == dt.Value.Date;
				}
			}
		}
		#endregion
		#region FixedSizeTimeIntervalGrouping
		/// <summary>
		/// Fixed-size intervals over the time of day only. It inherits the DateTime fixed-interval
		/// logic and replaces the numeric mapping with time-of-day ticks, so rows from different
		/// days share intervals.
		/// </summary>
		public sealed class FixedSizeTimeIntervalGrouping : FixedSizeIntervalGrouping
		{
			protected override double ToNumeric(DateTime value)
			{
				DateTime date = value.Date;
				// Keeps only the time of day in ticks. Example: 14:30 gives 522,000,000,000.
				return value.AddTicks(-date.Ticks).Ticks;
			}
			protected override DateTime FromNumeric(double value)
			{
				if (value < 0)
				{
					// Negative tick counts are wrapped forward by one day (864,000,000,000 ticks),
					// so interval starts before midnight map back into the time-of-day range.
					value += 24 * 60 * 60 * 1000.0 * 10000;
				}
				// The cast truncates any fraction, and the result is a DateTime on day zero.
				return new DateTime((long)value);
			}
			protected override IOperand<double> OriginNumericOperandProtected
			{
				get
				{
					DateTime time = this.Origin;
					// Example: the base constructor sets Origin to SqlDateTime.MinValue, whose
					// time of day is midnight, so this gives 0 and intervals start at 00:00.
					return (NumericLeaf)(double)(time.Ticks - time.Date.Ticks);
				}
			}
			protected override IOperand<double> TOperandToNumeric(IOperand<DateTime> operand)
			{
				// Null operands map to a null number, and the rest map to time-of-day ticks,
				// matching ToNumeric.
				return new NumericCondition
				{
					TestCondition = new DateTimeIsNull
					{
						Operand = operand
					},
					TrueExpression = new NumericLeaf
					{
						Value = null
					},
					FalseExpression = new DateTimeTicks
					{
						Operand = new TimeOfDate(operand)
					}
				};
			}
			protected override DataField.GroupDefinition CreateGroupFromValue(object value, SortDirection sortDirection,
				FormatStringExpander formatStringExpander, DataFieldCollection dataFields)
			{
				// The base builds the interval, and it is rewrapped as a
				// TimeIntervalGroupDefinition so that membership and titles use the time of day. A
				// null group keeps only the converter, the expander and the open end point.
				IntervalGroupDefinition base_IntervalGroupDefinition = (IntervalGroupDefinition)base.CreateGroupFromValue(value, sortDirection, formatStringExpander, dataFields);
				if (base_IntervalGroupDefinition.NullGroup)
				{
					return new TimeIntervalGroupDefinition(this.ConversionFunction, base_IntervalGroupDefinition.FormatStringExpander, dataFields, base_IntervalGroupDefinition.OpenEndPoint, this);
				}
				return new TimeIntervalGroupDefinition(base_IntervalGroupDefinition.From, base_IntervalGroupDefinition.To, this.ConversionFunction, sortDirection, base_IntervalGroupDefinition.FormatStringExpander, dataFields, base_IntervalGroupDefinition.OpenEndPoint, this.MinValue, this.MaxValue, this);
			}

			/// <summary>
			/// Hides the base Size with new, so this check runs only when Size is set through this
			/// type. A base-typed reference goes straight to the base setter.
			/// </summary>
			public new TimeSpan Size
			{
				get
				{
					return base.Size;
				}
				set
				{
					// Size must be between 1 tick and one day exclusive, because values are
					// reduced to time of day and a day or more would form a single group.
					if (value.Ticks <= 0 || value.Ticks >= 24 * 60 * 60 * 1000.0 * 10000)
						throw new Exception("Interval Size must be less than a day");

					base.Size = value;
				}
			}

			protected override Control GetInputControlsInternal()
			{
				// Returns the editor control bound to this grouping.
				return new DateTimeFixedSizeTimeIntervalGroupMembershipUserControl { GroupMembership = this };
			}
		}
		/// <summary>
		/// Group definition shared by the fixed and variable time-of-day groupings and built in
		/// their CreateGroupFromValue.
		/// </summary>
		sealed class TimeIntervalGroupDefinition : DataField.IntervalGrouping<DateTime>.IntervalGroupDefinition
		{
			public TimeIntervalGroupDefinition(DateTime start, DateTime end, DataField.ConversionFunction<DateTime?> conversionFunction,
				SortDirection sortDirection, FormatStringExpander formatStringExpander, DataFieldCollection dataFields, EndPoint openEndPoint,
				DateTime minValue, DateTime maxValue, DataField.GroupMembershipBase groupMembership)
				: base(start, end, conversionFunction, sortDirection, formatStringExpander, dataFields, openEndPoint, minValue, maxValue, groupMembership)
			{
			}
			public TimeIntervalGroupDefinition(DataField.ConversionFunction<DateTime?> conversionFunction,
				FormatStringExpander formatStringExpander, DataFieldCollection dataFields, EndPoint openEndPoint, DataField.GroupMembershipBase groupMembership)
				: base(conversionFunction, formatStringExpander, dataFields, openEndPoint, groupMembership)
			{
			}
			public override bool Belongs(object value)
			{
				DateTime? dt = value as DateTime?;
				if (dt != null)
				{
					DateTime date = dt.Value;
					// The value is stripped to its time of day before the base interval test,
					// because the bounds are time-of-day ticks on day zero.
					value = dt = new DateTime?(date.AddTicks(-date.Date.Ticks));
				}
				return base.Belongs(value);
			}
			protected override void ExpandMacro(ref FormatStringExpander.IRenderableItem renderableItem, 
				FormatStringExpander.Token token, System.Globalization.CultureInfo culture)
			{
				string value = null;
				if (token.Value == "From")
				{
					// In descending order From and To are swapped, so the title reads in display
					// order. ToLongTimeString uses the current thread culture. Tokens other than
					// From and To leave renderableItem as it was and do not call the base.
					value = this.SortDirection == SortDirection.Ascending? this.ExpandFormat(this.From.ToLongTimeString()): this.ExpandFormat(this.To.ToLongTimeString());
				}
				else if (token.Value == "To")
				{
					value = this.SortDirection == SortDirection.Ascending? this.ExpandFormat(this.To.ToLongTimeString()): this.ExpandFormat(this.From.ToLongTimeString());
				}
				if (value != null)
				{
					if (renderableItem == null)
					{
						renderableItem = new FormatStringExpander.TextItem();
					}
					renderableItem.Value = value;
				}
			}
		}
		#endregion
		#region VariableSizeTimeIntervalGrouping
		/// <summary>
		/// Variable-size intervals over the time of day, bounded to day zero from 00:00 to just
		/// before midnight.
		/// </summary>
		public sealed class VariableSizeTimeIntervalGrouping : VariableSizeIntervalGrouping
		{
			protected override DateTime MinValue
			{
				get
				{
					// Zero ticks is midnight of day zero, the start of the time-of-day range.
					return new DateTime(0L); 
				}
			}
			protected override DateTime MaxValue
			{
				get
				{
					// One day in ticks minus one, which is the last instant of day zero,
					// 23:59:59.9999999.
					return new DateTime(24 * 60 * 60 * 1000L * 10000 - 1L);
				}
			}
			protected override double ToNumeric(DateTime value)
			{
				// Time-of-day ticks, so dates on different days fall into the same interval when
				// their clock times do.
				return value.Ticks - value.Date.Ticks;
			}
			protected override IOperand<double> OriginNumericOperandProtected
			{
				get
				{
					DateTime time = this.Origin;
					// Same reduction as ToNumeric. Example: an Origin of 1753-01-01 06:00 gives
					// the ticks of 6:00, which is 216,000,000,000.
					return (NumericLeaf)(double)(time.Ticks - this.Origin.Date.Ticks);
				}
			}
			protected override IOperand<double> TOperandToNumeric(IOperand<DateTime> operand)
			{
				// Maps each operand to time-of-day ticks, as ToNumeric does in memory.
				return new DateTimeTicks
				{
					Operand = new TimeOfDate(operand)
				};
			}
			protected override DataField.GroupDefinition CreateGroupFromValue(object value, SortDirection sortDirection,
				FormatStringExpander formatStringExpander, DataFieldCollection dataFields)
			{
				// Same rewrapping as in the fixed variant, so Belongs and titles work on the time
				// of day.
				IntervalGroupDefinition base_IntervalGroupDefinition = (IntervalGroupDefinition)base.CreateGroupFromValue(value, sortDirection, formatStringExpander, dataFields);
				if (base_IntervalGroupDefinition.NullGroup)
				{
					return new TimeIntervalGroupDefinition(this.ConversionFunction, base_IntervalGroupDefinition.FormatStringExpander, dataFields, base_IntervalGroupDefinition.OpenEndPoint, this);
				}
				return new TimeIntervalGroupDefinition(base_IntervalGroupDefinition.From, base_IntervalGroupDefinition.To, this.ConversionFunction, sortDirection, base_IntervalGroupDefinition.FormatStringExpander, dataFields, base_IntervalGroupDefinition.OpenEndPoint, this.MinValue, this.MaxValue, this);
			}

			protected override Control GetInputControlsInternal()
			{
				return new DateTimeVariableSizeTimeIntervalGroupMembershipUserControl { GroupMembership = this };
			}
		}
		#endregion

		#region OutlookIntervalGrouping
		/// <summary>
		/// Groups values by age relative to today: three 30-day buckets, three 7-day buckets, one
		/// bucket for each earlier weekday of this week, then yesterday and today so far. The
		/// buckets are built from the clock at construction.
		/// </summary>
		public class OutlookIntervalGrouping : DateTimeDataField.VariableSizeIntervalGrouping
		{
			/// <summary>
			/// Must equal the total of the six month and week buckets added in the constructor,
			/// because Origin is placed that many days before this week's Sunday.
			/// </summary>
			const int m_daysUntilOlder = 111;
			/// <summary>
			/// Intervals are computed from the clock when the object is built, so an instance kept
			/// across midnight groups by a stale day.
			/// </summary>
			public OutlookIntervalGrouping()
			{
				this.LowerGroupTitle = Resources.OutlookIntervalLowerGroupTitle;
				this.UpperGroupTitle = Resources.OutlookIntervalUpperGroupTitle;

				// 0 for Sunday up to 6 for Saturday, as in System.DayOfWeek.
				int dayOfWeek = (int)DateTime.Today.DayOfWeek;
				this.Intervals.Add(new IntervalDefinition<TimeSpan>
				{
					Title = Resources.OutlookIntervalThreeMonthsAgo,
					Size = new TimeSpan(30, 0, 0, 0)
				});
				this.Intervals.Add(new IntervalDefinition<TimeSpan>
				{
					Title = Resources.OutlookIntervalTwoMonthsAgo,
					Size = new TimeSpan(30, 0, 0, 0)
				});
				this.Intervals.Add(new IntervalDefinition<TimeSpan>
				{
					Title = Resources.OutlookIntervalLastMonth,
					Size = new TimeSpan(30, 0, 0, 0)
				});
				this.Intervals.Add(new IntervalDefinition<TimeSpan>
				{
					Title = Resources.OutlookIntervalThreeWeeksAgo,
					Size = new TimeSpan(7, 0, 0, 0)
				});
				this.Intervals.Add(new IntervalDefinition<TimeSpan>
				{
					Title = Resources.OutlookIntervalTwoWeeksAgo,
					Size = new TimeSpan(7, 0, 0, 0)
				});
				this.Intervals.Add(new IntervalDefinition<TimeSpan>
				{
					Title = Resources.OutlookIntervalLastWeek,
					Size = new TimeSpan(7, 0, 0, 0)
				});
				// Example: on Saturday (6) the loop adds i = 0..4, Sunday through Thursday, and
				// Yesterday then covers Friday.
				int i;
				// Adds one-day buckets for weekdays before yesterday. Example: on Thursday (4) the
				// loop adds i = 0..2, titled Sunday, Monday and Tuesday, and Wednesday is covered
				// by Yesterday. On Sunday (0) and Monday (1) it adds nothing.
				for (i = 0; i < dayOfWeek - 1; ++i)
				{
					IntervalDefinition<TimeSpan> interval = new IntervalDefinition<TimeSpan>
					{
						Size = new TimeSpan(1, 0, 0, 0)
					};
					switch ((DayOfWeek)i)
					{
						case System.DayOfWeek.Friday:
							interval.Title = Resources.OutlookIntervalFriday;
							break;
						case System.DayOfWeek.Monday:
							interval.Title = Resources.OutlookIntervalMonday;
							break;
						case System.DayOfWeek.Saturday:
							interval.Title = Resources.OutlookIntervalSaturday;
							break;
						case System.DayOfWeek.Sunday:
							interval.Title = Resources.OutlookIntervalSunday;
							break;
						case System.DayOfWeek.Thursday:
							interval.Title = Resources.OutlookIntervalThursday;
							break;
						case System.DayOfWeek.Tuesday:
							interval.Title = Resources.OutlookIntervalTuesday;
							break;
						case System.DayOfWeek.Wednesday:
							interval.Title = Resources.OutlookIntervalWednesday;
							break;
					}
					this.Intervals.Add(interval);
				}
				// On Sunday no Yesterday bucket is added.
				if (dayOfWeek > 0)
				{
					this.Intervals.Add(new IntervalDefinition<TimeSpan>
					{
						Title = Resources.OutlookIntervalYesterday,
						Size = new TimeSpan(1, 0, 0, 0)
					});
				}
				// Today covers midnight to the moment of construction, so values later today fall
				// past the last interval.
				this.Intervals.Add(new IntervalDefinition<TimeSpan>
				{
					Title = Resources.OutlookIntervalToday,
					Size = DateTime.Now - DateTime.Today
				});
				// Origin lies the current weekday count plus 111 days before today, so the first
				// interval starts there. The intervals then run forward to now: 30 + 30 + 30 + 7 +
				// 7 + 7 = 111 days, then one day per earlier weekday, yesterday and the partial
				// today.
				this.Origin = DateTime.Today - new TimeSpan((int)DateTime.Today.DayOfWeek + m_daysUntilOlder, 0, 0, 0);
			}
			/// <summary>
			/// For descending order, Origin moves to now and the interval list is reversed.
			/// Ascending order restores the weekday-aligned Origin. The IntervalsReversed checks
			/// keep repeated calls from flipping the order twice.
			/// </summary>
			protected override void MatchOriginAndIntervalOrderWithSortDirection(SortDirection sortDirection)
			{
				switch (sortDirection)
				{
					case SortDirection.Ascending:
						if (this.IntervalsReversed)
						{
							// Restores the weekday-aligned Origin the constructor set, recomputed
							// from today's date.
							this.Origin = DateTime.Today - new TimeSpan((int)DateTime.Today.DayOfWeek + m_daysUntilOlder, 0, 0, 0);
							this.ReverseIntevals(false);
						}
						break;
					case SortDirection.Descending:
						if (this.IntervalsReversed == false)
						{
							// Descending intervals run backwards from the current moment.
							this.Origin = DateTime.Now;
							this.ReverseIntevals(true);
						}
						break;
				}
			}

			protected override Control GetInputControlsInternal()
			{
				// Returns an empty panel, because this grouping offers no settings to edit.
				return new Panel();
			}
		}
		#endregion

		#region YearGroupMembership
		/// <summary>
		/// Groups values by calendar year. The key is the year, for example 2021.
		/// </summary>
		public sealed class YearGroupMembership : EqualKeyGrouping<int, DateTime>
		{
			protected override IGroupingExpression GetGroupExpression(IEnumerable<DataField> dataFields, SortDirection sortDirection, out bool supported)
			{
				// Expression form: null rows go to the TrueExpression chosen below, and other rows
				// to the year of the field's value.
				TreeGroupingExpression root = new TreeGroupingExpression();
				NumericCondition mergeNulls = new NumericCondition
				{
					TestCondition = new DateTimeEqual()
					{
						LeftHandOperand = new DateTimeLeaf
						{
							Value = (DateTimeDataField)this.DataField
						},
						RightHandOperand = new DateTimeLeaf
						{
							Value = null
						}
					},
					FalseExpression = new DateTimeYear
					{
						Operand = (DateTimeLeaf)this.DataField.CreateLeafOperand()
					}
				};
				// When nulls are assumed or a NullValue is set, null rows are grouped under that
				// value's year. Otherwise they get a null key.
				if (this.DataField.NullUsage == SysaVo.WinForms.Data.NullUsage.AssumeValue || this.DataField.NullValue != null)
				{
					mergeNulls.TrueExpression = new DateTimeYear
					{
						Operand = new DateTimeLeaf
						{
							Value = ConversionFunction.Invoke(this.DataField.NullValue)
						}
					};
				}
				else
				{
					mergeNulls.TrueExpression = new NumericLeaf
					{
						Value = null
					};
				}

				root.Tree = mergeNulls;

				supported = true;
				return root;
			}
			protected override IOperand<bool> CreateFilterConditionInternal(ILeafOperand left, ILeafOperand right)
			{
				// Example: a filter value of 2021-06-15 builds year(field) = 2021.
				return new NumericEqual(new DateTimeYear((DateTimeLeaf)left), new NumericLeaf { Value = GetKeyFromValue(right.Value).Value });
			}
			protected override int? GetKeyFromValue(DateTime value)
			{
				return value.Year;
			}
			protected override GroupDefinition CreateGroupFromKey(int? key, SortDirection sortDirection, FormatStringExpander formatStringExpander, DataFieldCollection dataFields)
			{
				// Parsed once and cloned, so each group renders from its own expander.
				formatStringExpander.ParseXmlIfNeeded();
				formatStringExpander = (FormatStringExpander)((ICloneable)formatStringExpander).Clone();
				return new DateTimeGroupDefinition(this, key, formatStringExpander, dataFields, this);
			}
			protected override string DefaultTitle
			{
				get
				{
					// DateTimeGroupDefinition renders the key with ToString, so a group's title is
					// 2021.
					return "{Key}";
				}
			}
		}
		#endregion
		#region MonthGroupMembership
		/// <summary>
		/// Groups values by month, either across years or per year depending on MergeYears. The key
		/// is the month alone or year*12 + month.
		/// </summary>
		public sealed class MonthGroupMembership : EqualKeyGrouping<int, DateTime>, IPropertyManagerContainer
		{
			#region property
			/// <summary>
			/// Off by default. When on, March of every year forms one group.
			/// </summary>
			bool m_mergeYears;
			public bool MergeYears
			{
				get
				{
					return m_mergeYears;
				}
				set
				{
					m_mergeYears = Properties.Set(value, PropertyIndex.MergeYears);
					// Data is invalidated because every key changes with this setting.
					this.InvalidateData();
				}
			}

			private static class PropertyIndex
			{
				public const int MergeYears = 0;
			}

			/// <summary>
			/// Names in index order, so MergeYears is at position 0.
			/// </summary>
			private static readonly string[] PropertyNames = { "MergeYears" };
			#endregion

			PropertyManager Properties = new PropertyManager(PropertyNames, new int[] { });

			PropertyManager.ContainerCollection GetPropertyManagerContainers()
			{
				// No nested containers, because this grouping holds only its own flag.
				return null;
			}
			[CLSCompliant(false)]
			protected override void ResolveNestedProperties(System.IO.BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations,
					out bool isAnyPropertySet, out bool isAnyPropertyDirty)
			{
				Properties.SaveState(savedPropertyManagers, level, index);
				base.ResolveNestedProperties(savedPropertyManagers, level + 1, 0, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);

				// The OR comes after the base call, because the base assigns the out flags and
				// would overwrite anything set earlier.
				isAnyPropertySet |= Properties.IsAnySet;
				isAnyPropertyDirty |= Properties.IsAnyDirty;
			}
			[CLSCompliant(false)]
			protected override void RestorePropertyManagers(System.IO.BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
			{
				// Reads back in the order ResolveNestedProperties wrote: the grouping's own state,
				// then the base one level down.
				Properties.RestoreFromState(savedPropertyManagers, level, index);
				base.RestorePropertyManagers(savedPropertyManagers, level + 1, 0, reverseOperations);
			}
			protected override void ResetDirty()
			{
				// The base first, then the grouping's own flags. MakeSetDirty below keeps the same
				// order.
				base.ResetDirty();
				Properties.ResetDirty();
			}
			protected override void MakeSetDirty()
			{
				base.MakeSetDirty();
				Properties.MakeSetDirty();
			}
			[CLSCompliant(false)]
			protected override void Save(IPersistWriter writer)
			{
				base.Save(writer);
				bool shouldCopy = false;

				if (shouldCopy)
					return;

				Properties.Save(writer);

				PersistableStyle Style = writer.Style;
				// Writes the flag as a bool under the MergeYears key that Load reads.
				if (Properties.ShouldSerialize(writer, PropertyIndex.MergeYears)) writer.Write("MergeYears", m_mergeYears);
			}
			[CLSCompliant(false)]
			protected override void Load(IPersistReader reader)
			{
				 base.Load(reader);

				bool shouldCopy = false;

				if (shouldCopy)
					return;

				Properties.Load(reader);

				PersistableStyle Style = reader.Style;
				bool Resetting = (Style & PersistableStyle.KeepOldValues) == 0, Loaded;
				// Example: a stream without MergeYears, under a style without KeepOldValues,
				// resets the flag to false.
				Loaded = false; if (Properties.ShouldSerialize(reader, PropertyIndex.MergeYears)) { var V = false;    Loaded = reader.Read("MergeYears", ref V);       if (Loaded) m_mergeYears = Properties.Set(V, PropertyIndex.MergeYears); } if (Resetting && !Loaded) ResetMergeYears();
			}
			[Obfuscation(Exclude = true)]
			bool ShouldSerializeMergeYears()
			{
				return Properties.IsSet(PropertyIndex.MergeYears);
			}
			[EditorBrowsable(EditorBrowsableState.Never)]
			[HiddenAPI]
			public void ResetMergeYears()
			{
				m_mergeYears = Properties.Reset(PropertyIndex.MergeYears, false);
			}

			protected override IGroupingExpression GetGroupExpression(IEnumerable<DataField> dataFields, SortDirection sortDirection, out bool supported)
			{
				TreeGroupingExpression root = new TreeGroupingExpression();
				NumericCondition mergeNulls = new NumericCondition
				{
					TestCondition = new DateTimeEqual()
					{
						LeftHandOperand = new DateTimeLeaf
						{
							Value = (DateTimeDataField)this.DataField
						},
						RightHandOperand = new DateTimeLeaf
						{
							Value = null
						}
					}
				};

				// Null rows fall into the NullValue's month when nulls are assumed or a NullValue
				// is set. Otherwise they get a null key and form the null group.
				if (this.DataField.NullUsage == SysaVo.WinForms.Data.NullUsage.AssumeValue || this.DataField.NullValue != null)
				{
					// The substituted date goes through the same month expression as real values,
					// so its group matches the in-memory keys.
					mergeNulls.TrueExpression = GetExpression(ConversionFunction.Invoke(this.DataField.NullValue));
				}
				else
				{
					mergeNulls.TrueExpression = new NumericLeaf
					{
						Value = null
					};
				}
				// Non-null rows use the field's own value.
				mergeNulls.FalseExpression = GetExpression((DateTimeDataField)this.DataField);

				root.Tree = mergeNulls;

				supported = true;
				return root;
			}

			private IOperand<double> GetExpression(LeafOperand<DateTime, DateTimeDataField>.LeafValue leafValue)
			{
				if (this.m_mergeYears)
				{
					return new DateTimeMonthOfYear
					{
						Operand = new DateTimeLeaf { Value = leafValue }
					};
				}
				else
				{
					// Builds year*12 + month, the same packing as GetKeyFromValue, so grouping
					// expressions and in-memory keys agree.
					return new Addition
					{
						LeftHandOperand = new Multiplication
						{
							LeftHandOperand = new DateTimeYear
							{
								Operand = new DateTimeLeaf { Value = leafValue }
							},
							RightHandOperand = (NumericLeaf)12
						},
						RightHandOperand = new DateTimeMonthOfYear
						{
							Operand = new DateTimeLeaf { Value = leafValue }
						}
					};
				}

			}
			protected override IOperand<bool> CreateFilterConditionInternal(ILeafOperand left, ILeafOperand right)
			{
				// Example: with years not merged, a filter value in March 2021 compares the packed
				// expression against 24255.
				return new NumericEqual(GetExpression((DateTimeDataField)((DateTimeLeaf)left).DataField), new NumericLeaf { Value = GetKeyFromValue(right.Value).Value });
			}
			protected override int? GetKeyFromValue(DateTime value)
			{
				if (this.m_mergeYears)
					return value.Month;
				// Key example: March 2021 with years not merged gives 2021*12 + 3 = 24255. It must
				// match the Addition/Multiplication tree in GetExpression.
				return value.Year * MonthsPerYear + value.Month;
			}
			protected override GroupDefinition CreateGroupFromKey(int? key, SortDirection sortDirection, FormatStringExpander formatStringExpander, DataFieldCollection dataFields)
			{
				return this.CreateGroupFromKeyPrivate(key, sortDirection, formatStringExpander, dataFields, this);
			}
			protected override string DefaultTitle
			{
				get
				{
					// The title uses the Name macro, which MonthGroupDefinition expands.
					return "{Name}";
				}
			}
			protected override ICollection<string> GetMacros()
			{
				var list = base.GetMacros();
				// Adds the two macros that MonthGroupDefinition expands.
				list.Add("Name");
				list.Add("FullName");
				return list;
			}
			protected override GroupDefinition CreateGroupFromValue(object value, SortDirection sortDirection, FormatStringExpander formatStringExpander, DataFieldCollection dataFields)
			{
				int? key = this.GetKeyFromValue(value);
				MonthGroupDefinition set = this.CreateGroupFromKeyPrivate(key, sortDirection, formatStringExpander, dataFields, this);
				// Value and MergeYears are copied onto the group because its title is rendered
				// from them.
				set.Value = (DateTime?)value;
				set.MergeYears = this.MergeYears;
				return set;
			}

			protected override Control GetInputControlsInternal()
			{
				return new DateTimeMonthGroupMembershipUserControl { GroupMembership = this };
			}
			private MonthGroupDefinition CreateGroupFromKeyPrivate(int? key, SortDirection sortDirection, FormatStringExpander formatStringExpander, DataFieldCollection dataFields, DataField.GroupMembershipBase groupMembership)
			{
				formatStringExpander.ParseXmlIfNeeded();
				formatStringExpander = (FormatStringExpander)((ICloneable)formatStringExpander).Clone();
				return new MonthGroupDefinition(this, key, formatStringExpander, dataFields, groupMembership);
			}

			/// <summary>
			/// Keeps the sample value and MergeYears so that titles can be rendered from a date.
			/// </summary>
			sealed class MonthGroupDefinition : DateTimeGroupDefinition
			{
				public MonthGroupDefinition(EqualKeyGrouping<int, DateTime> comparer, int? key, FormatStringExpander formatStringExpander, 
					DataFieldCollection dataFields, DataField.GroupMembershipBase groupMembership)
					: base(comparer, key, formatStringExpander, dataFields, groupMembership)
				{
				}

				public DateTime? Value
				{
					get;
					set;
				}
				public bool MergeYears
				{
					get;
					set;
				}
				protected override void ExpandMacro(ref FormatStringExpander.IRenderableItem renderableItem, FormatStringExpander.Token token, System.Globalization.CultureInfo culture)
				{
					// The item is created before the null-key check so every token renders
					// NullGroupTitle for the null group.
					if (renderableItem == null)
					{
						renderableItem = new FormatStringExpander.TextItem();
					}
					if (this.Key == null)
					{
						renderableItem.Value = Resources.NullGroupTitle;
						return;
					}

					string format = string.Empty;

					if (token.Value == "Name")
					{
						// Example in an English culture: March 2021 renders as 2021 - Mar for Name
						// and 2021 - March for FullName, or as Mar and March when years are
						// merged.
						format = this.MergeYears ? "MMM" : "yyyy - MMM";
					}
					else if (token.Value == "FullName")
					{
						format = this.MergeYears ? "MMMM" : "yyyy - MMMM";
					}
					else
					{
						base.ExpandMacro(ref renderableItem, token, culture);
					}

					// Only the Name and FullName tokens reach this point with a null Value,
					// because the base handles the other tokens. Value is set only through
					// CreateGroupFromValue, so groups made from a key alone have none.
					if (renderableItem.Value == null)
					{
						renderableItem.Value = this.Value.Value.ToString(format, culture);
					}
				}
			}
			/// <summary>
			/// Multiplier that separates years in the packed key.
			/// </summary>
			const int MonthsPerYear = 12;
		}
		#endregion
		#region WeekGroupMembership
		/// <summary>
		/// Groups values by week of the month, optionally merging months and years. The key packs
		/// year, month and week-in-month into one int, and GetExpression builds the same sum as an
		/// expression tree.
		/// </summary>
		public sealed class WeekGroupMembership : EqualKeyGrouping<int, DateTime>, IPropertyManagerContainer
		{
			#region properties
			/// <summary>
			/// When on, the month term is left out, so week 2 of every month groups together.
			/// </summary>
			bool m_mergeMonths;
			public bool MergeMonths
			{
				get
				{
					return m_mergeMonths;
				}
				set
				{
					m_mergeMonths = Properties.Set(value, PropertyIndex.MergeMonths);
					this.InvalidateData();
				}
			}
			/// <summary>
			/// When on, the year term is left out of both the key and the expression.
			/// </summary>
			bool m_mergeYears;
			public bool MergeYears
			{
				get
				{
					return m_mergeYears;
				}
				set
				{
					m_mergeYears = Properties.Set(value, PropertyIndex.MergeYears);
					this.InvalidateData();
				}
			}
			private static class PropertyIndex
			{
				public const int MergeMonths = 0;
				public const int MergeYears = 1;
			}
			private static readonly string[] PropertyNames = { "MergeMonths", "MergeYears" };
			#endregion

			PropertyManager Properties = new PropertyManager(PropertyNames, new int[] { });

			PropertyManager.ContainerCollection GetPropertyManagerContainers()
			{
				return null;
			}
			[CLSCompliant(false)]
			protected override void ResolveNestedProperties(System.IO.BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations,
				out bool isAnyPropertySet, out bool isAnyPropertyDirty)
			{
				Properties.SaveState(savedPropertyManagers, level, index);
				base.ResolveNestedProperties(savedPropertyManagers, level + 1, 0, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);

				isAnyPropertySet |= Properties.IsAnySet;
				isAnyPropertyDirty |= Properties.IsAnyDirty;
			}
			[CLSCompliant(false)]
			protected override void RestorePropertyManagers(System.IO.BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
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
			[CLSCompliant(false)]
			protected override void Save(IPersistWriter writer)
			{
				base.Save(writer);

				bool shouldCopy = false;
				
				if (shouldCopy)
					return;

				Properties.Save(writer);

				PersistableStyle Style = writer.Style;
				if (Properties.ShouldSerialize(writer, PropertyIndex.MergeMonths)) writer.Write("MergeMonths", m_mergeMonths);
				if (Properties.ShouldSerialize(writer, PropertyIndex.MergeYears)) writer.Write("MergeYears", m_mergeYears);
			}
			[CLSCompliant(false)]
			protected override void Load(IPersistReader reader)
			{
				base.Load(reader);

				bool shouldCopy = false;

				if (shouldCopy)
					return;

				Properties.Load(reader);

				PersistableStyle Style = reader.Style;
				bool Resetting = (Style & PersistableStyle.KeepOldValues) == 0, Loaded;
				Loaded = false; if (Properties.ShouldSerialize(reader, PropertyIndex.MergeMonths)) { var V = false;    Loaded = reader.Read("MergeMonths", ref V);      if (Loaded) m_mergeMonths        = Properties.Set(V, PropertyIndex.MergeMonths);        } if (Resetting && !Loaded) ResetMergeMonths();
				Loaded = false; if (Properties.ShouldSerialize(reader, PropertyIndex.MergeYears)) { var V = false;    Loaded = reader.Read("MergeYears", ref V);       if (Loaded) m_mergeYears         = Properties.Set(V, PropertyIndex.MergeYears);         } if (Resetting && !Loaded) ResetMergeYears();
			}
			[Obfuscation(Exclude = true)]
			bool ShouldSerializeMergeMonths()
			{
				return Properties.IsSet(PropertyIndex.MergeMonths);
			}
			[EditorBrowsable(EditorBrowsableState.Never)]
			[HiddenAPI]
			public void ResetMergeMonths()
			{
				m_mergeMonths = Properties.Reset(PropertyIndex.MergeMonths, false);
			}
			[Obfuscation(Exclude = true)]
			bool ShouldSerializeMergeYears()
			{
				return Properties.IsSet(PropertyIndex.MergeYears);
			}
			[EditorBrowsable(EditorBrowsableState.Never)]
			[HiddenAPI]
			public void ResetMergeYears()
			{
				m_mergeYears = Properties.Reset(PropertyIndex.MergeYears, false);
			}

			/// <summary>
			/// Six slots per month, the most calendar weeks a month can touch, so the ranges of
			/// different months never overlap.
			/// </summary>
			const int WeeksPerMonth = 6;
			/// <summary>
			/// With six weeks per month, each year spans 72 key values.
			/// </summary>
			const int MonthsPerYear = 12;
			private WeekGroupDefinition CreateGroupFromKeyPrivate(int? key, SortDirection sortDirection, FormatStringExpander formatStringExpander, DataFieldCollection dataFields)
			{
				formatStringExpander.ParseXmlIfNeeded();
				formatStringExpander = (FormatStringExpander)((ICloneable)formatStringExpander).Clone();
				return new WeekGroupDefinition(this, key, formatStringExpander, dataFields, this);
			}
			private IOperand<double> GetExpression(LeafOperand<DateTime, DateTimeDataField>.LeafValue leafValue)
			{
				IOperand<double> retVal;
				retVal = new DateTimeWeekOfMonth
				{
					Operand = new DateTimeLeaf { Value = leafValue }
				};
				// The month term is left out whenever MergeMonths is set, as GetKeyFromValue does,
				// so keep these two in step when changing either one.
				if (!this.MergeMonths)
				{
					retVal = new Addition
					{
						LeftHandOperand = new Multiplication
						{
							LeftHandOperand = new DateTimeMonthOfYear
							{
								Operand = new DateTimeLeaf { Value = leafValue }
							},
							RightHandOperand = (NumericLeaf)WeeksPerMonth
						},
						RightHandOperand = retVal
					};
				}
				// The year term uses 12 * 6 = 72 per year, matching GetKeyFromValue.
				if (!this.MergeYears)
				{
					return new Addition
					{
						LeftHandOperand = new Multiplication
						{
							LeftHandOperand = new DateTimeYear
							{
								Operand = new DateTimeLeaf { Value = leafValue }
							},
							RightHandOperand = (NumericLeaf)(MonthsPerYear * WeeksPerMonth)
						},
						RightHandOperand = retVal
					};
				}
				return retVal;
			}
			private static int Week(DateTime value)
			{
				// Week numbers follow the current culture's calendar, week rule and first day of
				// the week, so keys and groups can differ between cultures.
				return System.Globalization.CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(value,
					System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.CalendarWeekRule, 
					System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek);
			}

			protected override IGroupingExpression GetGroupExpression(IEnumerable<DataField> dataFields, SortDirection sortDirection, out bool supported)
			{
				TreeGroupingExpression root = new TreeGroupingExpression();
				NumericCondition mergeNulls = new NumericCondition
				{
					TestCondition = new DateTimeEqual()
					{
						LeftHandOperand = new DateTimeLeaf
						{
							Value = (DateTimeDataField)this.DataField
						},
						RightHandOperand = new DateTimeLeaf
						{
							Value = null
						}
					},
					FalseExpression = GetExpression((DateTimeDataField)this.DataField)
				};
				// Here a substituted null value is used only when NullUsage is AssumeValue and
				// NullValue is also set. The year and month groupings take either condition.
				// Otherwise null rows get a null key.
				if (this.DataField.NullUsage == SysaVo.WinForms.Data.NullUsage.AssumeValue && this.DataField.NullValue != null)
				{
					mergeNulls.TrueExpression = GetExpression(ConversionFunction.Invoke(this.DataField.NullValue));
				}
				else
				{
					mergeNulls.TrueExpression = new NumericLeaf
					{
						Value = null
					};
				}

				supported = true;
				root.Tree = mergeNulls;
				return root;
			}
			protected override IOperand<bool> CreateFilterConditionInternal(ILeafOperand left, ILeafOperand right)
			{
				// Example: a filter value of 2021-03-17 compares the packed expression against the
				// key GetKeyFromValue gives for that date.
				return new NumericEqual(GetExpression((DateTimeDataField)((DateTimeLeaf)left).DataField), new NumericLeaf { Value = GetKeyFromValue(right.Value).Value });
			}
			protected override int? GetKeyFromValue(DateTime value)
			{
				int key = 0;
				// Key packing: year*72 + month*6 + week-in-month (1 to 6), each part left out when
				// merged, so no two weeks share a key. The expression built in GetExpression must
				// stay equal to this arithmetic or filters will miss rows.
				if (!this.MergeYears)
				{
					key += value.Year * MonthsPerYear * WeeksPerMonth;
				}
				if (!this.MergeMonths)
				{
					key += value.Month * WeeksPerMonth;
				}

				// Week index within the month: culture week-of-year of the value minus that of the
				// first day of the same month, plus one. Example: with week 23 for the value and
				// week 21 for the 1st, the part added here is 3.
				int dayDiff = Week(value) - Week(value.AddDays(1 - value.Day));
				// In January the 1st may still count in the prior year's last week, so both dates
				// are then moved on by a week, which keeps their distance in weeks.
				if (dayDiff < 0)
					dayDiff = Week(value.AddDays(7)) - Week(value.AddDays(8 - value.Day));
				// Example: 2021-03-17 in week 3 of March with nothing merged gives 2021*72 + 3*6 +
				// 3 = 145512 + 18 + 3 = 145533.
				key += dayDiff + 1;
				return key;
			}
			protected override string DefaultTitle
			{
				get
				{
					// The title uses the Name macro, which WeekGroupDefinition expands.
					return "{Name}";
				}
			}
			protected override GroupDefinition CreateGroupFromKey(int? key, SortDirection sortDirection, FormatStringExpander formatStringExpander, DataFieldCollection dataFields)
			{
				return this.CreateGroupFromKeyPrivate(key, sortDirection, formatStringExpander, dataFields);
			}
			protected override GroupDefinition CreateGroupFromValue(object value, SortDirection sortDirection, FormatStringExpander formatStringExpander, DataFieldCollection dataFields)
			{
				int? key = this.GetKeyFromValue(value);
				WeekGroupDefinition set = this.CreateGroupFromKeyPrivate(key, sortDirection, formatStringExpander, dataFields);
				// Value and both merge flags are copied because the title is built from them.
				set.Value = (DateTime?)value;
				set.MergeYears = this.MergeYears;
				set.MergeMonths = this.MergeMonths;
				return set;
			}
			protected override ICollection<string> GetMacros()
			{
				var list = base.GetMacros();
				list.Add("Name");
				list.Add("FullName");
				return list;
			}

			protected override Control GetInputControlsInternal()
			{
				return new DateTimeWeekOfMonthGroupMembershipUserControl { GroupMembership = this };
			}
			/// <summary>
			/// Holds the sample value and the merge flags used to render Name and FullName.
			/// </summary>
			sealed class WeekGroupDefinition : DateTimeGroupDefinition
			{
				public WeekGroupDefinition(EqualKeyGrouping<int, DateTime> comparer, int? key, FormatStringExpander formatStringExpander, 
					DataFieldCollection dataFields, DataField.GroupMembershipBase groupMembership)
					: base(comparer, key, formatStringExpander, dataFields, groupMembership)
				{
				}

				public DateTime? Value
				{
					get;
					set;
				}
				public bool MergeYears
				{
					get;
					set;
				}
				public bool MergeMonths
				{
					get;
					set;
				}
				protected override void ExpandMacro(ref FormatStringExpander.IRenderableItem renderableItem, FormatStringExpander.Token token, System.Globalization.CultureInfo culture)
				{
					if (renderableItem == null)
					{
						renderableItem = new FormatStringExpander.TextItem();
					}
					if (this.Key == null)
					{
						renderableItem.Value = Resources.NullGroupTitle;
						return;
					}

					DateTimeWeekOfMonth leaf = new DateTimeWeekOfMonth
					{
						Operand = this.Value.HasValue ? (DateTimeLeaf)this.Value.Value : null
					};
					// Week number within the month, recomputed from the stored value for display.
					double num = leaf.GetTypedValue(null);
					string format = string.Empty;
					// The year appears only when years are not merged, and the month only when
					// months are not merged.
					string yearFormat = this.MergeYears ? string.Empty : "yyyy";

					if (token.Value == "Name")
					{
						if (!MergeMonths)
							format = "MMM";
					}
					else if (token.Value == "FullName")
					{
						if (!MergeMonths)
							format = "MMMM";
					}
					else
					{
						base.ExpandMacro(ref renderableItem, token, culture);
						return;
					}
					// The other cases: with only years merged, Name gives 2 - Mar; with only
					// months merged, 2 - 2021; with both merged, just 2.
					string format2 = string.Empty;
					if (format.Length == 0)
					{
						format2 = yearFormat;
					}
					else if (yearFormat.Length == 0)
					{
						format2 = format;
					}
					else
					{
						format2 = string.Format("{0} - {1}", format, yearFormat);
					}

					// Example: with months and years not merged, Name renders as "2 - Mar - 2021".
					renderableItem.Value = format2.Length > 0 ? string.Format(culture, "{0} - {1}", num, this.Value.Value.ToString(format2, culture)) : num.ToString(culture);
				}
			}
		}
		#endregion
		#region DayOfMonthGroupMembership
		/// <summary>
		/// Groups values by day of the month, 1 to 31, across months and years.
		/// </summary>
		public sealed class DayOfMonthGroupMembership : EqualKeyGrouping<int, DateTime>
		{
			protected override IGroupingExpression GetGroupExpression(IEnumerable<DataField> dataFields, SortDirection sortDirection, out bool supported)
			{
				TreeGroupingExpression root = new TreeGroupingExpression();
				NumericCondition mergeNulls = new NumericCondition
				{
					TestCondition = new DateTimeEqual()
					{
						LeftHandOperand = new DateTimeLeaf
						{
							Value = (DateTimeDataField)this.DataField
						},
						RightHandOperand = new DateTimeLeaf
						{
							Value = null
						}
					},
					FalseExpression = new DateTimeDayOfMonth
					{
						Operand = (DateTimeLeaf)((IDataFieldEx)this.DataField).CreateLeafOperand()
					}
				};

				// Here the substitution needs both AssumeValue and a non-null NullValue, as in the
				// week grouping.
				if (this.DataField.NullUsage == SysaVo.WinForms.Data.NullUsage.AssumeValue && this.DataField.NullValue != null)
				{
					mergeNulls.TrueExpression = new DateTimeDayOfMonth
					{
						Operand = new DateTimeLeaf
						{
							Value = ConversionFunction.Invoke(this.DataField.NullValue)
						}
					};
				}
				else
				{
					mergeNulls.TrueExpression = new NumericLeaf
					{
						Value = null
					};
				}

				root.Tree = mergeNulls;

				supported = true;
				return root;
			}
			protected override IOperand<bool> CreateFilterConditionInternal(ILeafOperand left, ILeafOperand right)
			{
				// Example: a filter value of 2021-06-15 builds dayOfMonth(field) = 15.
				return new NumericEqual(new DateTimeDayOfMonth((DateTimeLeaf)left), new NumericLeaf { Value = GetKeyFromValue(right.Value).Value });
			}
			protected override int? GetKeyFromValue(DateTime value)
			{
				return value.Day;
			}
			protected override GroupDefinition CreateGroupFromKey(int? key, SortDirection sortDirection, FormatStringExpander formatStringExpander, DataFieldCollection dataFields)
			{
				// Parsed and cloned per group, as in the other keyed groupings.
				formatStringExpander.ParseXmlIfNeeded();
				formatStringExpander = (FormatStringExpander)((ICloneable)formatStringExpander).Clone();
				return new DateTimeGroupDefinition(this, key, formatStringExpander, dataFields, this);
			}
			protected override string DefaultTitle
			{
				get
				{
					// DateTimeGroupDefinition renders the key number, for example 15.
					return "{Key}";
				}
			}
		}
		#endregion
		#region DayOfWeekGroupMembership
		/// <summary>
		/// Groups values by weekday, with key 0 for Sunday up to 6 for Saturday.
		/// </summary>
		public sealed class DayOfWeekGroupMembership : EqualKeyGrouping<int, DateTime>
		{
			DayOfWeekGroupDefinition CreateGroupFromKeyPrivate(int? key, SortDirection sortDirection, FormatStringExpander formatStringExpander, DataFieldCollection dataFields)
			{
				formatStringExpander.ParseXmlIfNeeded();
				formatStringExpander = (FormatStringExpander)((ICloneable)formatStringExpander).Clone();
				return new DayOfWeekGroupDefinition(this, key, formatStringExpander, dataFields, this);
			}
			protected override ICollection<string> GetMacros()
			{
				var list = base.GetMacros();
				// Adds the Name macro, rendered as the weekday name.
				list.Add("Name");
				return list;
			}
			protected override GroupDefinition CreateGroupFromValue(object value, SortDirection sortDirection, FormatStringExpander formatStringExpander, DataFieldCollection dataFields)
			{
				int? key = this.GetKeyFromValue(value);
				DayOfWeekGroupDefinition set = this.CreateGroupFromKeyPrivate(key, sortDirection, formatStringExpander, dataFields);
				// Value is stored so that the title can name the weekday.
				set.Value = (DateTime?)value;
				return set;
			}

			private sealed class DayOfWeekGroupDefinition : DateTimeGroupDefinition
			{
				public DayOfWeekGroupDefinition(EqualKeyGrouping<int, DateTime> comparer, int? key, FormatStringExpander formatStringExpander, 
					DataFieldCollection dataFields, DataField.GroupMembershipBase groupMembership)
					: base(comparer, key, formatStringExpander, dataFields, groupMembership)
				{
				}
				public DateTime? Value
				{
					get;
					set;
				}
				protected override void ExpandMacro(ref FormatStringExpander.IRenderableItem renderableItem, FormatStringExpander.Token token, System.Globalization.CultureInfo culture)
				{
					if (token.Value == "Name")
					{
						if (renderableItem == null)
						{
							renderableItem = new FormatStringExpander.TextItem();
						}
						// The weekday name comes from the stored Value and not the key, so this
						// group must be created through CreateGroupFromValue.
						renderableItem.Value = this.Key == null ? Resources.NullGroupTitle : this.Value.Value.ToString("dddd", culture);
					}
					else
					{
						base.ExpandMacro(ref renderableItem, token, culture);
					}
				}
			}
			protected override IGroupingExpression GetGroupExpression(IEnumerable<DataField> dataFields, SortDirection sortDirection, out bool supported)
			{
				TreeGroupingExpression root = new TreeGroupingExpression();
				NumericCondition mergeNulls = new NumericCondition
				{
					TestCondition = new DateTimeEqual()
					{
						LeftHandOperand = new DateTimeLeaf
						{
							Value = (DateTimeDataField)this.DataField
						},
						RightHandOperand = new DateTimeLeaf
						{
							Value = null
						}
					},
					FalseExpression = new DateTimeDayOfWeek
					{
						Operand =  (DateTimeLeaf)this.DataField.CreateLeafOperand()
					}
				};
				if (this.DataField.NullUsage == SysaVo.WinForms.Data.NullUsage.AssumeValue && this.DataField.NullValue != null)
				{
					// The null value is cast directly here, where the other groupings pass it
					// through ConversionFunction.
					mergeNulls.TrueExpression = new DateTimeDayOfWeek
					{
						Operand = new DateTimeLeaf
						{
							Value = (DateTime?)this.DataField.NullValue
						}
					};
				}
				else
				{
					mergeNulls.TrueExpression = new NumericLeaf
					{
						Value = null
					};
				}

				root.Tree = mergeNulls;

				supported = true;
				return root;
			}
			protected override IOperand<bool> CreateFilterConditionInternal(ILeafOperand left, ILeafOperand right)
			{
				// Example: a filter value that falls on a Wednesday builds dayOfWeek(field) = 3.
				return new NumericEqual(new DateTimeDayOfWeek((DateTimeLeaf)left), new NumericLeaf { Value = GetKeyFromValue(right.Value).Value });
			}
			protected override int? GetKeyFromValue(DateTime value)
			{
				return (int)value.DayOfWeek;
			}
			protected override GroupDefinition CreateGroupFromKey(int? key, SortDirection sortDirection, FormatStringExpander formatStringExpander, DataFieldCollection dataFields)
			{
				return this.CreateGroupFromKeyPrivate(key, sortDirection, formatStringExpander, dataFields);
			}
			protected override string DefaultTitle
			{
				get
				{
					// The title uses Name, the culture's full weekday name.
					return "{Name}";
				}
			}
		}
		#endregion
		#region FixedSizeIntervalGrouping
		/// <summary>
		/// Fixed-size DateTime intervals measured in ticks from Origin. It adds two display-format
		/// properties, kept in its own PropertyManager and persisted alongside the base settings.
		/// </summary>
		public class FixedSizeIntervalGrouping : DataField.FixedSizeIntervalGrouping<DateTime, TimeSpan>, IPropertyManagerContainer
		{
			#region properties
			string m_timeSpanDisplayFormat;
			public string TimeSpanDisplayFormat
			{
				get
				{
					// With no explicit format, one is derived from the field's Precision through a
					// TimeSpanDataField and cached. Day and Month precision fall to Day. A later
					// precision change does not refresh the cached format.
					if (string.IsNullOrEmpty(m_timeSpanDisplayFormat))
					{
						TimeSpanDataField dataField = new TimeSpanDataField();
						switch (((DateTimeDataField)this.DataField).Precision)
						{
							case DateTimeDataField.DateTimePrecision.Millisecond:
								dataField.Precision = TimeSpanDataField.TimeSpanPrecision.Millisecond;
								break;
							case DateTimeDataField.DateTimePrecision.Second:
								dataField.Precision = TimeSpanDataField.TimeSpanPrecision.Second;
								break;
							case DateTimeDataField.DateTimePrecision.Minute:
								dataField.Precision = TimeSpanDataField.TimeSpanPrecision.Minute;
								break;
							case DateTimeDataField.DateTimePrecision.Hour:
								dataField.Precision = TimeSpanDataField.TimeSpanPrecision.Hour;
								break;
							case DateTimeDataField.DateTimePrecision.Year:
							default:
								dataField.Precision = TimeSpanDataField.TimeSpanPrecision.Day;
								break;
						}
						// The TimeSpanDataField exists only to produce a format for the chosen
						// precision, and its Format is cached here.
						m_timeSpanDisplayFormat = dataField.Format;
					}
					return m_timeSpanDisplayFormat;
				}
				set
				{
					m_timeSpanDisplayFormat = Properties.Set(value, PropertyIndex.TimeSpanDisplayFormat);
				}
			}

			string m_dateTimeDisplayFormat;
			public string DateTimeDisplayFormat
			{
				get
				{
					if (string.IsNullOrEmpty(m_dateTimeDisplayFormat))
					{
						// Single-letter standard formats are expanded to the culture's full
						// pattern, so interval bounds render with an explicit custom pattern.
						m_dateTimeDisplayFormat = GetCustomFormat(this.DataField.Format, base.Culture);
					}
					return m_dateTimeDisplayFormat;
				}
				set
				{
					m_dateTimeDisplayFormat = Properties.Set(value, PropertyIndex.DateTimeDisplayFormat);
				}
			}

			private static class PropertyIndex
			{
				public const int TimeSpanDisplayFormat = 0;
				public const int DateTimeDisplayFormat = 1;
			}
			/// <summary>
			/// Positions match PropertyIndex: TimeSpanDisplayFormat at 0 and DateTimeDisplayFormat
			/// at 1.
			/// </summary>
			private static readonly string[] PropertyNames = { "TimeSpanDisplayFormat", "DateTimeDisplayFormat" };
			#endregion

			PropertyManager Properties = new PropertyManager(PropertyNames, new int[] { });


			public FixedSizeIntervalGrouping()
			{
				// The default origin is the earliest SqlDateTime (1753-01-01), so interval
				// boundaries stay aligned to a fixed point that a SQL datetime can represent.
				this.Origin = SqlDateTime.MinValue.Value;
			}
			/// <summary>
			/// Sealed, so the time-of-day subclass keeps the full DateTime range here.
			/// </summary>
			protected sealed override DateTime MinValue
			{
				get
				{
					return DateTime.MinValue;
				}
			}
			protected sealed override DateTime MaxValue
			{
				get
				{
					return DateTime.MaxValue;
				}
			}

			PropertyManager.ContainerCollection GetPropertyManagerContainers()
			{
				return null;
			}
			[CLSCompliant(false)]
			protected override void ResolveNestedProperties(System.IO.BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations,
				out bool isAnyPropertySet, out bool isAnyPropertyDirty)
			{
				Properties.SaveState(savedPropertyManagers, level, index);
				base.ResolveNestedProperties(savedPropertyManagers, level + 1, 0, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);

				// Own flags are ORed in after the base call, which assigns the out flags.
				isAnyPropertySet |= Properties.IsAnySet;
				isAnyPropertyDirty |= Properties.IsAnyDirty;
			}
			[CLSCompliant(false)]
			protected override void RestorePropertyManagers(System.IO.BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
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
			[CLSCompliant(false)]
			protected override void Save(IPersistWriter writer)
			{
				base.Save(writer);

				bool shouldCopy = false;

				if (shouldCopy)
					return;

				Properties.Save(writer);

				PersistableStyle Style = writer.Style;
				// Writes the stored field rather than the getter, so a derived fallback format is
				// not persisted.
				if (Properties.ShouldSerialize(writer, PropertyIndex.TimeSpanDisplayFormat)) writer.Write("TimeSpanDisplayFormat", m_timeSpanDisplayFormat);
				if (Properties.ShouldSerialize(writer, PropertyIndex.DateTimeDisplayFormat)) writer.Write("DateTimeDisplayFormat", m_dateTimeDisplayFormat);
			}
			[CLSCompliant(false)]
			protected override void Load(IPersistReader reader)
			{
				base.Load(reader);

				bool shouldCopy = false;

				if (shouldCopy)
					return;

				Properties.Load(reader);

				PersistableStyle Style = reader.Style;
				bool Resetting = (Style & PersistableStyle.KeepOldValues) == 0, Loaded;
				// If the stream lacks the key and the style lacks KeepOldValues, the format resets
				// to null, and the getter derives it again.
				Loaded = false; if (Properties.ShouldSerialize(reader, PropertyIndex.TimeSpanDisplayFormat)) { var V = (string)null; Loaded = reader.Read("TimeSpanDisplayFormat", ref V);  if (Loaded) m_timeSpanDisplayFormat  = Properties.Set(V, PropertyIndex.TimeSpanDisplayFormat);  } if (Resetting && !Loaded) ResetTimeSpanDisplayFormat();
				Loaded = false; if (Properties.ShouldSerialize(reader, PropertyIndex.DateTimeDisplayFormat)) { var V = (string)null; Loaded = reader.Read("DateTimeDisplayFormat", ref V);  if (Loaded) m_dateTimeDisplayFormat  = Properties.Set(V, PropertyIndex.DateTimeDisplayFormat);  } if (Resetting && !Loaded) ResetDateTimeDisplayFormat();
			}
			[Obfuscation(Exclude = true)]
			bool ShouldSerializeTimeSpanDisplayFormat()
			{
				return Properties.IsSet(PropertyIndex.TimeSpanDisplayFormat);
			}
			[EditorBrowsable(EditorBrowsableState.Never)]
			[HiddenAPI]
			public void ResetTimeSpanDisplayFormat()
			{
				// Null makes the getter derive the format again on its next read.
				m_timeSpanDisplayFormat = Properties.Reset(PropertyIndex.TimeSpanDisplayFormat, (string)null);
			}
			[Obfuscation(Exclude = true)]
			bool ShouldSerializeDateTimeDisplayFormat()
			{
				return Properties.IsSet(PropertyIndex.DateTimeDisplayFormat);
			}
			[EditorBrowsable(EditorBrowsableState.Never)]
			[HiddenAPI]
			public void ResetDateTimeDisplayFormat()
			{
				m_dateTimeDisplayFormat = Properties.Reset(PropertyIndex.DateTimeDisplayFormat, (string)null);
			}

			protected override IOperand<double> OriginNumericOperandProtected
			{
				get
				{
					// Origin as a tick operand, in the same unit ToNumeric uses.
					return new DateTimeTicks
					{
						Operand = (DateTimeLeaf)this.Origin
					};
				}
			}
			protected override IOperand<double> SizeNumeric
			{
				get
				{
					// Example: a one-day Size is 864,000,000,000 ticks.
					return new NumericLeaf { Value = this.Size.Ticks };
				}
			}
			protected override double ToNumeric(DateTime value)
			{
				return value.Ticks;
			}
			protected override double ToNumericSize(TimeSpan value)
			{
				return value.Ticks;
			}
			protected override DateTime FromNumeric(double value)
			{
				// Inverse of ToNumeric. The cast truncates any fraction of a tick.
				return new DateTime((long)value);
			}
			protected override IOperand<double> TOperandToNumeric(IOperand<System.DateTime> operand)
			{
				// Null values map to a null number, and the rest map to ticks, matching ToNumeric.
				return new NumericCondition
				{
					TestCondition = new DateTimeIsNull
					{
						Operand = operand
					},
					TrueExpression = new NumericLeaf
					{
						Value = null
					},
					FalseExpression = new DateTimeTicks
					{
						Operand = operand
					}
				};
			}

			protected override Control GetInputControlsInternal()
			{
				return new DateTimeFixedSizeIntervalGroupMembershipUserControl { GroupMembership = this };
			}
		}
		#endregion
		#region VariableSizeIntervalGrouping
		/// <summary>
		/// Variable-size DateTime intervals from Origin, with the same two display-format
		/// properties and the same persistence as the fixed grouping.
		/// </summary>
		public class VariableSizeIntervalGrouping : DataField.VariableSizeIntervalGrouping<DateTime, TimeSpan>, IPropertyManagerContainer
		{
			#region properties
			string m_timeSpanDisplayFormat;
			public string TimeSpanDisplayFormat
			{
				get
				{
					if (string.IsNullOrEmpty(m_timeSpanDisplayFormat))
					{
						TimeSpanDataField dataField = new TimeSpanDataField();
						switch (((DateTimeDataField)this.DataField).Precision)
						{
							case DateTimeDataField.DateTimePrecision.Millisecond:
								dataField.Precision = TimeSpanDataField.TimeSpanPrecision.Millisecond;
								break;
							case DateTimeDataField.DateTimePrecision.Second:
								dataField.Precision = TimeSpanDataField.TimeSpanPrecision.Second;
								break;
							case DateTimeDataField.DateTimePrecision.Minute:
								dataField.Precision = TimeSpanDataField.TimeSpanPrecision.Minute;
								break;
							case DateTimeDataField.DateTimePrecision.Hour:
								dataField.Precision = TimeSpanDataField.TimeSpanPrecision.Hour;
								break;
							case DateTimeDataField.DateTimePrecision.Year:
							default:
								dataField.Precision = TimeSpanDataField.TimeSpanPrecision.Day;
								break;
						}
						m_timeSpanDisplayFormat = dataField.Format;
					}
					return m_timeSpanDisplayFormat;
				}
				set
				{
					m_timeSpanDisplayFormat = Properties.Set(value, PropertyIndex.TimeSpanDisplayFormat);
				}
			}

			string m_dateTimeDisplayFormat;
			public string DateTimeDisplayFormat
			{
				get
				{
					if (string.IsNullOrEmpty(m_dateTimeDisplayFormat))
					{
						m_dateTimeDisplayFormat = GetCustomFormat(this.DataField.Format, base.Culture);
					}
					return m_dateTimeDisplayFormat;
				}
				set
				{
					m_dateTimeDisplayFormat = Properties.Set(value, PropertyIndex.DateTimeDisplayFormat);
				}
			}

			private static class PropertyIndex
			{
				public const int TimeSpanDisplayFormat = 0;
				public const int DateTimeDisplayFormat = 1;
			}
			private static readonly string[] PropertyNames = { "TimeSpanDisplayFormat", "DateTimeDisplayFormat" };
			#endregion

			PropertyManager Properties = new PropertyManager(PropertyNames, new int[] { });

			public VariableSizeIntervalGrouping()
			{
				// Same SqlDateTime origin as the fixed grouping.
				this.Origin = System.Data.SqlTypes.SqlDateTime.MinValue.Value;
			}
			protected override IOperand<double> OriginNumericOperandProtected
			{
				get
				{
					return new DateTimeTicks
					{
						Operand = (DateTimeLeaf)this.Origin
					};
				}
			}
			protected override IOperand<double> TOperandToNumeric(IOperand<DateTime> operand)
			{
				return new NumericCondition
				{
					TestCondition = new DateTimeIsNull(operand),
					TrueExpression = new NumericLeaf
					{
						Value = null
					},
					FalseExpression = new DateTimeTicks
					{
						Operand = operand
					}
				};
			}

			PropertyManager.ContainerCollection GetPropertyManagerContainers()
			{
				return null;
			}
			[CLSCompliant(false)]
			protected override void ResolveNestedProperties(System.IO.BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations,
				out bool isAnyPropertySet, out bool isAnyPropertyDirty)
			{
				Properties.SaveState(savedPropertyManagers, level, index);
				base.ResolveNestedProperties(savedPropertyManagers, level + 1, 0, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);

				isAnyPropertySet |= Properties.IsAnySet;
				isAnyPropertyDirty |= Properties.IsAnyDirty;
			}
			[CLSCompliant(false)]
			protected override void RestorePropertyManagers(System.IO.BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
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
			[CLSCompliant(false)]
			protected override void Save(IPersistWriter writer)
			{
				base.Save(writer);

				bool shouldCopy = false;

				if (shouldCopy)
					return;

				Properties.Save(writer);

				PersistableStyle Style = writer.Style;
				// Writes only the stored fields, so a derived fallback format is not persisted.
				if (Properties.ShouldSerialize(writer, PropertyIndex.TimeSpanDisplayFormat)) writer.Write("TimeSpanDisplayFormat", m_timeSpanDisplayFormat);
				if (Properties.ShouldSerialize(writer, PropertyIndex.DateTimeDisplayFormat)) writer.Write("DateTimeDisplayFormat", m_dateTimeDisplayFormat);
			}
			[CLSCompliant(false)]
			protected override void Load(IPersistReader reader)
			{
				base.Load(reader);

				bool shouldCopy = false;

				if (shouldCopy)
					return;

				Properties.Load(reader);

				PersistableStyle Style = reader.Style;
				bool Resetting = (Style & PersistableStyle.KeepOldValues) == 0, Loaded;
				// As in the fixed grouping, a missing key resets the format to null unless
				// KeepOldValues is set.
				Loaded = false; if (Properties.ShouldSerialize(reader, PropertyIndex.TimeSpanDisplayFormat)) { var V = (string)null; Loaded = reader.Read("TimeSpanDisplayFormat", ref V);  if (Loaded) m_timeSpanDisplayFormat  = Properties.Set(V, PropertyIndex.TimeSpanDisplayFormat);  } if (Resetting && !Loaded) ResetTimeSpanDisplayFormat();
				Loaded = false; if (Properties.ShouldSerialize(reader, PropertyIndex.DateTimeDisplayFormat)) { var V = (string)null; Loaded = reader.Read("DateTimeDisplayFormat", ref V);  if (Loaded) m_dateTimeDisplayFormat  = Properties.Set(V, PropertyIndex.DateTimeDisplayFormat);  } if (Resetting && !Loaded) ResetDateTimeDisplayFormat();
			}
			[Obfuscation(Exclude = true)]
			bool ShouldSerializeTimeSpanDisplayFormat()
			{
				return Properties.IsSet(PropertyIndex.TimeSpanDisplayFormat);
			}
			[EditorBrowsable(EditorBrowsableState.Never)]
			[HiddenAPI]
			public void ResetTimeSpanDisplayFormat()
			{
				m_timeSpanDisplayFormat = Properties.Reset(PropertyIndex.TimeSpanDisplayFormat, (string)null);
			}
			[Obfuscation(Exclude = true)]
			bool ShouldSerializeDateTimeDisplayFormat()
			{
				return Properties.IsSet(PropertyIndex.DateTimeDisplayFormat);
			}
			[EditorBrowsable(EditorBrowsableState.Never)]
			[HiddenAPI]
			public void ResetDateTimeDisplayFormat()
			{
				m_dateTimeDisplayFormat = Properties.Reset(PropertyIndex.DateTimeDisplayFormat, (string)null);
			}

			protected override double ToNumeric(DateTime value)
			{
				return value.Ticks;
			}
			internal override double ToNumericSize(TimeSpan value)
			{
				return value.Ticks;
			}
			protected override DateTime FromNumeric(double value)
			{
				return new DateTime((long)value);
			}
			protected override DateTime MinValue
			{
				get
				{
					// The full DateTime lower bound.
					return new DateTime(DateTime.MinValue.Ticks);
				}
			}
			protected override DateTime MaxValue
			{
				get
				{
					// Capped at SqlDateTime's maximum, 9999-12-31 23:59:59.997, rather than at
					// DateTime.MaxValue.
					return System.Data.SqlTypes.SqlDateTime.MaxValue.Value;
				}
			}

			protected override Control GetInputControlsInternal()
			{
				return new DateTimeVariableSizeIntervalGroupMembershipUserControl { GroupMembership = this };
			}
		}
		#endregion
		#region DateTimeGroupDefinition
		/// <summary>
		/// Group definition for the int-keyed groupings: it serves year and day of month directly
		/// and is the base of the month, week and weekday definitions.
		/// </summary>
		private class DateTimeGroupDefinition : DataField.GroupDefinition
		{
			/// <summary>
			/// The owning grouping, used to turn a candidate value into a key.
			/// </summary>
			DataField.EqualKeyGrouping<int, DateTime> m_comparer;
			public int? Key
			{
				get;
				private set;
			}
			public DateTimeGroupDefinition(DataField.EqualKeyGrouping<int, DateTime> comparer, int? key, 
				FormatStringExpander formatStringExpander, DataFieldCollection dataFields, DataField.GroupMembershipBase groupMembership)
				: base(formatStringExpander, dataFields, groupMembership)
			{
				m_comparer = comparer;
				this.Key = key;
			}
			public override bool Belongs(object value)
			{
				// Membership recomputes the key from the value using the owning grouping, so a
				// group matches any value with the same year, month or day key.
				int? otherKey = m_comparer.GetKeyFromValue(value);
				return DataField.EqualKeyGrouping<int, DateTime>.Compare(this.Key, otherKey) == 0;
			}
			protected override string ExpandFormat(object value)
			{
				// Keys render with plain ToString, for example 2021 or 15.
				return value.ToString();
			}
			protected override void ExpandMacro(ref FormatStringExpander.IRenderableItem renderableItem, FormatStringExpander.Token token, System.Globalization.CultureInfo culture)
			{
				if (token.Value == "Key")
				{
					if (renderableItem == null)
					{
						renderableItem = new FormatStringExpander.TextItem();
					}
					// Only the Key macro is handled here. Other tokens leave renderableItem
					// unchanged.
					renderableItem.Value = this.Key == null ? Resources.NullGroupTitle : this.ExpandFormat(this.Key);
				}
			}
		}
		#endregion

		#endregion

		/// <summary>
		/// Aggregates with the chosen method or the Min fallback and reads each cell through
		/// ConvertToDateTime, so cells that are not DateTime count as null.
		/// </summary>
		protected internal override object AggregateGroup(IDataGroup group)
		{
			return base.Aggregate(group, GetAggregationMethod(), new ConversionFunction<DateTime?>(ConvertToDateTime));
		}

		/// <summary>
		/// Only a one-character standard specifier is expanded, to the first culture pattern for
		/// it. Longer strings are already custom and are returned as is. An empty string is
		/// returned unchanged.
		/// </summary>
		private static string GetCustomFormat(string format, System.Globalization.CultureInfo culture)
		{
			if (format.Length != 1)
				return format;
			// Example: "d" in an en-US culture yields its first short-date pattern, M/d/yyyy.
			string[] all = culture.DateTimeFormat.GetAllDateTimePatterns(format[0]);
			if (all != null && all.Length > 0)
			{
				return all[0];
			}
			return format;
		}
	}
	#endregion
}
