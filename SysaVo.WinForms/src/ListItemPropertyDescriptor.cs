/*
 * Describes one collection element as a grid property whose value is the element itself, shown as
 * "[index]". The constructor subscribes to change notifications on every property of the element.
 * A nested edit then raises this descriptor's ValueChanged and sets the flag that
 * ShouldSerializeValue reports. SetValue writes a replacement into the parent list slot and moves
 * the subscriptions from the old element to the new one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections;
using System.Globalization;

namespace SysaVo.WinForms.Internal
{
    /// <summary>
    /// Property descriptor for collection member types.
    /// </summary>
    public class ListItemPropertyDescriptor : PropertyDescriptor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ListItemPropertyDescriptor"/> class.
        /// </summary>
        /// <param name="item">The item the descriptor will describe.</param>
        /// <param name="index">The index within the parent collection.</param>
        public ListItemPropertyDescriptor(object item, int index)
            : base(item.ToString(), null)
        {
            // The index must match the element's slot in the parent list, because SetValue writes
            // back through it.
            this.index = index;
            this.instance = item;

            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(this.instance);
            foreach (PropertyDescriptor property in properties)
            {
                property.AddValueChanged(this.instance, InstancePropertyChangedHandler);
            }
        }

        public override object GetValue(object component)
        {
            // The component argument is ignored; the held element is returned.
            return this.instance;
        }

        private void InstancePropertyChangedHandler(object sender, EventArgs e)
        {
            this.OnValueChanged(this.instance, EventArgs.Empty);
            // Once set, the flag is not cleared anywhere in this class.
            this.hasChanges = true;            
        }

        public override bool ShouldSerializeValue(object component)
        {
            return this.hasChanges;
        }

        public override string DisplayName
        {
            get	
            {
                // For index 2 the grid shows "[2]" instead of the element's ToString name passed
                // to the base constructor.
                return string.Format(CultureInfo.CurrentCulture, "[{0}]", this.index);
            }
        }

        public override Type PropertyType
        {
            get 
            {
                // The type comes from the current element, so it can change after SetValue.
                return this.instance.GetType();
            }
        }

        public override void SetValue(object component, object value)
        {
            // The parent collection slot is replaced and the change handlers move to the new item.
            IList list = component as IList;
            if (list != null)
            {
                // If the component is not an IList, only the element held by this descriptor
                // changes.
                list[this.index] = value;
            }

            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(this.instance))
            {
                // Handlers are removed from the old element before it is replaced, so that it
                // stops raising this descriptor's ValueChanged.
                property.RemoveValueChanged(this.instance, InstancePropertyChangedHandler);
            }

            this.instance = value;

            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(this.instance))
            {
                property.AddValueChanged(this.instance, InstancePropertyChangedHandler);
            }
        }

        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override Type ComponentType
        {
            get
            {
                return this.instance.GetType();
            }
        }

        public override bool IsReadOnly
        {
            get	
            {
                return false;
            }
        }

        public override TypeConverter Converter
        {
            get
            {
                // The converter is looked up from the element's runtime type, so the element's own
                // converter decides how it displays and expands.
                return TypeDescriptor.GetConverter(this.PropertyType);
            }
        }

        public override void ResetValue(object component)
        {
        }

        protected override void FillAttributes(IList attributeList)
        {
            base.FillAttributes(attributeList);

            // Marks the row so the grid refreshes the parent collection's row when this element
            // changes.
            attributeList.Add(new NotifyParentPropertyAttribute(true));
        }

        private bool hasChanges;
        private object instance;
        private int index;
    }
}
