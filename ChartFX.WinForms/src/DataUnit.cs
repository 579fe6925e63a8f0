using System;
using System.Collections;
using System.ComponentModel;

namespace ChartFX.WinForms
{
	#region [....] DataUnit

	/// <summary>
	/// Data unit that allows interchange between double and DateTime while still maintining full resolution
	/// </summary>
	[TypeConverter(typeof(ChartFX.WinForms.Internal.DataUnitConverter))]
	public sealed class DataUnit
	{
		/// <summary>
		/// Hidden value represented as a DataUnit value
		/// </summary>
		public const double Hidden = double.NaN;

		/// <summary>
		/// DataUnit ticks conversion factor constant
		/// </summary>
		public const int TicksUnit = 10000;

		/// <summary>
		/// Number of DataUnit ticks in a year (365 days), equivalent to the number of milliseconds
		/// </summary>
		public const double Year = (double)TimeSpan.TicksPerDay * 365 / DataUnit.TicksUnit;
		/// <summary>
		/// Number of DataUnit ticks in a month (30 days), equivalent to the number of milliseconds
		/// </summary>
		public const double Month = (double)TimeSpan.TicksPerDay * 30 / DataUnit.TicksUnit;
		/// <summary>
		/// Number of DataUnit ticks in a day, equivalent to the number of milliseconds
		/// </summary>
		public const double Day = (double)TimeSpan.TicksPerDay / DataUnit.TicksUnit;
		/// <summary>
		/// Number of DataUnit ticks in a hour, equivalent to the number of milliseconds
		/// </summary>
		public const double Hour = (double)TimeSpan.TicksPerHour / DataUnit.TicksUnit;
		/// <summary>
		/// Number of DataUnit ticks in a minute, equivalent to the number of milliseconds
		/// </summary>
		public const double Minute = (double)TimeSpan.TicksPerMinute / DataUnit.TicksUnit;
		/// <summary>
		/// Number of DataUnit ticks in a second, equivalent to the number of milliseconds
		/// </summary>
		public const double Second = (double)TimeSpan.TicksPerSecond / DataUnit.TicksUnit;
		/// <summary>
		/// Number of DataUnit ticks in a millisecond
		/// </summary>
		public const double MilliSecond = TimeSpan.TicksPerMillisecond / DataUnit.TicksUnit;

		/// <summary>
		/// Milliseconds since DateTime tick zero for dates, or a length in milliseconds for spans.
		/// NaN means hidden.
		/// </summary>
		double allData;

		/// <summary>
		/// Construct a Hidden DataUnit
		/// </summary>
		public DataUnit()
			: this(double.NaN)
		{
		}

		/// <summary>
		/// Construct a DataUnit from a double
		/// </summary>
		/// <param name="value">double value from which to construct the DataUnit</param>
		public DataUnit(double value)
		{
			this.allData = value;
		}

		/// <summary>
		/// Construct a DataUnit from a DateTime
		/// </summary>
		/// <param name="value">DateTime value from which to construct the DataUnit</param>
		public DataUnit(DateTime value)
			: this(DateToDouble(value))
		{
		}

		/// <summary>
		/// Construct a DataUnit from a TimeSpan
		/// </summary>
		/// <param name="value">TimeSpan value from which to construct the DataUnit</param>
		public DataUnit(TimeSpan value)
			: this(value.Ticks / 10000)
		{
		}

		#region [....] Static Methods

		/// <summary>
		/// Returns true if the DataUnit is hidden
		/// </summary>
		public static bool IsValueHidden(double d)
		{
			// hidden DataUnit
			return double.IsNaN(d);
		}

		/// <summary>
		/// Treats hidden as 0, for callers that must not let NaN spread into sums.
		/// </summary>
		internal static double ValueOrZero(double d)
		{
			return double.IsNaN(d) ? 0 : d;
		}

		#endregion

		#region [....] Public Properties

		/// <summary>
		/// Returns true if the DataUnit is hidden
		/// </summary>
		public bool IsHidden
		{
			// hidden DataUnit
			get	{	return double.IsNaN(allData);	}
		}

		#endregion

		#region [....] operators & overrides

		/// <summary>
		/// DataUnit copier from double
		/// </summary>
		public static implicit operator DataUnit(double value)
		{
			return new DataUnit(value);
		}

		/// <summary>
		/// Provides a conversion to a raw double value from a DataUnit
		/// </summary>
		public static implicit operator Double(DataUnit unit)
		{
			// A null unit converts to NaN, the same value a hidden unit holds.
			if(unit == null)
				return double.NaN;
			return unit.allData;
		}

		/// <summary>
		/// Provides a conversion into a DataUnit from a System.DateTime
		/// </summary>
		public static implicit operator DataUnit( DateTime value )
		{
			return new DataUnit(value);
		}
		
		/// <summary>
		/// Provides a conversion to a System.DateTime from a DataUnit
		/// </summary>
		public static implicit operator DateTime( DataUnit unit )
		{
			// A null unit gives DateTime.MinValue. A hidden (NaN) unit is passed on to
			// DoubleToDate.
			if(unit == null)
				return DateTime.MinValue;
			return DoubleToDate(unit.allData);
		}

		/// <summary>
		/// Provides a conversion into a DataUnit from a System.TimeSpan
		/// </summary>
		public static implicit operator DataUnit( TimeSpan value )
		{
			return new DataUnit(value);
		}

		/// <summary>
		/// Provides a conversion to a System.TimeSpan from a DataUnit
		/// </summary>
		public static implicit operator TimeSpan( DataUnit unit )
		{
			// A null unit gives TimeSpan.MinValue, not a zero span.
			if(unit == null)
				return TimeSpan.MinValue;
			return DoubleToTimeSpan(unit.allData);
		}

		/// <summary>
		/// Overrides the equality operator to compare DataUnits - unlike doubles, DataUnits hidden values are equal (if both are Hidden)
		/// </summary>
		public static bool operator==(DataUnit a, DataUnit b)
		{
			// A null reference counts as hidden, so null == new DataUnit() is true.
			if ((object)a == null)
				return ((object)b == null) || b.IsHidden;

			if ((object)b == null)
				return a.IsHidden;

			if ((object)a == (object)b)
				return true;

			// The identity check above only saves work; this line is the real test. NaN never
			// equals NaN as a double, so two hidden units need this explicit case to compare
			// equal.
			return (a.allData == b.allData) || (a.IsHidden && b.IsHidden);
		}

		/// <summary>
		/// Overrides the equality operator to compare DataUnits - unlike doubles, DataUnits hidden values are equal (if both are Hidden)
		/// </summary>
		public static bool operator!=(DataUnit a, DataUnit b)
		{
			return !(a==b);
		}

		/// <summary>
		/// Overrides Object.Equals equality operator, to compare DataUnits - unlike doubles, DataUnits hidden values are equal (if both are Hidden)
		/// </summary>
		public override bool Equals(object obj)
		{
			DataUnit d = obj as DataUnit;
			
			// Here two hidden units compare unequal because NaN == NaN is false. For any
			// non-DataUnit argument, including null, this returns true whenever this unit is
			// hidden.
			if (d != null)
				return (d.allData == allData);

			// both must be hidden
			return IsValueHidden(this.allData);
		}

		/// <summary>
		/// Overrides ToString to make a human readible string: the number as a string,
		/// or the "Hidden" string if the value is NaN.
		/// </summary>
		public override string ToString()
		{
			if (IsValueHidden(this.allData))
				return "Hidden";

			return allData.ToString();
		}

		/// <summary>
		/// Returns an integer hash code for the DataUnit
		/// </summary>
		public override int GetHashCode()
		{
			return allData.GetHashCode();
		}
		#endregion

		#region [....] DateTime/TimeSpan Encoding Routines

		/// <summary>
		/// Converts a System.DateTime to a DataUnit
		/// </summary>
		public static double DateToDouble(DateTime d)
		{
			// Integer division of the ticks happens before the widening to double, so anything
			// under a millisecond is dropped: 15,000 ticks gives 1, not 1.5.
			return d.Ticks/10000;
		}

		/// <summary>
		/// Converts a DataUnit to a System.DateTime
		/// </summary>
		public static DateTime DoubleToDate(double d)
		{
			// The inverse scales back by 10000 and truncates toward zero, so 1.5 becomes 15,000
			// ticks. NaN or values outside the DateTime range do not yield a valid date.
			return new DateTime((long)(d*10000));
		}

		/// <summary>
		/// Converts a System.TimeSpan to a DataUnit
		/// </summary>
		public static double TimeSpanToDouble(TimeSpan t)
		{
			// As with dates, integer division truncates sub-millisecond parts before the result
			// becomes a double.
			return t.Ticks/10000;
		}

		/// <summary>
		/// Converts a DataUnit to a System.TimeSpan
		/// </summary>
		public static TimeSpan DoubleToTimeSpan(double d)
		{
			return new TimeSpan((long)(d*10000));
		}
		#endregion
	}
	#endregion

	/// <summary>
	/// Collection of FieldMaps that belong to one DataSourceSettings
	/// </summary>
	[Obsolete]
	public sealed class FieldMapCollection : System.Collections.ICollection
	{
		System.Collections.Generic.List<FieldMap> list;
		DataSourceSettings dataSourceSettings;

		/// <summary>
		/// Construct an empty FieldMapCollection
		/// </summary>
		public FieldMapCollection()
		{
			list = new System.Collections.Generic.List<FieldMap>();
		}

		/// <summary>
		/// Construct an empty FieldMapCollection bound to a DataSourceSettings
		/// </summary>
		public FieldMapCollection(DataSourceSettings dataSourceSettings)
			: this()
		{
			this.dataSourceSettings = dataSourceSettings;
		}

		internal DataSourceSettings DataSourceSettings
		{
			get
			{
				return dataSourceSettings;
			}
		}

		/// <summary>
		/// Fill the collection according to the DataSourceSettings schema
		/// </summary>
		public void FillFromSchema()
		{
			// Both the settings and a data provider are required. Without a provider no schema can
			// be read.
			if (dataSourceSettings == null || dataSourceSettings.DataProvider == null)
				throw new InvalidOperationException(Chart.GetResourceString("ErrNoDataSource"));

			dataSourceSettings.FillFromSchema();
			int count = dataSourceSettings.DataFields.Count;
			list.Clear();
			list.Capacity = count;

			DataSourceStyles style = dataSourceSettings.Style;
			int series = 0, xValues = 0, labels = 0;
			// Each field gets a role from its type. Only the first date field is kept as an X
			// value and only the first text or date-as-label field is kept as a label; later ones
			// become NotUsed.
			foreach (SysaVo.WinForms.Data.DataField df in dataSourceSettings.DataFields)
			{
				FieldUsage fu = this.GetFieldUsage(Type.GetTypeCode(df.Type));
				if (fu == FieldUsage.XValue)
				{
					xValues++;
					if (xValues > 1)
						fu = FieldUsage.NotUsed;
				}
				else if (fu == FieldUsage.Label)
				{
					labels++;
					if (labels > 1)
						fu = FieldUsage.NotUsed;
				}
				else if (fu == FieldUsage.Value)
				{
					// Only the even-numbered numeric fields (0, 2, 4 …) are turned into X or From
					// values by the style flags. With ReadXValues set, the fields alternate X, Y,
					// X, Y.
					if ((series & 1) == 0)
					{
						if ((style & DataSourceStyles.ReadXValues) != 0)
							fu = FieldUsage.XValue;
						else if ((style & DataSourceStyles.ReadYFromValues) != 0)
							fu = FieldUsage.FromValue;
					}
					// This counts every numeric field, including those just turned into X or From
					// values.
					series++;
				}

				FieldMap mp = new FieldMap();
				mp.Usage = fu;
				mp.Name = df.DataPath;
				mp.DisplayName = df.DisplayName;
				list.Add(mp);
			}

			// With no numeric field there is nothing to plot, so labels and X values are dropped
			// as well and every entry is NotUsed.
			if (series == 0 && (labels > 0 || xValues > 0))
			{
				foreach (FieldMap fm in list)
				{
					fm.Usage = FieldUsage.NotUsed;
				}
				return;
			}

			// When a label and an X value are both present, the X value wins and the label is
			// cleared.
			if (labels > 0 && xValues > 0)
			{
				foreach (FieldMap fm in list)
				{
					if (fm.Usage == FieldUsage.Label)
						fm.Usage = FieldUsage.NotUsed;
				}
			}
		}

		internal FieldUsage GetFieldUsage(TypeCode typeCode)
		{
			switch (typeCode)
			{
				case TypeCode.Boolean:
				case TypeCode.SByte:
				case TypeCode.Byte:
				case TypeCode.Int16:
				case TypeCode.UInt16:
				case TypeCode.Int32:
				case TypeCode.UInt32:
				case TypeCode.Int64:
				case TypeCode.UInt64:
				case TypeCode.Single:
				case TypeCode.Double:
				case TypeCode.Decimal:
					return FieldUsage.Value;
				case TypeCode.DateTime:
					// This reads the bound DataSourceSettings, so it needs the collection to have
					// been built with settings.
					if ((DataSourceSettings.Style & DataSourceStyles.DatesAsLabels) != 0)
						return FieldUsage.Label;
					return FieldUsage.XValue;
				case TypeCode.Char:
				case TypeCode.String:
					return FieldUsage.Label;
				default:
					return FieldUsage.NotUsed;
			}
		}

		#region [....] interface IList
		/// <summary>
		/// Indexer to retrieve individual entries from the collection in the form of enumerated FieldMaps
		/// </summary>
		public FieldMap this[int n] 
		{
			get { return list[n]; }
			set { list[n] = value; }

		}

		/// <summary>
		/// Returns the count of FieldMaps in the collection
		/// </summary>
		public int Count
		{
			get { return list.Count; }
		}

		/// <summary>
		/// Clears the collection
		/// </summary>
		public void Clear()
		{
			list.Clear();
		}
		#endregion

		/// <summary>
		/// Static checker for empty fieldmap collections
		/// </summary>
		/// <param name="fields">The collection</param>
		public static bool IsNullOrEmpty(FieldMapCollection fields)
		{
			return fields == null || fields.Count == 0;
		}
		#region [....] interface ICollection

		void System.Collections.ICollection.CopyTo(Array array, int index)
		{
			((System.Collections.ICollection)list).CopyTo(array, index);
		}

		object System.Collections.ICollection.SyncRoot
		{
			get { return ((System.Collections.ICollection)list).SyncRoot; }
		}

		bool System.Collections.ICollection.IsSynchronized
		{
			get { return ((System.Collections.ICollection)list).IsSynchronized; }
		}
		#endregion

		#region [....] interface IEnumerable

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return ((System.Collections.IEnumerable)list).GetEnumerator();
		}

        #endregion

        /// <summary>
        /// Removes an item at the specified index
        /// </summary>
        /// <param name="index">Index number of the item to be removed</param>
        public void RemoveAt(int index)
        {
            list.RemoveAt(index);
        }

        /// <summary>
        /// Returns the index of a given item
        /// </summary>
        /// <param name="obj">Item to find in the collection</param>
        public int IndexOf(FieldMap obj)
        {
            return list.IndexOf(obj);
        }

        /// <summary>
        /// Returns true if an item exists in the collection
        /// </summary>
        /// <param name="item">Item to find in the collection</param>
        public bool Contains(FieldMap item)
        {
            return list.Contains(item);
        }

        /// <summary>
        /// Removes an item from the collection
        /// </summary>
        /// <param name="item">Item to remove from the collection</param>
        public void Remove(FieldMap item)
        {
            list.Remove(item);
        }

        /// <summary>
        /// Adds items to the end of the collection
        /// </summary>
        /// <param name="items">FieldMap instances to add to the collection</param>
        public void AddRange(FieldMap[] items)
        {
            list.AddRange(items);
        }

        /// <summary>
        /// Adds an item to the collection
        /// </summary>
        /// <param name="item">FieldMap to add to the collection</param>
        public void Add(FieldMap item)
        {
            list.Add(item);
        }

        /// <summary>
        /// Inserts an item in the collection
        /// </summary>
        /// <param name="index">Index at which to insert the item</param>
        /// <param name="item">Item to insert in the collection</param>
        public void Insert(int index, FieldMap item)
        {
            list.Insert(index, item);
        }

        /// <summary>
        /// Copies the entire collection to an indexed array of field maps
        /// </summary>
        /// <param name="items">Array to copy into, must be large enough to hold all elements</param>
        /// <param name="index">Index at which to start copying the collection into the array</param>
        public void CopyTo(FieldMap[] items, int index)
        {
            list.CopyTo(items, index);
        }
    }

	/// <summary>
	/// Data field map entry
	/// </summary>
	[Obsolete]
	public class FieldMap
	{
		string displayName;
		string dataPath;
		FieldUsage usage;

		/// <summary>
		/// Instantiate a FieldMap
		/// </summary>
		public FieldMap()
		{}

		/// <summary>
		/// Instantiate a FieldMap with a name and usage
		/// </summary>
		/// <param name="fieldName">DataPath to use with the FieldMap</param>
		/// <param name="usage">FieldUsage to use</param>
		public FieldMap(string fieldName, FieldUsage usage)
		{
			Name = fieldName;
			Usage = usage;
		}

		/// <summary>
		/// Name (data path) of the field map entry
		/// </summary>
		public string Name
		{
			get { return dataPath; }
			set { dataPath = value; }
		}
		/// <summary>
		/// Display name of the field as it displays in the UI
		/// </summary>
		public string DisplayName
		{
			// With no display name set, this falls back to Name, which may itself be null.
			get { return displayName != null? displayName: Name; }
			set { displayName = value; }
		}

		/// <summary>
		/// Usage of the field, how it must be interpreted by the chart
		/// </summary>
		public FieldUsage Usage
		{
			get { return usage; }
			set { usage = value; }
		}
	}
}
