/*
 * Null tests for DateTime and TimeSpan operands. They call the untyped Operand.GetValue rather
 * than GetTypedValue because the typed path turns a missing value into default(T), which for these
 * value types is never null; for a leaf operand GetValue returns null when there is no value or
 * the field holds null or DBNull.
 */
using System;

namespace SysaVo.WinForms.Data.Expressions
{
    public sealed class DateTimeIsNull : UnaryOperation<bool, DateTime>
    {
        public DateTimeIsNull() { }
        public DateTimeIsNull(IOperand<DateTime> operand)
            : base(operand) { }

        public override string ID
        {
            get
            {
                return IsNull;
            }
        }
        public override bool GetTypedValue(object dataRow)
        {
            // Null here means the operand produced no value for this row, not that the date equals
            // DateTime.MinValue.
            return Operand.GetValue(dataRow) == null;
        }
    }

    public sealed class TimeSpanIsNull : UnaryOperation<bool, TimeSpan>
    {
        public TimeSpanIsNull() { }
        public TimeSpanIsNull(IOperand<TimeSpan> operand)
            : base(operand) { }

        public override string ID
        {
            get
            {
                return IsNull;
            }
        }
        public override bool GetTypedValue(object dataRow)
        {
            // A TimeSpan of zero is still a value, so it yields false.
            return Operand.GetValue(dataRow) == null;
        }
    }

    public sealed class TimeSpanIsNotNull : UnaryOperation<bool, TimeSpan>
    {
        public TimeSpanIsNotNull() { }
        public TimeSpanIsNotNull(IOperand<TimeSpan> operand) : base(operand) { }

        public override string ID
        {
            get { return IsNotNull; }
        }
        public override bool GetTypedValue(object dataRow)
        {
            // Exactly the negation of TimeSpanIsNull for the same operand and row.
            return Operand.GetValue(dataRow) != null;
        }
    }

    public sealed class DateTimeIsNotNull : UnaryOperation<bool, DateTime>
    {
        public DateTimeIsNotNull() { }
        /// <summary>
        /// Unlike DateTimeIsNull, this class can also be built directly from a DateTimeDataField.
        /// </summary>
        public DateTimeIsNotNull(DateTimeDataField field) : base(field) { }
        public DateTimeIsNotNull(IOperand<DateTime> operand)
            : base(operand) { }

        public override string ID
        {
            get
            {
                return IsNotNull;
            }
        }
        public override bool GetTypedValue(object dataRow)
        {
            return Operand.GetValue(dataRow) != null;
        }
    }
}
