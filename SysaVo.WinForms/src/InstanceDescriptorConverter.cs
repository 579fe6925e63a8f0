/*
 * Lets designer code serialization recreate an object by calling its public parameterless
 * constructor, while ExpandableObjectConverter still lets the object expand in the property grid.
 * CanConvertTo reports InstanceDescriptor as a supported target, and that is what leads the
 * serializer to call ConvertTo for it.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.ComponentModel.Design.Serialization;

namespace SysaVo.WinForms.Internal
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class InstanceDescriptorConverter : ExpandableObjectConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor))
            {
                return true;
            }

            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor))
            {
                ConstructorInfo ci = value.GetType().GetConstructor(Type.EmptyTypes);
                // There are no constructor arguments, and isComplete is false, so the serializer
                // goes on to write the object's properties after constructing it.
                return new InstanceDescriptor(ci, null, false);                    
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
