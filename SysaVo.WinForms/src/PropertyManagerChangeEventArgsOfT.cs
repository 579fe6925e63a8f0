using System;

namespace SysaVo.WinForms.Internal
{
    /// <summary>
    /// Represents the event arguments for a change in a property value within a designer descriptor.
    /// </summary>
    public class PropertyManagerChangeEventArgs<T> : PropertyManagerChangeEventArgs
    {
        /// <summary>
        /// New value of the property that has changed.
        /// </summary>
        /// <value>The new value.</value>
        public T NewValue
        {
            // Set only in the constructor, so a handler always sees the value the event was raised
            // with.
            get { return newValueStore; }
            private set { newValueStore = value; }
        }
      
        /// <summary>
        /// Value of the property that has changed.
        /// </summary>
        /// <value>The value.</value>
        public override object Value
        {
            get
            {
                // A value-type T is boxed on every read of this property.
                return NewValue; 
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyManagerChangeEventArgs"/> class.
        /// </summary>
        /// <param name="propertyIndex">Index of the property.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="newValue">The new value.</param>
        public PropertyManagerChangeEventArgs(int propertyIndex, string propertyName, T newValue)
            : base(propertyIndex, propertyName)
        {
            // Null is stored as given for reference types; no check is made on the new value.
            NewValue = newValue;
        }

        private T newValueStore;
    }
}
