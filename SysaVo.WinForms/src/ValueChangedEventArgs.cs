namespace SysaVo.WinForms.Internal
{
    using System;

    /// <summary>
    /// Provides data for PropertyChanged events.
    /// </summary>
    public class ValueChangedEventArgs<T> : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the ValueChangedEventArgs class.
        /// </summary>
        /// <param name="oldValue">Old value.</param>
        /// <param name="newValue">New value.</param>
        public ValueChangedEventArgs(T oldValue, T newValue)
        {   
            // Both values are fixed at construction; the properties are read-only.
            this.oldValue = oldValue;
            // For example, a change from 3 to 5 gives OldValue 3 and NewValue 5; equal values are
            // not rejected here.
            this.newValue = newValue;
        }

        private T oldValue;
        /// <summary>
        /// Represents old value
        /// </summary>
        public T OldValue
        {
            get { return oldValue; }
        }

        private T newValue;
        /// <summary>
        /// Represents new value
        /// </summary>
        public T NewValue
        {
            get { return newValue; }
        }
    }
}
