/*
 * Defines one leaf operand for each of five value types. Each leaf offers two implicit
 * conversions: one from a literal of that type and one from the matching data field. Both
 * conversions assign the same inherited Value property, so a leaf carries either a constant or a
 * field reference. How Value accepts both kinds of input is decided by LeafOperand.
 */
namespace SysaVo.WinForms.Data.Expressions
{
	using System;

	public sealed class NumericLeaf : LeafOperand<double, NumericDataField>
	{
		/// <summary>
		/// Lets a plain double such as 5.0 be used wherever a NumericLeaf is expected. Each
		/// conversion creates a new leaf.
		/// </summary>
		public static implicit operator NumericLeaf(double value)
		{
			return new NumericLeaf { Value = value };
		}

		/// <summary>
		/// Wraps a field reference rather than a value, so the value is looked up later for each
		/// row.
		/// </summary>
		public static implicit operator NumericLeaf(NumericDataField field)
		{
			return new NumericLeaf { Value = field };
		}
	}

	/// <summary>
	/// Same pattern for strings. A null string converts to a leaf whose Value is null.
	/// </summary>
	public sealed class StringLeaf : LeafOperand<string, StringDataField>
	{
		public static implicit operator StringLeaf(string value)
		{
			return new StringLeaf { Value = value };
		}

		public static implicit operator StringLeaf(StringDataField field)
		{
			return new StringLeaf { Value = field };
		}
	}

	/// <summary>
	/// Same pattern for DateTime values and fields.
	/// </summary>
	public sealed class DateTimeLeaf : LeafOperand<DateTime, DateTimeDataField>
	{
		public static implicit operator DateTimeLeaf(DateTime value)
		{
			return new DateTimeLeaf { Value = value };
		}

		public static implicit operator DateTimeLeaf(DateTimeDataField field)
		{
			return new DateTimeLeaf { Value = field };
		}
	}

	/// <summary>
	/// Same pattern for bool values and fields.
	/// </summary>
	public sealed class BooleanLeaf : LeafOperand<bool, BooleanDataField>
	{
		public static implicit operator BooleanLeaf(bool value)
		{
			return new BooleanLeaf { Value = value };
		}

		public static implicit operator BooleanLeaf(BooleanDataField field)
		{
			return new BooleanLeaf { Value = field };
		}
	}

	/// <summary>
	/// Same pattern for TimeSpan values and fields.
	/// </summary>
	public sealed class TimeSpanLeaf : LeafOperand<TimeSpan, TimeSpanDataField>
	{
		public static implicit operator TimeSpanLeaf(TimeSpan value)
		{
			return new TimeSpanLeaf { Value = value };
		}

		public static implicit operator TimeSpanLeaf(TimeSpanDataField field)
		{
			return new TimeSpanLeaf { Value = field };
		}
	}
}
