namespace SysaVo.WinForms.Data {
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Reflection;
    using System.ComponentModel.Design.Serialization;
    using SysaVo.WinForms.Internal;
    using SysaVo.WinForms.Data.Internal;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Provides your data field customer with a way to get the design time name of the data field from 
    /// similarly named ID property in the data field to allow you to use the design time name in the code 
    /// to reference it in the data package directory
    /// </summary>
	[ComVisible(false)]
    public class DataFieldReferenceConverter : ReferenceConverter {

		/// <summary>
		/// Creates a new data field reference from a data field type
		/// </summary>
		/// <param name="type"></param>
        public DataFieldReferenceConverter(Type type) : base(type) {}

        // Override CanConvertTo method to specify that the converter can convert the component 
        // to the data string type and code DOM type.
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // String is what the property grid shows, which is the field ID.
            if (destinationType == typeof(string)) {
                return true;
            }
            // InstanceDescriptor is what designer serialization uses to write the field into
            // generated code.
            if (destinationType == typeof(InstanceDescriptor)) {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        // Override ConvertTo method to convert the data field class type 
        // instance to the data string type.
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            // A null value gives null for every destination type, before any cast is attempted.
            if (value == null) {
                return null;
            }

            if (destinationType == typeof(string)) {
                // A value that is not a DataField throws InvalidCastException here.
                return ((DataField)value).ID;
            }

            if (destinationType == typeof(InstanceDescriptor))
            {
                DataField color = (DataField)value;
                // Whatever the concrete field type, the generated code builds a ReferenceDataField
                // from the ID alone. No other state of the field is written by this converter.
                ConstructorInfo ci = typeof(ReferenceDataField).GetConstructor(new Type[] { typeof(string) });
                InstanceDescriptor id = new InstanceDescriptor(ci, new object[] { color.ID });
                return id;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        // Override CanConvertFrom method to specify that the converter can convert a string
        // into a design time data field reference
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        // Override the ConvertFrom method
        // Convert from a string to a design-time data field reference
        public override object ConvertFrom(ITypeDescriptorContext context,
            CultureInfo culture, object value)
        {
            string svalue = value as string;
            // Non-string values, including null, go to the base converter.
            if (svalue != null)
            {
                if (context != null)
                {
                    // Get the component instance from the context.
                    IDataFieldContainer container = context.Instance as IDataFieldContainer;
                    if (container != null)
                    {
                        // When a container is present, whatever Find returns is the result. The
                        // ReferenceDataField fallback below is not used in that case.
                        return container.DataFields.Find(svalue);
                    }
                }

                // If there is no component instance in the context we just return a "dummy" field reference.
                return new ReferenceDataField(svalue);
            }
            return base.ConvertFrom(context, culture, value);
        }

        // Gets a collection of components used to populate the drop-down menu for 
        // values that are valid for the type for the "ID string" values.
        public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            IDataFieldContainer container = context.Instance as IDataFieldContainer;
            if (container == null)
            {
                // Without a container there is no field list to offer, so the base behaviour
                // applies.
                return base.GetStandardValues(context);
            }
            return new System.ComponentModel.TypeConverter.StandardValuesCollection(container.DataFields);
        }

        // Indicates whether only the specified data fields are used to populate the
        // drop-down list. Only the values in the collection returned by GetStandardValues.
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            // Returning true makes the list exclusive, so the grid offers only the listed fields
            // and no free-typed ID.
            return true;
        }
    }

	/// <summary>
	/// Allows the designer to write a data field as a call to its constructor taking the field's type.
	/// </summary>
	[ComVisible(false)]
    public class AbstractDataFieldInstanceConverter : InstanceDescriptorConverter {
		/// <summary>
		/// Creates a new data instance converter
		/// </summary>
        public AbstractDataFieldInstanceConverter() { }

        // Overrides the ConvertTo method of TypeConverter.
        public override object ConvertTo(ITypeDescriptorContext context,
            CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor))
            {
                // A value that is not a DataField throws InvalidCastException before the
                // constructor lookup.
                DataField df = (DataField)value;

                // The lookup uses the runtime type, so each concrete field class needs a public
                // constructor taking a single System.Type.
                ConstructorInfo ci = value.GetType().GetConstructor(new Type[] { typeof(System.Type) });
                // Passing false marks the descriptor incomplete, so the serializer also writes the
                // field's remaining properties after this constructor call.
                return new InstanceDescriptor(ci, new object[] { df.Type }, false);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
