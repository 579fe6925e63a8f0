/*
 * Lets the designer write VectorBorder values into generated code. ConvertTo reads the value's
 * Template property through reflection and describes a call to VectorBorder(VectorBorderTemplate).
 * GetProperties exposes the value's properties to a property grid.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;

namespace ChartFX.WinForms.Adornments {
	internal class VectorBorderConverter : TypeConverter {
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) {
			return (destinationType == typeof(InstanceDescriptor)) || base.CanConvertTo(context, destinationType);
		}

		public override object ConvertTo(ITypeDescriptorContext context,
			CultureInfo culture,
			object value,
			Type destinationType) {
			
			if (destinationType == typeof(InstanceDescriptor)) {
				object key = value.GetType().GetProperty("Template").GetValue(value, null);
				
				ConstructorInfo elementInfo = typeof(VectorBorder).GetConstructor(new Type[] { typeof(VectorBorderTemplate) });
				object[] elementArgs = new object[] { key };
				// Marked incomplete, so the serializer writes the remaining properties after the
				// constructor call.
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
