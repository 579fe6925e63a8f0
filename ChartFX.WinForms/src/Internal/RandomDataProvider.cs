/*
 * Supplies made-up rows for a chart. Enumerating the provider yields the point indexes 0 to
 * nPoints - 1, and each field is a RandomDataProperty that turns a point index into a value. The
 * constructor reads the random-data style flags and the axis ranges, and lets the gallery design
 * object adjust the series and point counts. ApplyFieldMappings settles each field's usage
 * (FromValue, XValue and so on) and stores it in the property, so it should run before values are
 * read. GetValue then uses that usage to choose the x range, the y range, label text or dates.
 */
using SysaVo.WinForms.Data.Internal;
using SysaVo.WinForms.Data;
using SysaVo.WinForms.Internal;
using System;
using System.Globalization;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections;

namespace ChartFX.WinForms.Internal
{
	internal class RandomDataProvider : IDataFieldMapper, IRandomAccessDataProvider
	{
		private int nSeries;
		private int nPoints;
		/// <summary>
		/// ValueRange is a mutable struct kept in fields, so Configure and SampleSorted change
		/// these fields in place, including the cached sorted x array.
		/// </summary>
		private ValueRange y;
		private ValueRange x;
		private IGalleryDesign gallery;
		/// <summary>
		/// Shared by all series for one point; galleryPoint holds the point it was filled for, and
		/// -1 means no point has been filled yet.
		/// </summary>
		private double[] galleryValues;
		private int galleryPoint = -1;
		private RandomDataStyles style;
		private bool fromValues;
		private IDataProvider source;

		public RandomDataProvider(IAmbient ambient, int seriesCount, int pointCount, IDataProvider dataSource)
		{
			this.source = dataSource;
			this.nSeries = seriesCount;
			this.nPoints = pointCount;
			this.style = ((Chart)ambient).RandomData.Style;
			this.fromValues = (this.style & RandomDataStyles.FromValues) != 0;
			AttributesBase attributes = ambient.GlobalAttributes;
			bool allowNegative = (this.style & RandomDataStyles.NegativeValues) != 0;
			this.y = default(ValueRange);
			// Y values are random walks; x is configured as sorted so x values rise along the
			// points.
			this.y.Configure((Axis)attributes.axisY, pointCount, false, allowNegative);
			this.x = default(ValueRange);
			this.x.Configure((Axis)attributes.axisX, pointCount, true, allowNegative);
			this.gallery = (IGalleryDesign)attributes.galleryType.GetAttr((int)attributes.gallery, GalleryAttribute.DesignObject, 0, null);
			if (this.gallery == null)
				return;

			int desiredSeries = this.gallery.DesiredSeries;
			if (desiredSeries == -1)
			{
				int numSeries = attributes.galleryType.GetNumSeries((int)attributes.gallery);
				// Rounds the series count up to a multiple of the gallery's series group; for
				// example 5 requested with groups of 2 gives (5 + 1) / 2 * 2 = 6.
				this.nSeries = (this.nSeries + numSeries - 1) / numSeries * numSeries;
			}
			else
			{
				this.nSeries = desiredSeries;
			}

			// Passes the y bounds to the gallery, which GetRandomData then uses when it fills all
			// series for a point.
			this.gallery.SetRange(this.y.Minimum, this.y.Maximum);
			int desiredPoints = this.gallery.DesiredPoints;
			if (desiredPoints != -1)
			{
				this.nPoints = desiredPoints;
				// The sorted x array has one slot per point, so x is configured again for the
				// gallery's point count.
				this.x.Configure((Axis)attributes.axisX, this.nPoints, true, allowNegative);
			}
		}

        /// <summary>
        /// With a source, its fields are mirrored by position with the same names and types.
        /// Without one, the count is built from the flags: 3 series with FromValues and Labels
        /// gives 3 * 2 + 1 = 7 fields, "Label" followed by "Field 2" to "Field 7". The XValues flag
        /// only adds a field; ApplyFieldMappings later turns the last measure into the x field.
        /// </summary>
        ItemProperties IDataProvider.GetItemProperties()
        {
            PropertyDescriptor[] properties;
            if (this.source != null)
            {
                ItemProperties itemProperties = this.source.GetItemProperties();
                properties = new PropertyDescriptor[itemProperties.Count];
                for (int i = 0; i < properties.Length; i++)
                {
                    PropertyDescriptor p = itemProperties[i];
                    properties[i] = new RandomDataProperty(this, p.Name, p.PropertyType, i);
                }
                return new ItemProperties(properties);
            }

            int count = this.nSeries;
            if ((this.style & RandomDataStyles.FromValues) != 0)
                count *= 2;
            if ((this.style & RandomDataStyles.XValues) != 0)
                count++;
            if ((this.style & RandomDataStyles.Labels) != 0)
                count++;

            properties = new PropertyDescriptor[count];
            int num = 0;
            if ((this.style & RandomDataStyles.Labels) != 0)
            {
                properties[0] = new RandomDataProperty(this, "Label", typeof(string), 0);
                num++;
            }
            for (; num < properties.Length; num++)
                properties[num] = new RandomDataProperty(this, FieldName(num), typeof(double), num);
            return new ItemProperties(properties);
        }

		/// <summary>
		/// Names are 1-based, so index 1 gives "Field 2".
		/// </summary>
		private static string FieldName(int i)
		{
			return string.Format(CultureInfo.InvariantCulture, "Field {0}", i + 1);
		}

		void IDataFieldMapper.ApplyFieldMappings(DataFieldMappingCollection mappings)
		{
            // With no style flags, a usage already stored on a property wins and is copied to the
            // mapping; otherwise the property takes the mapping's usage.
            if (this.style == 0)
            {
                foreach (DataFieldMapping mapping in mappings)
                {
                    RandomDataProperty property = mapping.PropertyDescriptor as RandomDataProperty;
                    if (property == null)
                        continue;
                    if (property.GetUsage() != default(DataFieldUsage))
                        mapping.Usage = property.GetUsage();
                    else
                        property.SetUsage(mapping.Usage);
                }
                return;
            }

            int measures = 0;
            bool hasXValue = false;
            DataFieldMapping lastMeasure = null;
            foreach (DataFieldMapping mapping in mappings)
            {
                if (mapping.DataField.IsMeasure)
                {
                    // With FromValues, every even-numbered measure becomes a FromValue field, so
                    // measures A, B, C, D pair up as A to B and C to D.
                    if ((this.style & RandomDataStyles.FromValues) != 0 && measures % 2 == 0 && mapping.Usage != DataFieldUsage.FromValue)
                    {
                        // The count for the old usage is lowered and fromValues raised, so the
                        // collection's totals keep matching the usages; the edited totals are
                        // assigned back.
                        FieldUsageCount usageCount = mappings.UsageCount;
                        switch (mapping.Usage)
                        {
                            case DataFieldUsage.Label:
                                usageCount.labels--;
                                break;
                            case DataFieldUsage.YValue:
                                usageCount.yValues--;
                                break;
                            case DataFieldUsage.XValue:
                                usageCount.xValues--;
                                break;
                            case DataFieldUsage.KeyLabel:
                                usageCount.keyLabels--;
                                break;
                        }
                        mapping.Usage = DataFieldUsage.FromValue;
                        usageCount.fromValues++;
                        mappings.UsageCount = usageCount;
                    }
                    measures++;
                    lastMeasure = mapping;
                }

                if (mapping.Usage == DataFieldUsage.XValue)
                    hasXValue = true;

                RandomDataProperty property = mapping.PropertyDescriptor as RandomDataProperty;
                if (property != null)
                    property.SetUsage(mapping.Usage);
            }

            // A measure is turned into the x field only when x values were requested, no field
            // already maps to x, and at least one measure exists.
            if ((this.style & RandomDataStyles.XValues) == 0 || hasXValue || lastMeasure == null)
                return;

            FieldUsageCount counts = mappings.UsageCount;
            switch (lastMeasure.Usage)
            {
                case DataFieldUsage.Label:
                    counts.labels--;
                    break;
                case DataFieldUsage.YValue:
                    counts.yValues--;
                    break;
                case DataFieldUsage.KeyLabel:
                    counts.keyLabels--;
                    break;
                case DataFieldUsage.FromValue:
                    counts.fromValues--;
                    break;
            }
            lastMeasure.Usage = DataFieldUsage.XValue;
            // The new x field takes the next free x binding slot before the x count is raised.
            lastMeasure.BindingIndex = counts.xValues;
            counts.xValues++;
            mappings.UsageCount = counts;
            RandomDataProperty xProperty = lastMeasure.PropertyDescriptor as RandomDataProperty;
            if (xProperty != null)
                xProperty.SetUsage(DataFieldUsage.XValue);
		}

		/// <summary>
		/// X fields sample the sorted x range. Other fields sample the y range, and FromValues
		/// limits them to a third of it. Only YValue results go through the gallery.
		/// </summary>
		internal double GenerateValue(int _seriesIndex, int _pointIndex, double currentValue, Random _rnd, DataFieldUsage _usage)
		{
            double value;
            if (_usage == DataFieldUsage.XValue)
                value = this.x.SampleSorted(_rnd, currentValue, _pointIndex, false, false);
            else
                value = this.y.SampleSorted(_rnd, currentValue, _pointIndex, this.fromValues, _usage == DataFieldUsage.FromValue);

            if (this.gallery == null || _usage != DataFieldUsage.YValue)
                return value;

            if (this.galleryValues == null)
                this.galleryValues = new double[this.nSeries];
            // The first y field asked for a point drives it. Its value seeds the array, and the
            // gallery fills in every series at once. The other series only read the stored values.
            if (_pointIndex != this.galleryPoint)
            {
                this.galleryPoint = _pointIndex;
                this.galleryValues[0] = value;
                this.gallery.GetRandomData(this.galleryValues, _rnd, this.nSeries, _pointIndex, this.nPoints);
            }
            // The modulo keeps a field index beyond the series count inside the shared array.
            return this.galleryValues[_seriesIndex % this.nSeries];
        }

		/// <summary>
		/// The gallery's label is used when it is non-empty; otherwise the text is the name plus a
		/// 1-based number, so "Label" at index 0 gives "Label 1".
		/// </summary>
		internal string BuildLabel(string _label_name, int _index)
		{
            string text = string.Empty;
            if (this.gallery != null)
                text = this.gallery.GetLabel(_index);
            if (!string.IsNullOrEmpty(text))
                return text;
            return _label_name + " " + (_index + 1).ToString(CultureInfo.CurrentCulture);
        }

		internal DateTime AdvanceDate(DateTime _date, int _index)
		{
			// The date moves forward one day on each call, so it reflects how many times the
			// property has been read.
			return _date.AddDays(1.0);
		}

        IEnumerator IEnumerable.GetEnumerator()
        {
            // These indexes are the components that RandomDataProperty.GetValue casts back to int.
            for (int i = 0; i < this.nPoints; i++)
                yield return i;
        }

        object IIndexableEnumerable.this[int index]
        {
            get
            {
                // A row is represented by its own point index.
                return index;
            }
        }

        int IIndexableEnumerable.Count
        {
            get
            {
                return this.nPoints;
            }
        }

		private struct ValueRange
		{
			private double min;
			private double max;
			private double span;
			private bool sorted;
			private int count;
			private double[] values;

			internal double Minimum
			{
				get { return this.min; }
			}

			internal double Maximum
			{
				get { return this.max; }
			}

			internal void Configure(Axis axis, int count, bool sorted, bool allowNegative)
			{
				// Without a fixed axis bound, the range is 0 to 100, or -100 to 100 when negative
				// values are allowed.
				DataUnit minUnit = axis.HasFixedMin ? axis.Min : (DataUnit)(allowNegative ? -100.0 : 0.0);
				double lower = (double)minUnit;
				DataUnit maxUnit = axis.HasFixedMax ? axis.Max : (DataUnit)100.0;
				double upper = (double)maxUnit;
				if (upper < lower)
					BorderColors.NormalizeAxisRange(ref lower, ref upper);

				this.span = upper - lower;
				this.max = upper;
				this.min = lower;
				this.count = count;
				this.sorted = sorted;
			}

			internal double SampleSorted(Random rnd, double currentValue, int index, bool limitedRange, bool doubleWeight)
			{
				// Y ranges are unsorted and return a fresh sample on every call.
				if (!this.sorted)
					return this.SampleValue(rnd, currentValue, limitedRange, doubleWeight);

				// The first call fills the cache with a random walk using that call's flags; later
				// calls just return the cached value at index and ignore rnd and currentValue.
				if (this.values == null)
				{
					this.values = new double[this.count];
					for (int i = 0; i < this.count; i++)
					{
						currentValue = this.SampleValue(rnd, currentValue, limitedRange, doubleWeight);
						this.values[i] = currentValue;
					}
					// The ends are pinned near the bounds, so with 0 to 100 the first value is 1
					// and the last is 99 before sorting. When doubleWeight is set, the last value
					// is left as sampled.
					this.values[0] = this.min + this.span / 100.0;
					if (!doubleWeight)
						this.values[this.count - 1] = this.max - this.span / 100.0;
					Array.Sort<double>(this.values);
				}
				return this.values[index];
			}

			internal double SampleValue(Random rnd, double currentValue, bool limitedRange, bool doubleWeight)
			{
				double range = this.span;
				double start = this.min;
				// FromValue fields start in the bottom third and their paired fields in the top
				// third; with 0 to 100 that is [0, 33.3) and [66.7, 100).
				if (limitedRange)
				{
					range /= 3.0;
					if (!doubleWeight)
						start = this.min + range * 2.0;
				}

				// NaN marks a field's first value, which is drawn anywhere in the chosen range.
				if (double.IsNaN(currentValue))
					return rnd.NextDouble() * range + start;

				// Later values step up and down by up to a fifth of the span each. If a step
				// leaves the range, the down part is undone or applied again; for example 2 + 3 -
				// 10 = -5 falls below 0 and becomes 5.
				double up = this.span / 5.0 * rnd.NextDouble();
				double down = this.span / 5.0 * rnd.NextDouble();
				double value = currentValue + up - down;
				if (value < this.min)
					value += down;
				else if (value > this.max)
					value -= down;
				return value;
			}
		}

		/// <summary>
		/// One instance per field; it keeps that field's usage, random generator and last value.
		/// </summary>
		private class RandomDataProperty : TypedPropertyDescriptor
		{
			private int index;
			private double currentValue;
			private Random random;
			private TypeCode typeCode;
			private RandomDataProvider owner;
			private DataFieldUsage usage;
			private DateTime date = new DateTime(2011, 12, 30);

			public RandomDataProperty(RandomDataProvider owner, string name, Type type, int index) : base(name, type)
			{
				this.owner = owner;
				this.index = index;
				// NaN makes the first GenerateValue call draw a fresh value instead of stepping
				// from a previous one.
				this.currentValue = double.NaN;
				// Seeding with the field index makes a field produce the same sequence again for
				// the same order of calls.
				this.random = new Random(index);
				this.typeCode = Type.GetTypeCode(this.PropertyType);
			}

			public DataFieldUsage GetUsage()
			{
				return this.usage;
			}

			public void SetUsage(DataFieldUsage value)
			{
				this.usage = value;
			}

			public override object GetValue(object component)
			{
				int point = (int)component;
				TypeCode code = this.typeCode;
				// A Label field is returned as text unless its type is DateTime.
				if (this.GetUsage() == DataFieldUsage.Label && code != TypeCode.DateTime)
					code = TypeCode.String;

				// Numeric values are stored back, so the next point continues the walk from this
				// one.
				if (code != TypeCode.String && code != TypeCode.DateTime)
					this.currentValue = this.owner.GenerateValue(this.index, point, this.currentValue, this.random, this.GetUsage());

				switch (code)
				{
					case TypeCode.Boolean:
						// Gives true or false from the parity of the value's integer part.
						return (int)this.currentValue % 2 == 0;
					case TypeCode.Char:
						return null;
					case TypeCode.SByte:
						return (sbyte)this.currentValue;
					case TypeCode.Byte:
						return (byte)this.currentValue;
					case TypeCode.Int16:
						return (short)this.currentValue;
					case TypeCode.UInt16:
						return (ushort)this.currentValue;
					case TypeCode.Int32:
						return (int)this.currentValue;
					case TypeCode.UInt32:
						return (uint)this.currentValue;
					case TypeCode.Int64:
						return (long)this.currentValue;
					case TypeCode.UInt64:
						return (ulong)this.currentValue;
					case TypeCode.Single:
						return (float)this.currentValue;
					case TypeCode.Double:
						return this.currentValue;
					case TypeCode.Decimal:
						return (decimal)this.currentValue;
					case TypeCode.DateTime:
						this.date = this.owner.AdvanceDate(this.date, point);
						return this.date;
					case TypeCode.String:
						return this.owner.BuildLabel(base.Name, point);
					default:
						return null;
				}
			}

			public override string DisplayName
			{
				get
				{
					// Generated fields with no source have a null display name.
					if (this.owner.source == null)
						return null;
					return base.DisplayName;
				}
			}

			public override string ToString()
			{
				return string.Format("{0}:{1}", this.Name, this.PropertyType);
			}
		}
    }
}
