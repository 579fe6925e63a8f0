namespace SysaVo.WinForms.Data.Expressions
{
    using System;

    /// <summary>
    /// Represents a condition for a boolean data field.
    /// </summary>
    public class BooleanCondition : Condition<bool>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BooleanCondition"/> class.
        /// </summary>
        public BooleanCondition()
        {
        }
    }

    /// <summary>
    /// Represents a condition for a numeric data field.
    /// </summary>
    public class NumericCondition : Condition<double>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NumericCondition"/> class.
        /// </summary>
        public NumericCondition()
        {
        }
    }

    /// <summary>
    /// Represents a condition for a string data field.
    /// </summary>
    public class StringCondition : Condition<string>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StringCondition"/> class.
        /// </summary>
        public StringCondition()
        {
        }
    }

    /// <summary>
    /// Represents a condition for a date data field.
    /// </summary>
    public class DateTimeCondition : Condition<DateTime>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DateTimeCondition"/> class.
        /// </summary>
        public DateTimeCondition()
        {
        }
    }

    /// <summary>
    /// Represents a condition for a time span data field.
    /// </summary>
    public class TimeSpanCondition : Condition<TimeSpan>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TimeSpanCondition"/> class.
        /// </summary>
        public TimeSpanCondition()
        {
        }
    }
}
