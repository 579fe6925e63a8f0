/*
 * Turns axis values into text and back, building a .NET format string from Format, Decimals and
 * CustomFormat and taking the culture from the ambient. Each setter stores its value through the
 * property manager under the slot given by PropertyIndex. It then asks the ambient to repaint with
 * RecalcScale plus the affected margins. Save and Load handle only the properties the property
 * manager says to serialize. Load also resets absent properties to their defaults when the
 * reader's style has its lowest bit clear.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using ChartFX.WinForms.Internal;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
	/// <summary>
	/// How the values of an axis are turned into text: the kind of value (number, currency,
	/// percentage, date ...), the number of decimals and an optional custom format string, in the
	/// culture of the owning chart.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class ValueFormat : IPropertyManagerContainer, IRequiresAmbient, IPersistable
	{
		/// <summary>
		/// Slot numbers in the property manager; they must match the positions of the same names in
		/// PropertyNames.
		/// </summary>
		private static class PropertyIndex
		{
			public const int Format = 0;
			public const int Decimals = 1;
			public const int CustomFormat = 2;
		}

		private static readonly string[] PropertyNames = new string[] { "Format", "Decimals", "CustomFormat" };

		private PropertyManager propertyManager = new PropertyManager(PropertyNames, new int[0]);
		private IAmbient ambient;
		private AxisFormat format = AxisFormat.Number;
		private int decimals;
		private string customFormat;
		/// <summary>
		/// ORed into every repaint request made by Repaint.
		/// </summary>
		private RepaintFlags affectedMargins = RepaintFlags.Margins;

		public ValueFormat()
		{
		}

		internal ValueFormat(IAmbient ambient)
		{
			this.ambient = ambient;
		}

		[NotifyParentProperty(true), DefaultValue(AxisFormat.Number)]
		public AxisFormat Format
		{
			get { return format; }
			set
			{
				// The value passes through the property manager, whose slot is what Save and Load
				// later test with ShouldSerialize. A new format changes every label, so the scale
				// is recalculated.
				format = propertyManager.Set(value, PropertyIndex.Format);
				Repaint(RepaintFlags.RecalcScale);
			}
		}

		[NotifyParentProperty(true), DefaultValue(0)]
		public int Decimals
		{
			get { return decimals; }
			set
			{
				decimals = propertyManager.Set(value, PropertyIndex.Decimals);
				Repaint(RepaintFlags.RecalcScale);
			}
		}

		/// <summary>
		/// A .NET format string used instead of the one Format and Decimals give.
		/// </summary>
		[NotifyParentProperty(true), DefaultValue(null)]
		public string CustomFormat
		{
			get { return customFormat; }
			set
			{
				customFormat = propertyManager.Set(value, PropertyIndex.CustomFormat);
				Repaint(RepaintFlags.RecalcScale);
			}
		}

		/// <summary>
		/// The culture of the owning chart (the current culture without one).
		/// </summary>
		[Browsable(false)]
		public CultureInfo Culture
		{
			get
			{
				// Falls back to the current culture when there is no ambient, when the ambient is
				// not an IStringAmbient, or when it has no culture.
				IStringAmbient stringAmbient = ambient as IStringAmbient;
				CultureInfo culture = stringAmbient == null ? null : stringAmbient.Culture;
				return culture ?? CultureInfo.CurrentCulture;
			}
		}

		/// <summary>
		/// The margin of the chart the axis using this format sits in; a change repaints it.
		/// </summary>
		internal RepaintFlags AffectedMargins
		{
			get { return affectedMargins; }
			set { affectedMargins = value; }
		}

		internal bool IsDate
		{
			// A range test on the enum's numeric values, so it covers every member declared
			// between Date and DateTime.
			get { return format >= AxisFormat.Date && format <= AxisFormat.DateTime; }
		}

		internal bool IsNumeric
		{
			// Also a numeric range test: every member declared from Number to Percentage counts.
			get { return format >= AxisFormat.Number && format <= AxisFormat.Percentage; }
		}

		internal bool IsPercentage
		{
			get { return format == AxisFormat.Percentage; }
		}

		/// <summary>
		/// The value as text; hidden values give an empty string.
		/// </summary>
		public string FormatNumber(double value)
		{
			// Checked before the format, so a hidden value gives empty text for every kind.
			if (DataUnit.IsValueHidden(value))
				return string.Empty;
			CultureInfo culture = Culture;
			switch (format)
			{
				case AxisFormat.None:
					return string.Empty;
				case AxisFormat.Date:
				case AxisFormat.LongDate:
				case AxisFormat.Time:
				case AxisFormat.DateTime:
					// A value outside the dates (an unset scale end) has no text.
					if (double.IsNaN(value) || value < 0 || value * 10000 >= DateTime.MaxValue.Ticks)
						return string.Empty;
					// GetFormatString gives "d", "D", "t" or "g" here unless a custom format is
					// set; Decimals plays no part.
					return DataUnit.DoubleToDate(value).ToString(GetFormatString(), culture);
				case AxisFormat.TimeSpan:
					// The value is read as days, for example 1.5 gives "1.12:00:00" with the
					// default "c" format.
					return TimeSpan.FromDays(value).ToString(customFormat ?? "c", culture);
				default:
					// Covers Number, Currency, Scientific and Percentage. For example, Number with
					// 2 decimals uses "N2", so 1234.5 gives "1,234.50" in en-US. Percentage uses
					// "P", which multiplies by 100.
					return value.ToString(GetFormatString(), culture);
			}
		}

		/// <summary>
		/// Reads text written in this format back into a value.
		/// </summary>
		public double Parse(string text)
		{
			CultureInfo culture = Culture;
			switch (format)
			{
				case AxisFormat.Date:
				case AxisFormat.LongDate:
				case AxisFormat.Time:
				case AxisFormat.DateTime:
					// DateTime.Parse throws FormatException on text it cannot read in this
					// culture.
					return DataUnit.DateToDouble(DateTime.Parse(text, culture));
				case AxisFormat.TimeSpan:
					return TimeSpan.Parse(text, culture).TotalDays;
				case AxisFormat.Percentage:
					// Undoes the "P" format: "25%" loses its symbol and gives 25 / 100 = 0.25.
					string number = text.Replace(culture.NumberFormat.PercentSymbol, string.Empty);
					return double.Parse(number, NumberStyles.Any, culture) / 100.0;
				default:
					// NumberStyles.Any also accepts currency symbols, group separators and
					// exponents, so Currency and Scientific text reads back here. Empty text
					// throws.
					return double.Parse(text, NumberStyles.Any, culture);
			}
		}

		private string GetFormatString()
		{
			// A non-empty custom format wins for every kind, dates included.
			if (!string.IsNullOrEmpty(customFormat))
				return customFormat;
			// Formatted invariantly so the digit count is plain ASCII, for example 3 with Currency
			// gives "C3".
			string places = decimals.ToString(CultureInfo.InvariantCulture);
			switch (format)
			{
				case AxisFormat.Currency:
					return "C" + places;
				case AxisFormat.Scientific:
					return "E" + places;
				case AxisFormat.Percentage:
					return "P" + places;
				case AxisFormat.Date:
					return "d";
				case AxisFormat.LongDate:
					return "D";
				case AxisFormat.Time:
					return "t";
				case AxisFormat.DateTime:
					return "g";
				default:
					return "N" + places;
			}
		}

		private void Repaint(RepaintFlags flags)
		{
			// Without an ambient (the public constructor before SetAmbient), changes are stored
			// but nothing repaints.
			if (ambient != null)
				ambient.Repaint(flags | affectedMargins);
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			this.ambient = ambient;
		}

		void IPersistable.Save(IPersistWriter writer)
		{
			// The manager's own data is written first; Load reads it back first in the same order.
			propertyManager.Save(writer);
			if (propertyManager.ShouldSerialize(writer, PropertyIndex.Format))
				writer.WriteEnum("Format", (ulong)format, typeof(AxisFormat));
			if (propertyManager.ShouldSerialize(writer, PropertyIndex.Decimals))
				writer.Write("Decimals", decimals);
			if (propertyManager.ShouldSerialize(writer, PropertyIndex.CustomFormat))
				writer.Write("CustomFormat", customFormat);
		}

		void IPersistable.Load(IPersistReader reader)
		{
			propertyManager.Load(reader);
			// When set, a property missing from the stream is reset to its default rather than
			// kept.
			bool resetMissing = ((int)reader.Style & 1) == 0;
			// Stays false when Format is not to be serialized, so Format is then treated as
			// missing too.
			bool found = false;
			if (propertyManager.ShouldSerialize(reader, PropertyIndex.Format))
			{
				ulong value = reader.ReadEnum("Format", typeof(AxisFormat), out found);
				if (found)
					format = propertyManager.Set((AxisFormat)value, PropertyIndex.Format);
			}
			if (!found && resetMissing)
				format = propertyManager.Reset(PropertyIndex.Format, AxisFormat.Number);
			// Starts from the current value; only a successful Read replaces it.
			int places = decimals;
			if (propertyManager.ShouldSerialize(reader, PropertyIndex.Decimals) && reader.Read("Decimals", ref places))
				decimals = propertyManager.Set(places, PropertyIndex.Decimals);
			else if (resetMissing)
				decimals = propertyManager.Reset(PropertyIndex.Decimals, 0);
			string custom = customFormat;
			if (propertyManager.ShouldSerialize(reader, PropertyIndex.CustomFormat) && reader.Read("CustomFormat", ref custom))
				customFormat = propertyManager.Set(custom, PropertyIndex.CustomFormat);
			else if (resetMissing)
				customFormat = propertyManager.Reset<string>(PropertyIndex.CustomFormat, null);
		}

		void IPropertyManagerContainer.ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			// Only this object's manager state is saved, at the given level and index;
			// RestorePropertyManagers reads it back at the same position.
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
