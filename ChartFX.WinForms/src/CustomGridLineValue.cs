/*
 * Holds a grid line position as either a fixed number or a calculation kind. Each constructor and
 * explicit conversion sets one field and leaves the other at its type's default. ToString shows
 * the number only when Calculation is None, and otherwise shows the calculation's name. Both
 * fields are saved by name and go back to 0 and None when missing. Load is the only way to change
 * a value after it is built.
 */
using System.ComponentModel;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
	/// <summary>
	/// The position of a custom grid line: a fixed value, or a value calculated from the data
	/// (mean, median).
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class CustomGridLineValue : IPersistable, IPropertyManagerContainer
	{
		private double value;
		private CustomGridLineCalculation calculation;

		public CustomGridLineValue()
		{
		}

		public CustomGridLineValue(double value)
		{
			this.value = value;
		}

		public CustomGridLineValue(CustomGridLineCalculation calculation)
		{
			this.calculation = calculation;
		}

		public double Value
		{
			get { return value; }
		}

		public CustomGridLineCalculation Calculation
		{
			get { return calculation; }
		}

		public static explicit operator CustomGridLineValue(double value)
		{
			return new CustomGridLineValue(value);
		}

		public static explicit operator CustomGridLineValue(CustomGridLineCalculation calculation)
		{
			return new CustomGridLineValue(calculation);
		}

		/// <summary>
		/// A null converts to 0 rather than throwing. A calculation-based value converts to its
		/// stored Value field, not to a calculated position. For example,
		/// (double)(CustomGridLineValue)someCalculation gives 0.
		/// </summary>
		public static explicit operator double(CustomGridLineValue value)
		{
			return value == null ? 0 : value.value;
		}

		public override string ToString()
		{
			// The current culture formats the number: with Calculation None, 2.5 shows as "2.5"
			// under en-US and "2,5" under de-DE.
			return calculation == CustomGridLineCalculation.None ? value.ToString(System.Globalization.CultureInfo.CurrentCulture) : calculation.ToString();
		}

		void IPersistable.Save(IPersistWriter writer)
		{
			// Both fields are always written, even the one that is unused, so Load restores the
			// exact pair.
			writer.Write("Value", value);
			writer.WriteEnum("Calculation", (ulong)calculation, typeof(CustomGridLineCalculation));
		}

		void IPersistable.Load(IPersistReader reader)
		{
			double v = 0;
			// When Read reports the entry is missing, v is ignored and the field becomes 0.
			value = reader.Read("Value", ref v) ? v : 0;
			bool found;
			ulong c = reader.ReadEnum("Calculation", typeof(CustomGridLineCalculation), out found);
			calculation = found ? (CustomGridLineCalculation)c : CustomGridLineCalculation.None;
		}
	
		/// <summary>
		/// No property-manager state exists here, so these calls only go through
		/// EmptyPropertyState, and the dirty methods below do nothing.
		/// </summary>
		void IPropertyManagerContainer.ResolveNestedProperties(System.IO.BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			ChartFX.WinForms.Internal.EmptyPropertyState.Resolve(savedPropertyManagers, level, index, out isAnyPropertySet, out isAnyPropertyDirty);
		}

		void IPropertyManagerContainer.RestorePropertyManagers(System.IO.BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
		{
			ChartFX.WinForms.Internal.EmptyPropertyState.Restore(savedPropertyManagers, level, index);
		}

		void IPropertyManagerContainer.ResetDirty()
		{
		}

		void IPropertyManagerContainer.MakeSetDirty()
		{
		}
	}
}
