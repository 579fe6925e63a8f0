/*
 * Maps field values of many primitive types to nullable doubles and back, so numeric work can be
 * done in one type. NumericConverter.FromType picks a private subclass from the type code of the
 * field type's underlying type. ConvertToDouble and ConvertFromDouble screen out null (and DBNull
 * on the way in) before calling the subclass, so subclasses only see real values.
 * ToStringConverter uses a NumericConverter to turn non-string values into doubles before
 * formatting. AverageNumericConverter wraps another converter but leaves its results as double.
 */
using System;

namespace SysaVo.WinForms.Data.Internal
{
	public abstract class NumericConverter
	{
		/// <summary>
		/// A DateTime or TimeSpan tick is 100 ns, so 10000 ticks make one millisecond; dates and
		/// durations are handled as millisecond counts.
		/// </summary>
		public const int TicksUnit=10000;

		public double? ConvertToDouble(object value, IFormatProvider formatProvider)
		{
			// DBNull is treated the same as null, so a database null gives null instead of
			// reaching a cast.
			if (value==null || value==System.DBNull.Value)
				return null;

			return ConvertToDoubleNotNull(value, formatProvider);
		}

		protected abstract double? ConvertToDoubleNotNull(object value, IFormatProvider formatProvider);

		/// <summary>
		/// A null input returns null without calling the subclass; otherwise the result is boxed as
		/// the target type.
		/// </summary>
		public object ConvertFromDouble(double? value, IFormatProvider formatProvider)
		{
			if (value==null)
				return null;

			return ConvertFromDoubleNotNull(value.Value, formatProvider);
		}

		protected abstract object ConvertFromDoubleNotNull(double value, IFormatProvider formatProvider);
		
		private sealed class BooleanToDoubleConverter : NumericConverter
		{
			/// <summary>
			/// Any nonzero double, e.g. 0.5 or -1, becomes true; only exactly 0 gives false.
			/// </summary>
			protected override object ConvertFromDoubleNotNull(double value, IFormatProvider formatProvider)
			{
				return value!=0;
			}

			protected override double? ConvertToDoubleNotNull(object value, IFormatProvider formatProvider)
			{
				// Unboxes as bool, so a value of another type throws InvalidCastException.
				return ((bool)value)?1:0;
			}
		}

		private sealed class ByteToDoubleConverter : NumericConverter
		{
			/// <summary>
			/// Casting a double to an integral type drops the fraction toward zero, e.g. 3.9
			/// becomes 3; the other integral converters below behave the same.
			/// </summary>
			protected override object ConvertFromDoubleNotNull(double value, IFormatProvider formatProvider)
			{
				return (byte)value;
			}

			protected override double? ConvertToDoubleNotNull(object value, IFormatProvider formatProvider)
			{
				// Unboxing to byte throws InvalidCastException for an sbyte value, so FromType
				// routes SByte to its own converter.
				return (byte)value;
			}
		}

		private sealed class SByteToDoubleConverter : NumericConverter
		{
			protected override object ConvertFromDoubleNotNull(double value, IFormatProvider formatProvider)
			{
				return (sbyte)value;
			}

			protected override double? ConvertToDoubleNotNull(object value, IFormatProvider formatProvider)
			{
				return (sbyte)value;
			}
		}

		private sealed class CharToDoubleConverter : NumericConverter
		{
			protected override object ConvertFromDoubleNotNull(double value, IFormatProvider formatProvider)
			{
				return (char)value;
			}

			protected override double? ConvertToDoubleNotNull(object value, IFormatProvider formatProvider)
			{
				return (char)value;
			}
		}

		private sealed class DateTimeToDoubleConverter : NumericConverter
		{
			protected override object ConvertFromDoubleNotNull(double value, IFormatProvider formatProvider)
			{
				return new System.DateTime((long) (value*TicksUnit));
			}

			protected override double? ConvertToDoubleNotNull(object value, IFormatProvider formatProvider)
			{
				// Long division by TicksUnit drops the sub-millisecond part before widening to
				// double: 15000 ticks give 1, and converting 1 back gives 10000 ticks.
				return ((DateTime)value).Ticks/TicksUnit;
			}
		}

		private sealed class TimeSpanToDoubleConverter : NumericConverter
		{
			protected override object ConvertFromDoubleNotNull(double value, IFormatProvider formatProvider)
			{
				return new System.TimeSpan((long) (value*TicksUnit));
			}

			protected override double? ConvertToDoubleNotNull(object value, IFormatProvider formatProvider)
			{
				// Same millisecond scaling as DateTime, e.g. a TimeSpan of 25000 ticks gives 2.
				return ((TimeSpan)value).Ticks/TicksUnit;
			}
		}

		private sealed class DecimalToDoubleConverter : NumericConverter
		{
			protected override object ConvertFromDoubleNotNull(double value, IFormatProvider formatProvider)
			{
				return (decimal) value;
			}

			protected override double? ConvertToDoubleNotNull(object value, IFormatProvider formatProvider)
			{
				return decimal.ToDouble((decimal)value);
			}
		}

		private sealed class DoubleToDoubleConverter : NumericConverter
		{
			protected override object ConvertFromDoubleNotNull(double value, IFormatProvider formatProvider)
			{
				return (double) value;
			}

			protected override double? ConvertToDoubleNotNull(object value, IFormatProvider formatProvider)
			{
				// Goes through Convert.ChangeType with the format provider, so any IConvertible
				// value is accepted, not only a boxed double.
				return Convert.ChangeType(value, typeof(double), formatProvider) as double?;
			}
		}

		private sealed class SingleToDoubleConverter : NumericConverter
		{
			protected override object ConvertFromDoubleNotNull(double value, IFormatProvider formatProvider)
			{
				return (float) value;
			}

			protected override double? ConvertToDoubleNotNull(object value, IFormatProvider formatProvider)
			{
				return (float)value;
			}
		}

		private sealed class Int32ToDoubleConverter : NumericConverter
		{
			protected override object ConvertFromDoubleNotNull(double value, IFormatProvider formatProvider)
			{
				return (int) value;
			}

			protected override double? ConvertToDoubleNotNull(object value, IFormatProvider formatProvider)
			{
				// Each integral converter unboxes to its exact type; a boxed value of another
				// width, such as a long passed here, throws InvalidCastException.
				return (int)value;
			}
		}

		private sealed class Int16ToDoubleConverter : NumericConverter
		{
			protected override object ConvertFromDoubleNotNull(double value, IFormatProvider formatProvider)
			{
				return (short) value;
			}

			protected override double? ConvertToDoubleNotNull(object value, IFormatProvider formatProvider)
			{
				return (short)value;
			}
		}

		private sealed class Int64ToDoubleConverter : NumericConverter
		{
			protected override object ConvertFromDoubleNotNull(double value, IFormatProvider formatProvider)
			{
				return (long) value;
			}

			protected override double? ConvertToDoubleNotNull(object value, IFormatProvider formatProvider)
			{
				return (long)value;
			}
		}

		private sealed class UInt32ToDoubleConverter : NumericConverter
		{
			protected override object ConvertFromDoubleNotNull(double value, IFormatProvider formatProvider)
			{
				return (uint) value;
			}

			protected override double? ConvertToDoubleNotNull(object value, IFormatProvider formatProvider)
			{
				return (uint)value;
			}
		}

		private sealed class UInt16ToDoubleConverter : NumericConverter
		{
			protected override object ConvertFromDoubleNotNull(double value, IFormatProvider formatProvider)
			{
				return (ushort) value;
			}

			protected override double? ConvertToDoubleNotNull(object value, IFormatProvider formatProvider)
			{
				return (ushort)value;
			}
		}

		private sealed class UInt64ToDoubleConverter : NumericConverter
		{
			protected override object ConvertFromDoubleNotNull(double value, IFormatProvider formatProvider)
			{
				return (ulong) value;
			}

			protected override double? ConvertToDoubleNotNull(object value, IFormatProvider formatProvider)
			{
				return (ulong)value;
			}
		}

		private sealed class StringToDoubleConverter : NumericConverter
		{
			protected override object ConvertFromDoubleNotNull(double value, IFormatProvider formatProvider)
			{
				// Formats with the provider's number rules, and Parse below reads with the same
				// provider, so under a culture whose decimal separator is a comma 1.5 becomes
				// "1,5" and reads back as 1.5.
				return value.ToString(formatProvider);
			}

			protected override double? ConvertToDoubleNotNull(object value, IFormatProvider formatProvider)
			{
				// double.Parse throws FormatException for text that is not a number.
				return double.Parse((string)value, formatProvider);
			}
		}
		
		/// <summary>
		/// Fallback for types FromType does not recognize: every value maps to null in both
		/// directions, so such fields yield no numbers.
		/// </summary>
		private sealed class NullToDoubleConverter : NumericConverter
		{
			protected override object ConvertFromDoubleNotNull(double value, IFormatProvider formatProvider)
			{
				return null;
			}

			protected override double? ConvertToDoubleNotNull(object value, IFormatProvider formatProvider)
			{
				return null;
			}
		}

		/// <summary>
		/// Returns a new converter on each call. Boolean through String are chosen by TypeCode, and
		/// TimeSpan by type. Anything else, such as values with an Object type code, gets
		/// NullToDoubleConverter.
		/// </summary>
		public static NumericConverter FromType(Type type)
		{
			switch(Type.GetTypeCode(DataField.GetUnderlyingType(type)))
			{
			case TypeCode.Boolean:
				return new BooleanToDoubleConverter();
			case TypeCode.SByte:
				return new SByteToDoubleConverter();
			case TypeCode.Byte:
				return new ByteToDoubleConverter();
			case TypeCode.Char:
				return new CharToDoubleConverter();
			case TypeCode.Double:
				return new DoubleToDoubleConverter();
			case TypeCode.Int16:
				return new Int16ToDoubleConverter();
			case TypeCode.UInt16:
				return new UInt16ToDoubleConverter();
			case TypeCode.Int32:
				return new Int32ToDoubleConverter();
			case TypeCode.UInt32:
				return new UInt32ToDoubleConverter();
			case TypeCode.Int64:
				return new Int64ToDoubleConverter();
			case TypeCode.UInt64:
				return new UInt64ToDoubleConverter();
			case TypeCode.Single:
				return new SingleToDoubleConverter();
			case TypeCode.DateTime:
				return new DateTimeToDoubleConverter();
			case TypeCode.Decimal:
				return new DecimalToDoubleConverter();
			case TypeCode.String:
				return new StringToDoubleConverter();
			}

			// TimeSpan has no TypeCode of its own and falls through the switch as Object, so it is
			// tested by type. The underlying type is compared, so a TimeSpan? field also matches
			// here.
			if (DataField.GetUnderlyingType(type)==typeof(TimeSpan))
				return new TimeSpanToDoubleConverter();
			
			return new NullToDoubleConverter();
		}
	}

	public class ToStringConverter
	{
		NumericConverter m_numericConverter;

		public ToStringConverter(NumericConverter numericConverter)
		{
			m_numericConverter=numericConverter;
		}

		/// <summary>
		/// Null and DBNull print as an empty string, and strings are formatted as they are. Other
		/// values are first turned into a double or null, so, for example, a DateTime is formatted
		/// as its millisecond count.
		/// </summary>
		public virtual string Convert(object value, ICustomFormatter formatter, IFormatProvider formatProvider)
		{
			if (value==null || value==DBNull.Value)
				return string.Empty;

			if (!(value is string) && m_numericConverter!=null)
			{
				value=m_numericConverter.ConvertToDouble(value, formatProvider);
			}

			// Passes null as the format string, leaving the text to the formatter and provider.
			return formatter.Format(null, value, formatProvider);
		}
	}

	/// <summary>
	/// Reads any field type as double but returns doubles unchanged, so a computed mean such as 2.5
	/// is not cut back to the field's type.
	/// </summary>
	public sealed class AverageNumericConverter : NumericConverter
	{
		private NumericConverter m_converter;

		public AverageNumericConverter(NumericConverter converter)
		{
			m_converter=converter;
		}

		protected override object ConvertFromDoubleNotNull(double value, IFormatProvider formatProvider)
		{
			return value;
		}

		protected override double? ConvertToDoubleNotNull(object value, IFormatProvider formatProvider)
		{
			// A boxed double is taken as is; anything else goes through the wrapped converter,
			// whose .Value throws InvalidOperationException if it returns null, as
			// NullToDoubleConverter always does.
			if (Type.GetTypeCode(value.GetType())==TypeCode.Double)
				return (double)value;

			return m_converter.ConvertToDouble(value, formatProvider).Value;
		}
	}
}
