/*
 * Holds an end of an axis section as a fixed number together with a calculation kind; AxisSection
 * uses the number only when the calculation is None and otherwise works the end out from the data.
 * Instances cannot change after construction, so a new value means a new object. The conversion
 * back to double gives the stored number, not a calculated result.
 */
using System.ComponentModel;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
	/// <summary>
	/// An end of an axis section: a fixed value, or a value calculated from the data
	/// (quartiles, standard deviations).
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class AxisSectionValue : IPersistable
	{
		private double value;
		private AxisSectionCalculation calculation;

		public AxisSectionValue()
		{
		}

		public AxisSectionValue(double value)
		{
			this.value = value;
		}

		public AxisSectionValue(AxisSectionCalculation calculation)
		{
			this.calculation = calculation;
		}

		public double Value
		{
			get { return value; }
		}

		public AxisSectionCalculation Calculation
		{
			get { return calculation; }
		}

		public static explicit operator AxisSectionValue(double value)
		{
			return new AxisSectionValue(value);
		}

		public static explicit operator AxisSectionValue(AxisSectionCalculation calculation)
		{
			return new AxisSectionValue(calculation);
		}

		public static explicit operator double(AxisSectionValue value)
		{
			// A null value converts to 0.
			return value == null ? 0 : value.value;
		}

		public override string ToString()
		{
			// A calculated end shows its calculation name instead of the stored number.
			return calculation == AxisSectionCalculation.None ? value.ToString(System.Globalization.CultureInfo.CurrentCulture) : calculation.ToString();
		}

		void IPersistable.Save(IPersistWriter writer)
		{
			writer.Write("Value", value);
			writer.WriteEnum("Calculation", (ulong)calculation, typeof(AxisSectionCalculation));
		}

		void IPersistable.Load(IPersistReader reader)
		{
			double v = 0;
			// A missing value or calculation loads as 0 or None, which is a fixed end at 0.
			value = reader.Read("Value", ref v) ? v : 0;
			bool found;
			ulong c = reader.ReadEnum("Calculation", typeof(AxisSectionCalculation), out found);
			calculation = found ? (AxisSectionCalculation)c : AxisSectionCalculation.None;
		}
	}
}
