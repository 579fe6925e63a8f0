/*
 * Lets the designer write ImageBorder values into generated code, and lets a property grid expand
 * them. ConvertTo reads the value's Type property through reflection and describes a call to the
 * ImageBorder(ImageBorderType) constructor. GetProperties returns the value's own properties.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;

namespace ChartFX.WinForms.Adornments {
	internal class ImageBorderConverter : TypeConverter {
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) {
			return (destinationType == typeof(InstanceDescriptor)) || base.CanConvertTo(context, destinationType);
		}

		public override object ConvertTo(ITypeDescriptorContext context,
			CultureInfo culture,
			object value,
			Type destinationType) {
			if (destinationType == typeof(InstanceDescriptor)) {
				object key = value.GetType().GetProperty("Type").GetValue(value, null);

				ConstructorInfo elementInfo = typeof(ImageBorder).GetConstructor(new Type[] { typeof(ImageBorderType) });
				object[] elementArgs = new object[] { key };
				// Passing false marks the descriptor as incomplete, so the serializer also writes
				// the remaining properties after the constructor call.
				return new InstanceDescriptor(elementInfo, elementArgs, false);
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attribs) {
			return TypeDescriptor.GetProperties(value, attribs);
		}

		public override Boolean GetPropertiesSupported(ITypeDescriptorContext context) {
			return true;
		}
	}
}
