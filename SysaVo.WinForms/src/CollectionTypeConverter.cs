/*
 * Shows a collection in a property grid as a one-line summary, and lets it expand into one child
 * row per element. ConvertTo builds the summary from the collection's count. GetProperties wraps
 * each element in a ListItemPropertyDescriptor that records its position. GetPropertiesSupported
 * reads the current value through the context, so the expand button appears only for a non-empty
 * collection. Each method treats the value as an ICollection.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

namespace SysaVo.WinForms.Internal
{
    /// <summary>
    /// A type converter for collection types that exposes child items as child properties within the PropertyGrid
    /// </summary>
    public class CollectionTypeConverter : ExpandableObjectConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                if (value != null)
                {
                    // The cast throws if the value is not an ICollection, so this converter only
                    // fits collection-typed properties.
                    int count = ((System.Collections.ICollection)value).Count;

                    // The count picks the suffix: 0 gives "(Empty)", 1 gives "(1 Item)", and 12
                    // gives "(12 Items)", with the number formatted in the current culture.
                    return string.Format(
                        "{0} ({1})",
                        value.ToString(),
                        count == 0 ? "Empty" : (count == 1 ? "1 Item" : count.ToString(System.Globalization.CultureInfo.CurrentCulture) + " Items"));
                }

                return "[NULL]";
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            List<PropertyDescriptor> descriptors = new List<PropertyDescriptor>();

            int itemIndex = 0;
            // Indexes follow enumeration order, which for a list is the slot order that
            // ListItemPropertyDescriptor.SetValue writes back to.
            foreach (object item in ((System.Collections.ICollection)value))
            {
                descriptors.Add(new ListItemPropertyDescriptor(item, itemIndex));
                itemIndex++;
            }

            return new PropertyDescriptorCollection(descriptors.ToArray());
        }

        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            // This overload gets no value argument, so the collection has to be fetched from the
            // context's instance and descriptor.
            if (context == null || context.Instance == null || context.PropertyDescriptor == null)
            {
                return false;
            }

            try
            {
                object value = context.PropertyDescriptor.GetValue(context.Instance);
                if (value != null)
                {
                    System.Collections.ICollection collection = (System.Collections.ICollection)value;
                    return collection.Count > 0;
                }
            }
            catch (Exception)
            {
                // If reading or casting the value fails, the row is simply not expandable, and the
                // exception does not reach the grid.
                return false;
            }

            return false;
        }
    }
}
