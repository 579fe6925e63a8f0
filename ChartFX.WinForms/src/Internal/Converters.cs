/*
 * Type converters that let the property grid edit chart values: a DataUnit typed as a number, a
 * date or text, an axis limit that also takes "(Auto)", and pick lists of Y axes or panes. The two
 * pick-list converters find the chart through the grid context, either directly or through the
 * ambient of a series' attributes, and offer no list when neither gives a Chart. MinMaxConverter
 * handles its "(Auto)" text itself and passes everything else on to DataUnitConverter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace ChartFX.WinForms.Internal
{
	/// <summary>
	/// Edits a DataUnit as a number (or a date) in the property grid.
	/// </summary>
	public class DataUnitConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || sourceType == typeof(double) || sourceType == typeof(DateTime) || base.CanConvertFrom(context, sourceType);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return destinationType == typeof(string) || destinationType == typeof(double) || base.CanConvertTo(context, destinationType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			// A double or DateTime is cast straight to DataUnit; only strings go through parsing.
			if (value is double)
				return (DataUnit)(double)value;
			if (value is DateTime)
				return (DataUnit)(DateTime)value;
			string text = value as string;
			if (text != null)
			{
				text = text.Trim();
				// Blank or whitespace-only text gives DataUnit.Hidden instead of a parse failure.
				if (text.Length == 0)
					return (DataUnit)DataUnit.Hidden;
				double number;
				// Numbers are tried before dates, so text that parses as a number never reaches
				// the date parse. A null culture falls back to the current culture, and text that
				// is neither a number nor a date throws FormatException carrying the trimmed text.
				if (double.TryParse(text, NumberStyles.Float, culture ?? CultureInfo.CurrentCulture, out number))
					return (DataUnit)number;
				DateTime date;
				if (DateTime.TryParse(text, culture ?? CultureInfo.CurrentCulture, DateTimeStyles.None, out date))
					return (DataUnit)date;
				throw new FormatException(text);
			}
			return base.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (value is DataUnit)
			{
				double number = (DataUnit)value;
				if (destinationType == typeof(double))
					return number;
				if (destinationType == typeof(string))
					return double.IsNaN(number) ? string.Empty : number.ToString(culture ?? CultureInfo.CurrentCulture);
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}

	/// <summary>
	/// An axis limit: "(Auto)" (an invalid value) lets the axis find the limit from the data.
	/// </summary>
	public class MinMaxConverter : DataUnitConverter
	{
		private const string Auto = "(Auto)";

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			string text = value as string;
			// The match ignores case and surrounding spaces, so " (auto) " also gives
			// DataUnit.Hidden.
			if (text != null && string.Equals(text.Trim(), Auto, StringComparison.OrdinalIgnoreCase))
				return (DataUnit)DataUnit.Hidden;
			return base.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			// Any NaN DataUnit shows as "(Auto)" instead of the empty string the base converter
			// would give.
			if (destinationType == typeof(string) && value is DataUnit && double.IsNaN((DataUnit)value))
				return Auto;
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}

	/// <summary>
	/// Picks one of the chart's Y axes (by its position in the pane) for a series.
	/// </summary>
	internal class AxisSelectionConverter : TypeConverter
	{
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return GetChart(context) != null;
		}

		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			// An exclusive list makes the grid accept only the offered axes, not free text.
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			// Axes are collected pane by pane, each pane's axes in its own order. With no chart
			// the list is empty.
			List<AxisY> axes = new List<AxisY>();
			Chart chart = GetChart(context);
			if (chart != null)
			{
				foreach (Pane pane in chart.Panes)
				{
					foreach (AxisY axis in pane.Axes)
						axes.Add(axis);
				}
			}
			return new StandardValuesCollection(axes);
		}

		internal static Chart GetChart(ITypeDescriptorContext context)
		{
			if (context == null || context.Instance == null)
				return null;
			// For a SeriesAttributes instance the chart is its ambient. If that ambient is not a
			// Chart, the result is null, with no fallback to the instance itself.
			SeriesAttributes series = context.Instance as SeriesAttributes;
			if (series != null)
				return series.Ambient as Chart;
			return context.Instance as Chart;
		}
	}

	/// <summary>
	/// Picks one of the chart's panes for a series.
	/// </summary>
	internal class PanesSelectionConverter : TypeConverter
	{
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			// Uses AxisSelectionConverter.GetChart, so both pick lists resolve the chart the same
			// way.
			return AxisSelectionConverter.GetChart(context) != null;
		}

		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			List<Pane> panes = new List<Pane>();
			Chart chart = AxisSelectionConverter.GetChart(context);
			if (chart != null)
			{
				foreach (Pane pane in chart.Panes)
					panes.Add(pane);
			}
			return new StandardValuesCollection(panes);
		}
	}
}
