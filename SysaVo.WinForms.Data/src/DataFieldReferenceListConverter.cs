using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using SysaVo.WinForms.Data.Internal;
using SysaVo.WinForms.Internal;

namespace SysaVo.WinForms.Data {
    /// <summary>
    /// Default actual type converter for the type <see cref="SysaVo.WinForms.Data.DataFieldCollection"/>.
    /// </summary>
    [ComVisible(false)]
    public class DataFieldReferenceListConverter : ReferenceConverter {

        /// <summary>
        /// Initializes a new instance of the <see cref="DataFieldReferenceListConverter"/> class.
        /// </summary>
        public DataFieldReferenceListConverter(Type type) : base(type) {
        }

        /// <summary>
        /// Returns whether this converter can convert the object to the specified type, using the specified context.
        /// </summary>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) {
            if (destinationType == typeof(string))
                return true;
            if (destinationType == typeof(InstanceDescriptor))
                return true;
            return base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// Converts the given object to another type. The most common types to convert 
        /// are to and from a string object. The default implementation will make a call
        /// to ToString on the object if the object is valid and if the destination
        /// type is string. If this cannot convert to the desitnation type, this will
        /// throw a NotSupportedException.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) {
            if (value == null)
                return null;

            // to string
            if (destinationType == typeof(string)) {
                var sb = new StringBuilder();
                foreach (DataField field in (DataFieldCollection)value) {
                    sb.Append(field.ID);
                    sb.Append(',');
                }
                // Each ID is followed by a comma, so dropping the final one gives "a,b,c"; an
                // empty collection returns an empty string.
                if (sb.Length > 0)
                    --sb.Length;
                return sb.ToString();
            }

            // to code
            if (destinationType == typeof(InstanceDescriptor)) {
                var dfc = (DataFieldCollection)value;
                var fieldIds = new string[dfc.Count];
                for (int i = 0; i < fieldIds.Length; i++) {
                    fieldIds[i] = dfc[i].ID;
                }
                // The designer emits a call to the constructor that takes a string array, so the
                // saved code rebuilds the list from IDs alone. The descriptor relies on that
                // public constructor existing.
                var ctor = typeof(DataFieldCollection).GetConstructor(new[] { typeof(string[]) });
                // The array is wrapped in an object array so that it becomes the single
                // constructor argument rather than being spread as separate arguments.
                var id = new InstanceDescriptor(ctor, new[] { fieldIds });
                return id;
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Returns whether this converter can convert an object of the given type to the
        /// type of this converter, using the specified context.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
            if (sourceType == typeof(string))
                return true;
            return base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// Converts the given object to the type of this converter, using the specified 
        /// context and culture information.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
            var s = value as string;
            if (s != null) {
                var dfc = new DataFieldCollection();
                // The split keeps empty entries, so the IDs must match those written by ConvertTo,
                // which adds no spaces.
                var ids = s.Length == 0 ? new string[0] : s.Split(',');
                // With a host context, each ID is resolved against the host's own fields so the
                // collection holds the same field objects the host exposes.
                var container = context != null ? context.Instance as IDataFieldContainer : null;
                if (container != null) {
                    foreach (var id in ids) {
                        dfc.Add(container.DataFields.Find(id));
                    }
                }
                else {
                    // Without a host context there is no host to look fields up in, so each ID becomes
                    // a placeholder reference that holds only the ID.
                    foreach (var id in ids) {
                        dfc.Add(new ReferenceDataField(id));
                    }
                }
                return dfc;
            }
            return base.ConvertFrom(context, culture, value);
        }


        /// <summary>
        /// Gets a collection of standard values for the data type this validator is
        /// designed for.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.ComponentModel.TypeConverter.StandardValuesCollection"/>
        /// that holds a standard set of valid values, or null if the data type does 
        /// not support a standard set of values.
        /// </returns>
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {
            
            // Only hosts that expose their data fields can offer a list; any other instance gets
            // the base behaviour.
            var dfc = context.Instance as IDataFieldContainer;
            if (dfc == null)
                return base.GetStandardValues(context);

            var values = new List<DataFieldCollection>();
            foreach (DataField field in (ICollection)dfc.DataFields) {
                var single = new DataFieldCollection();
                single.Add(field);
                values.Add(single);
            }
            return new StandardValuesCollection(values);
        }

        /// <summary>
        /// Gets a value indicating whether the list of standard values returned from 
        /// <see cref="M:System.ComponentModel.TypeConverter.GetStandardValues"/> is an exclusive list of possible values, using the specified context.
        /// </summary>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) {
            // The grid offers only the host's fields and does not accept typed values outside that
            // list.
            return true;
        }
    }
}
