using System;

namespace SysaVo.WinForms.Internal
{
    /// <summary>
    /// Represents the event arguments for a change in a property value within a designer descriptor.
    /// </summary>
    public abstract class PropertyManagerChangeEventArgs : EventArgs
    {	    
        /// <summary>
        /// Value of the property that has changed.
        /// </summary>
        /// <value>The value.</value>
        public abstract object Value
        {
            // Derived classes supply this untyped view so handlers can read the new value without
            // knowing its type parameter.
            get;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyManagerChangeEventArgs"/> class.
        /// </summary>
        /// <param name="propertyIndex">Index of the property.</param>
        /// <param name="propertyName">Name of the property.</param>
        public PropertyManagerChangeEventArgs(int propertyIndex, string propertyName)
        {
            // Both values are fixed once here; the private setters keep the arguments unchanged
            // after construction.
            this.PropertyIndex = propertyIndex;
            this.PropertyName = propertyName;
        }

        private string propertyNameValue;
        /// <summary>
        /// Gets the name of the property.
        /// </summary>
        /// <value>The name of the property.</value>
        public string PropertyName
        {
            get { return propertyNameValue; }
            private set { propertyNameValue = value; }
        }

        /// <summary>
        /// No check is made on the index, so negative or out-of-range values pass through as given.
        /// </summary>
        private int propertyIndexValue;
        /// <summary>
        /// Gets the index of the property.
        /// </summary>
        /// <value>The index of the property.</value>
        public int PropertyIndex
        {
            get { return propertyIndexValue; }
            private set { propertyIndexValue = value; }
        }
    }
}
