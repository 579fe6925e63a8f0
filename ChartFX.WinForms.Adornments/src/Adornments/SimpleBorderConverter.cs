/*
 * Lets the designer write SimpleBorder values into generated code, choosing between two
 * constructors. It reads the Type and Color properties through reflection. An empty color leads to
 * the one-argument constructor and any other color to the two-argument one. GetProperties lets a
 * property grid expand the value.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.ComponentModel.Design.Serialization;
using System.ComponentModel;
using System.Drawing;

namespace ChartFX.WinForms.Adornments {
	internal class SimpleBorderConverter : TypeConverter {
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) {
			return (destinationType == typeof(InstanceDescriptor)) || base.CanConvertTo(context, destinationType);
		}

		public override object ConvertTo(ITypeDescriptorContext context,
			CultureInfo culture,
			object value,
			Type destinationType) {
			if (destinationType == typeof(InstanceDescriptor)) {
				object key = value.GetType().GetProperty("Type").GetValue(value, null);
				Color color = (Color)(value.GetType().GetProperty("Color").GetValue(value, null));

				// Color.Empty means no color was set, so the shorter constructor is enough to
				// rebuild the value.
				if (color.IsEmpty) {
					ConstructorInfo elementInfo = typeof(SimpleBorder).GetConstructor(new Type[] { typeof(SimpleBorderType) });
					object[] elementArgs = new object[] { key };
					// This InstanceDescriptor overload marks the description as complete, so no
					// further property assignments are serialized.
					return new InstanceDescriptor(elementInfo, elementArgs);
				}
				else {
					ConstructorInfo elementInfo = typeof(SimpleBorder).GetConstructor(new Type[] { typeof(SimpleBorderType), typeof(Color) });
					object[] elementArgs = new object[] { key, color };
					return new InstanceDescriptor(elementInfo, elementArgs);
				}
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
