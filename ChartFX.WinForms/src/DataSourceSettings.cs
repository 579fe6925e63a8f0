using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using ChartFX.WinForms.Internal;
using SysaVo.WinForms.Data;
using SysaVo.WinForms.Data.Internal;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
	/// <summary>
	/// Binds the chart to a data source: the data fields read from it, the transformers (data
	/// analysis) applied to its items, and how the fields map to labels, x values, from values and
	/// y values of the chart's series. ReadData fills the chart's data from the source.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class DataSourceSettings : DataConsumer
	{
		private Chart chart;
		private DataSourceStyles style = DataSourceStyles.Default;

		internal DataSourceSettings(Chart chart)
		{
			AttachChart(chart);
		}

		internal void AttachChart(Chart chart)
		{
			this.chart = chart;
			((IRequireStringAmbient)this).SetAmbient(chart);
		}

		/// <summary>
		/// The source the chart reads its data from (a DataTable, DataSet, IList, IListSource or
		/// data provider); a new source is read before the chart is next laid out.
		/// </summary>
		public override object DataSource
		{
			get { return base.DataSource; }
			set
			{
				base.DataSource = value;
				Repaint(RepaintFlags.DataBind);
			}
		}

		protected override Control BindingControl
		{
			get { return chart; }
		}

		protected override string DataMember
		{
			get { return null; }
		}

		/// <summary>
		/// Options for reading the data (x values, from values, dates as labels, transposing ...).
		/// </summary>
		[NotifyParentProperty(true), DefaultValue(DataSourceStyles.Default)]
		public DataSourceStyles Style
		{
			get { return style; }
			set
			{
				style = value;
				Repaint(RepaintFlags.DataBind);
			}
		}

#pragma warning disable 612, 618
		private FieldMapCollection fieldMaps;

		/// <summary>
		/// The older field map: how each field of the source is used (label, value, x value ...),
		/// in order. While it holds entries and no series binding is set, ReadData maps the fields
		/// by it instead of by their types.
		/// </summary>
		[Obsolete("Use DataFields and the series bindings.")]
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public FieldMapCollection Fields
		{
			get
			{
				if (fieldMaps == null)
					fieldMaps = new FieldMapCollection(this);
				return fieldMaps;
			}
		}
#pragma warning restore 612, 618

		internal new IDataProvider DataProvider
		{
			get { return base.DataProvider; }
		}

		internal bool HasDataSource
		{
			get { return DataSource != null; }
		}

		internal bool HasDataAnalysisTransformer
		{
			get { return DataAnalysisTransformer != null; }
		}

		/// <summary>
		/// The grouping, pivoting, sorting and filtering commands are offered while the data goes
		/// through a data analysis transformer.
		/// </summary>
		internal bool ShowDataAnalysisTransformerUI
		{
			get { return HasDataAnalysisTransformer && HasDataSource; }
		}

		/// <summary>
		/// The last read of the data failed.
		/// </summary>
		internal bool ReadError
		{
			get { return Error; }
		}

		private void Repaint(RepaintFlags flags)
		{
			if (chart != null)
				chart.Repaint(flags | RepaintFlags.Invalidate);
		}

		protected override void OnReadData()
		{
			ReadFrom(DataProvider);
		}

		protected override void OnDataChanged(object sender, ListChangedEventArgs e)
		{
			if (!Working)
				Repaint(RepaintFlags.DataBind);
		}

		/// <summary>
		/// Fills the chart's data from the items of provider: each field maps to labels, x values,
		/// from values or the y values of one series (by the series bindings, or guessed from the
		/// field types).
		/// </summary>
		internal void ReadFrom(IDataProvider provider)
		{
			if (chart == null || provider == null)
				return;
			bool ownProvider = provider == DataProvider;
			DataFieldCollection fields = ownProvider ? GetDataFields() : null;
			if (fields == null)
			{
				fields = new DataFieldCollection();
				fields.FillFromSchema(provider.GetItemProperties());
			}
			DataFieldMappingCollection mappings = new DataFieldMappingCollection();
			if (HasSeriesBindings())
				mappings.FillFromBindings(chart, fields);
#pragma warning disable 612, 618
			else if (fieldMaps != null && fieldMaps.Count > 0)
				mappings.FillFromFieldMaps(fields, fieldMaps);
#pragma warning restore 612, 618
			else
				mappings.FillFromSchema(fields, style);
			IDataFieldMapper mapper = provider as IDataFieldMapper;
			if (mapper != null)
				mapper.ApplyFieldMappings(mappings);

			List<DataFieldMapping> used = new List<DataFieldMapping>();
			int seriesCount = 0;
			foreach (DataFieldMapping mapping in mappings)
			{
				if (mapping.Usage == DataFieldUsage.NotUsed || mapping.Usage == default(DataFieldUsage))
					continue;
				used.Add(mapping);
				if (mapping.Usage == DataFieldUsage.YValue)
					seriesCount++;
			}
			if (seriesCount == 0)
				return;

			IEnumerable items = ownProvider ? GetItems(fields) : provider;
			List<object> rows = new List<object>();
			foreach (object item in items)
				rows.Add(item);

			bool transpose = (style & DataSourceStyles.Transpose) != 0;
			DataValues data = chart.Data;
			data.Clear();
			data.SetCounts(transpose ? rows.Count : seriesCount, transpose ? seriesCount : rows.Count, true);
			IList<string> labels = chart.AxisX.Labels;
			bool keepLabels = (style & DataSourceStyles.KeepLabels) != 0;
			if (!keepLabels)
				labels.Clear();
			CultureInfo culture = CultureInfo.CurrentCulture;
			for (int row = 0; row < rows.Count; row++)
			{
				int series = 0;
				foreach (DataFieldMapping mapping in used)
				{
					object value = mapping.GetValue(rows[row]);
					switch (mapping.Usage)
					{
						case DataFieldUsage.Label:
							if (!keepLabels)
							{
								// A group of a data analysis view is labelled with its key (its title).
								IDataGroup group = rows[row] as IDataGroup;
								string text = group != null ? group.Title : value == null ? string.Empty : Convert.ToString(value, culture);
								if (transpose)
									continue;
								while (labels.Count <= row)
									labels.Add(string.Empty);
								labels[row] = text;
							}
							break;
						case DataFieldUsage.XValue:
							for (int s = 0; s < seriesCount; s++)
								Store(data.X, s, row, ToDouble(mapping, value, culture), transpose);
							break;
						case DataFieldUsage.FromValue:
							Store(data.YFrom, series, row, ToDouble(mapping, value, culture), transpose);
							break;
						case DataFieldUsage.YValue:
							Store(data.Y, series, row, ToDouble(mapping, value, culture), transpose);
							series++;
							break;
					}
				}
			}
			if ((style & DataSourceStyles.KeepSeriesLegend) == 0 && !transpose && chart.SeriesAttributes != null)
			{
				int series = 0;
				foreach (DataFieldMapping mapping in used)
				{
					if (mapping.Usage != DataFieldUsage.YValue)
						continue;
					if (series < chart.SeriesAttributes.Count)
						chart.SeriesAttributes[series].Text = mapping.DisplayName;
					series++;
				}
			}
			if ((style & DataSourceStyles.KeepScale) == 0)
				data.RecalculateScale();
		}

		private static void Store(IDataArray array, int series, int point, double value, bool transpose)
		{
			if (transpose)
				array[point, series] = value;
			else
				array[series, point] = value;
		}

		private static double ToDouble(DataFieldMapping mapping, object value, IFormatProvider culture)
		{
			if (value == null || value == DBNull.Value)
				return Chart.Hidden;
			if (value is DateTime)
				return DataUnit.DateToDouble((DateTime)value);
			NumericConverter converter = mapping.ToDoubleConverter;
			if (converter != null)
			{
				double? number = converter.ConvertToDouble(value, culture);
				return number.HasValue ? number.Value : Chart.Hidden;
			}
			try
			{
				return Convert.ToDouble(value, culture);
			}
			catch (FormatException)
			{
				return Chart.Hidden;
			}
			catch (InvalidCastException)
			{
				return Chart.Hidden;
			}
		}

		private bool HasSeriesBindings()
		{
			if (chart.SeriesAttributes == null)
				return false;
			foreach (SeriesAttributes series in chart.SeriesAttributes)
			{
				if (series.HasBindings)
					return true;
			}
			return false;
		}

		/// <summary>
		/// The value of the field at the given index in the first item of the data.
		/// </summary>
		internal object GetFieldValue(int field)
		{
			return GetFieldValue(field, 0);
		}

		/// <summary>
		/// The value of the field at the given index in the item of the given point.
		/// </summary>
		internal object GetFieldValue(int field, int point)
		{
			if (DataProvider == null)
				return null;
			return GetDataItem(point, field);
		}

		/// <summary>
		/// The data source as a provider whose items can be taken by index (null when it is not
		/// one).
		/// </summary>
		internal IRandomAccessDataProvider GetRandomAccessProvider()
		{
			return DataProvider as IRandomAccessDataProvider;
		}

		/// <summary>
		/// Drops the field definitions and transformers so that the fields are found again from
		/// the data source.
		/// </summary>
		internal void Reset()
		{
			DataFields.Clear();
			Transformers.Clear();
			Repaint(RepaintFlags.DataBind);
		}

		/// <summary>
		/// Forgets the provider made for the current data source (the binding context changed),
		/// so that the next read makes a new one.
		/// </summary>
		internal void ResetBinding()
		{
			object source = DataSource;
			if (source != null)
				DataSource = source;
		}
	}
}
