/*
 * Six comparisons of two TimeSpan operands: equal, not equal, greater, less, greater or equal,
 * less or equal. Each evaluates its left and right operands for the row with GetTypedValue and
 * then compares them by tick count through TimeSpan.Equals or TimeSpan.CompareTo. The
 * field-and-value constructors pair a TimeSpan data field with a fixed duration, and the
 * two-operand constructors accept any TimeSpan operands. Because a leaf operand turns a missing
 * value into default(TimeSpan), a null field behaves like TimeSpan.Zero here: it equals a zero
 * duration and counts as smaller than any positive one.
 */
using System;

namespace SysaVo.WinForms.Data.Expressions
{
    public sealed class TimeSpanEqual : BinaryOperation<bool, TimeSpan>
    {
        public TimeSpanEqual() { }
        public TimeSpanEqual(TimeSpanDataField field, TimeSpan value) : base(field, value) { }
        public TimeSpanEqual(IOperand<TimeSpan> leftHandOperand, IOperand<TimeSpan> rightHandOperand) : base(leftHandOperand, rightHandOperand) { }

        public override string ID
        {
            get { return Equal; }
        }
        public override bool GetTypedValue(object dataRow)
        {
            TimeSpan left = LeftHandOperand.GetTypedValue(dataRow);
            TimeSpan right = RightHandOperand.GetTypedValue(dataRow);
            // Equality is by tick count, so 90 minutes equals 1.5 hours however each value was
            // built.
            return left.Equals(right);
        }
    }

    public sealed class TimeSpanNotEqual : BinaryOperation<bool, TimeSpan>
    {
        public TimeSpanNotEqual() { }
        public TimeSpanNotEqual(TimeSpanDataField field, TimeSpan value) : base(field, value) { }
        public TimeSpanNotEqual(IOperand<TimeSpan> leftHandOperand, IOperand<TimeSpan> rightHandOperand) : base(leftHandOperand, rightHandOperand) { }

        public override string ID
        {
            get { return NotEqual; }
        }
        public override bool GetTypedValue(object dataRow)
        {
            TimeSpan left = LeftHandOperand.GetTypedValue(dataRow);
            TimeSpan right = RightHandOperand.GetTypedValue(dataRow);
            // True for any difference in ticks, down to a single tick.
            return !left.Equals(right);
        }
    }

    public sealed class TimeSpanGreaterThan : BinaryOperation<bool, TimeSpan>
    {
        public TimeSpanGreaterThan() { }
        public TimeSpanGreaterThan(TimeSpanDataField field, TimeSpan value) : base(field, value) { }
        public TimeSpanGreaterThan(IOperand<TimeSpan> leftHandOperand, IOperand<TimeSpan> rightHandOperand) : base(leftHandOperand, rightHandOperand) { }

        public override string ID
        {
            get { return GreaterThan; }
        }
        public override bool GetTypedValue(object dataRow)
        {
            TimeSpan left = LeftHandOperand.GetTypedValue(dataRow);
            TimeSpan right = RightHandOperand.GetTypedValue(dataRow);
            // CompareTo returns a positive number when left is longer: left 2 hours and right 1
            // hour gives true, and equal durations give false.
            return left.CompareTo(right) > 0;
        }
    }

    public sealed class TimeSpanLessThan : BinaryOperation<bool, TimeSpan>
    {
        public TimeSpanLessThan() { }
        public TimeSpanLessThan(TimeSpanDataField field, TimeSpan value) : base(field, value) { }
        public TimeSpanLessThan(IOperand<TimeSpan> leftHandOperand, IOperand<TimeSpan> rightHandOperand) : base(leftHandOperand, rightHandOperand) { }

        public override string ID
        {
            get { return LessThan; }
        }
        public override bool GetTypedValue(object dataRow)
        {
            TimeSpan left = LeftHandOperand.GetTypedValue(dataRow);
            TimeSpan right = RightHandOperand.GetTypedValue(dataRow);
            // Negative durations sort below zero, so minus 5 minutes is less than zero.
            return left.CompareTo(right) < 0;
        }
    }

    public sealed class TimeSpanGreaterThanEqual : BinaryOperation<bool, TimeSpan>
    {
        public TimeSpanGreaterThanEqual() { }
        public TimeSpanGreaterThanEqual(TimeSpanDataField field, TimeSpan value) : base(field, value) { }
        public TimeSpanGreaterThanEqual(IOperand<TimeSpan> leftHandOperand, IOperand<TimeSpan> rightHandOperand) : base(leftHandOperand, rightHandOperand) { }

        public override string ID
        {
            get { return GreaterThanEqual; }
        }
        public override bool GetTypedValue(object dataRow)
        {
            TimeSpan left = LeftHandOperand.GetTypedValue(dataRow);
            TimeSpan right = RightHandOperand.GetTypedValue(dataRow);
            // Equal durations pass: 1 hour against 60 minutes gives true.
            return left.CompareTo(right) >= 0;
        }
    }

    public sealed class TimeSpanLessThanEqual : BinaryOperation<bool, TimeSpan>
    {
        public TimeSpanLessThanEqual() { }
        public TimeSpanLessThanEqual(TimeSpanDataField field, TimeSpan value) : base(field, value) { }
        public TimeSpanLessThanEqual(IOperand<TimeSpan> leftHandOperand, IOperand<TimeSpan> rightHandOperand) : base(leftHandOperand, rightHandOperand) { }

        public override string ID
        {
            get { return LessThanEqual; }
        }
        public override bool GetTypedValue(object dataRow)
        {
            TimeSpan left = LeftHandOperand.GetTypedValue(dataRow);
            TimeSpan right = RightHandOperand.GetTypedValue(dataRow);
            // The inclusive counterpart of TimeSpanLessThan; equal durations also give true.
            return left.CompareTo(right) <= 0;
        }
    }
}
