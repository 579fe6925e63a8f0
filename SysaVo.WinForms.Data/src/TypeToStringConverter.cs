/*
 * Converts between a Type and its full-name string for property editing. ConvertTo writes
 * FullName, or an empty string for null. ConvertFrom reads a name back through Type.GetType.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace SysaVo.WinForms.Data
{
	/// <summary>
	/// Shows a field's data type by its full name and reads it back from that name.
	/// </summary>
	public class TypeToStringConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			string name = value as string;
			// An empty name gives back the null that ConvertTo writes as empty. Any other name
			// must resolve, since throwOnError is true and GetType throws.
			if (name != null)
				return name.Length == 0 ? null : Type.GetType(name, true);
			return base.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
				return value == null ? string.Empty : ((Type)value).FullName;
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
