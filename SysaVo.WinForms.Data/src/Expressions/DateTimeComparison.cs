/*
 * Provides Boolean comparisons of two DateTime operands, plus an operation that truncates a
 * DateTime to its date, for the expression trees used on data rows. Each operation either compares
 * a date field with a fixed value or combines two operand expressions, and it names itself through
 * ID. It evaluates by reading both operands from the same row and then applying the matching
 * DateTime operator.
 */
using System;

namespace SysaVo.WinForms.Data.Expressions
{
    /// <summary>
    /// Exact comparison of the two instants.
    /// </summary>
    public sealed class DateTimeEqual : BinaryOperation<bool, DateTime>
    {
        public DateTimeEqual() { }
        /// <summary>
        /// Compares a date field with a constant value; use the operand overload to compare two
        /// computed values.
        /// </summary>
        public DateTimeEqual(DateTimeDataField field, DateTime value) : base(field, value) { }
        public DateTimeEqual(IOperand<DateTime> leftHandOperand, IOperand<DateTime> rightHandOperand) : base(leftHandOperand, rightHandOperand) { }

        public override string ID
        {
            // ID returns a name inherited from the base type, and each class here returns a
            // different one.
            get { return Equal; }
        }

        public override bool GetTypedValue(object dataRow)
        {
            // Both operands are read from the same row. The DateTime == operator compares ticks
            // only, so a UTC value and a local value with equal ticks count as equal even though
            // they name different instants.
            DateTime left = LeftHandOperand.GetTypedValue(dataRow);
            DateTime right = RightHandOperand.GetTypedValue(dataRow);
            return left == right;
        }
    }

    public sealed class DateTimeNotEqual : BinaryOperation<bool, DateTime>
    {
        public DateTimeNotEqual() { }
        public DateTimeNotEqual(DateTimeDataField field, DateTime value) : base(field, value) { }
        public DateTimeNotEqual(IOperand<DateTime> leftHandOperand, IOperand<DateTime> rightHandOperand) : base(leftHandOperand, rightHandOperand) { }

        public override string ID
        {
            get { return NotEqual; }
        }

        public override bool GetTypedValue(object dataRow)
        {
            DateTime left = LeftHandOperand.GetTypedValue(dataRow);
            DateTime right = RightHandOperand.GetTypedValue(dataRow);
            // This is the exact negation of DateTimeEqual: any tick difference, even a single one,
            // makes it true.
            return left != right;
        }
    }

    public sealed class DateTimeGreaterThan : BinaryOperation<bool, DateTime>
    {
        public DateTimeGreaterThan() { }
        public DateTimeGreaterThan(DateTimeDataField field, DateTime value) : base(field, value) { }
        public DateTimeGreaterThan(IOperand<DateTime> leftHandOperand, IOperand<DateTime> rightHandOperand) : base(leftHandOperand, rightHandOperand) { }

        public override string ID
        {
            get { return GreaterThan; }
        }

        public override bool GetTypedValue(object dataRow)
        {
            DateTime left = LeftHandOperand.GetTypedValue(dataRow);
            DateTime right = RightHandOperand.GetTypedValue(dataRow);
            // Later in time means more ticks. Kind is again ignored, so mixed UTC and local values
            // compare by clock reading, not by instant.
            return left > right;
        }
    }

    public sealed class DateTimeLessThan : BinaryOperation<bool, DateTime>
    {
        public DateTimeLessThan() { }
        public DateTimeLessThan(DateTimeDataField field, DateTime value) : base(field, value) { }
        public DateTimeLessThan(IOperand<DateTime> leftHandOperand, IOperand<DateTime> rightHandOperand) : base(leftHandOperand, rightHandOperand) { }

        public override string ID
        {
            get { return LessThan; }
        }

        public override bool GetTypedValue(object dataRow)
        {
            DateTime left = LeftHandOperand.GetTypedValue(dataRow);
            DateTime right = RightHandOperand.GetTypedValue(dataRow);
            // Strictly earlier: equal values give false, as with GreaterThan.
            return left < right;
        }
    }

    public sealed class DateTimeGreaterThanEqual : BinaryOperation<bool, DateTime>
    {
        public DateTimeGreaterThanEqual() { }
        public DateTimeGreaterThanEqual(DateTimeDataField field, DateTime value) : base(field, value) { }
        public DateTimeGreaterThanEqual(IOperand<DateTime> leftHandOperand, IOperand<DateTime> rightHandOperand) : base(leftHandOperand, rightHandOperand) { }

        public override string ID
        {
            get { return GreaterThanEqual; }
        }

        public override bool GetTypedValue(object dataRow)
        {
            DateTime left = LeftHandOperand.GetTypedValue(dataRow);
            DateTime right = RightHandOperand.GetTypedValue(dataRow);
            // Inclusive: equal values give true, so with a constant right side this keeps rows
            // from that moment on.
            return left >= right;
        }
    }

    public sealed class DateTimeLessThanEqual : BinaryOperation<bool, DateTime>
    {
        public DateTimeLessThanEqual() { }
        public DateTimeLessThanEqual(DateTimeDataField field, DateTime value) : base(field, value) { }
        public DateTimeLessThanEqual(IOperand<DateTime> leftHandOperand, IOperand<DateTime> rightHandOperand) : base(leftHandOperand, rightHandOperand) { }

        public override string ID
        {
            get { return LessThanEqual; }
        }

        public override bool GetTypedValue(object dataRow)
        {
            DateTime left = LeftHandOperand.GetTypedValue(dataRow);
            DateTime right = RightHandOperand.GetTypedValue(dataRow);
            // Inclusive: 2020-05-06 00:00 <= 2020-05-06 00:00 is true, but a filter with that
            // constant drops the rest of that day, such as 2020-05-06 09:00.
            return left <= right;
        }
    }

    /// <summary>
    /// True when both values fall on the same calendar day, whatever their times.
    /// </summary>
    public sealed class DateTimeSameDay : BinaryOperation<bool, DateTime>
    {
        public DateTimeSameDay() { }
        public DateTimeSameDay(DateTimeDataField field, DateTime value) : base(field, value) { }
        public DateTimeSameDay(IOperand<DateTime> leftHandOperand, IOperand<DateTime> rightHandOperand) : base(leftHandOperand, rightHandOperand) { }

        public override string ID
        {
            get { return SameDay; }
        }

        public override bool GetTypedValue(object dataRow)
        {
            DateTime left = LeftHandOperand.GetTypedValue(dataRow);
            DateTime right = RightHandOperand.GetTypedValue(dataRow);
            // Date drops the time of day, so 2020-05-06 23:59 and 2020-05-06 00:01 match, while
            // 23:59 and 00:01 of the next day do not.
            return left.Date == right.Date;
        }
    }

    /// <summary>
    /// Keeps only the date part: 2020-05-06 14:30 becomes 2020-05-06 00:00.
    /// </summary>
    public sealed class DateOfDateTime : UnaryOperation<DateTime, DateTime>
    {
        public DateOfDateTime() { }
        public DateOfDateTime(DateTimeDataField field) : base(field) { }
        public DateOfDateTime(IOperand<DateTime> operand) : base(operand) { }

        public override DateTime GetTypedValue(object dataRow)
        {
            // The result keeps the operand's Kind; only the time of day is zeroed.
            return this.Operand.GetTypedValue(dataRow).Date;
        }

        public override string ID
        {
            // The name is qualified with OperationBase because inside this class the bare name
            // would refer to the class itself, not the ID constant.
            get { return OperationBase.DateOfDateTime; }
        }
    }
}
