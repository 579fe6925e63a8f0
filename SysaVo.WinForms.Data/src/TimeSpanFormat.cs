using System;
using System.Globalization;
using System.Text;

namespace SysaVo.WinForms.Data
{
	/// <summary>
	/// Formats durations with the patterns TimeSpanDataField uses ("d:h:mm:ss.fff" and shorter):
	/// d, h, m and s give days, hours, minutes and seconds (doubled letters pad to two digits),
	/// f.. the fraction of a second, anything else is copied. Standard formats ("g", "c", "G") and
	/// an empty format go to TimeSpan.ToString.
	/// </summary>
	internal static class TimeSpanFormat
	{
		public static string Format(TimeSpan value, string format, CultureInfo culture)
		{
			if (string.IsNullOrEmpty(format) || format.Length == 1)
				return value.ToString(string.IsNullOrEmpty(format) ? "g" : format, culture);

			StringBuilder result = new StringBuilder();
			if (value < TimeSpan.Zero)
			{
				result.Append(culture.NumberFormat.NegativeSign);
				value = value.Duration();
			}
			int i = 0;
			while (i < format.Length)
			{
				char c = format[i];
				int count = 1;
				while (i + count < format.Length && format[i + count] == c)
					count++;
				switch (c)
				{
					case 'd':
						result.Append(value.Days.ToString(new string('0', count), culture));
						break;
					case 'h':
						result.Append(value.Hours.ToString(new string('0', count), culture));
						break;
					case 'm':
						result.Append(value.Minutes.ToString(new string('0', count), culture));
						break;
					case 's':
						result.Append(value.Seconds.ToString(new string('0', count), culture));
						break;
					case 'f':
						long fraction = value.Ticks % TimeSpan.TicksPerSecond;
						result.Append(fraction.ToString("0000000", culture).Substring(0, Math.Min(count, 7)));
						break;
					default:
						result.Append(c, count);
						break;
				}
				i += count;
			}
			return result.ToString();
		}
	}
}
