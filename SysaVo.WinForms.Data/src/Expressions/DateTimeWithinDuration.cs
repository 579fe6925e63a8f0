/*
 * Binary predicates that are true when two DateTime values lie within a fixed distance of each
 * other: 15 minutes, 30 minutes, 1 hour or 12 hours. Each evaluates both operands for the row,
 * subtracts them and compares the absolute total against the bound inclusively, so operand order
 * does not matter. The field-and-value constructors pair a data field with a fixed DateTime; the
 * other constructors take any two DateTime operands.
 */
using System;

namespace SysaVo.WinForms.Data.Expressions
{
    public sealed class DateTimeWithin15Minutes : BinaryOperation<bool, DateTime>
    {
        public DateTimeWithin15Minutes() { }
        public DateTimeWithin15Minutes(DateTimeDataField field, DateTime value) : base(field, value) { }
        public DateTimeWithin15Minutes(IOperand<DateTime> leftHandOperand, IOperand<DateTime> rightHandOperand) : base(leftHandOperand, rightHandOperand) { }

        public override string ID
        {
            get { return Within15Minutes; }
        }
        public override bool GetTypedValue(object dataRow)
        {
            // With a leaf operand a missing value arrives as default(DateTime), DateTime.MinValue,
            // so one missing side is almost never within range, while two missing sides differ by
            // zero and test true.
            DateTime left = LeftHandOperand.GetTypedValue(dataRow);
            DateTime right = RightHandOperand.GetTypedValue(dataRow);
            // Example: 10:00 and 10:15 differ by exactly 15 minutes and pass; 10:15:01 gives 15.02
            // minutes and fails. Math.Abs makes 10:15 against 10:00 the same as 10:00 against
            // 10:15.
            return (Math.Abs(right.Subtract(left).TotalMinutes) <= 15);
        }
    }

    public sealed class DateTimeWithin30Minutes : BinaryOperation<bool, DateTime>
    {
        public DateTimeWithin30Minutes() { }
        public DateTimeWithin30Minutes(DateTimeDataField field, DateTime value) : base(field, value) { }
        public DateTimeWithin30Minutes(IOperand<DateTime> leftHandOperand, IOperand<DateTime> rightHandOperand) : base(leftHandOperand, rightHandOperand) { }

        public override string ID
        {
            get { return Within30Minutes; }
        }
        public override bool GetTypedValue(object dataRow)
        {
            DateTime left = this.LeftHandOperand.GetTypedValue(dataRow);
            DateTime right = this.RightHandOperand.GetTypedValue(dataRow);
            // Same test as the 15-minute version with the bound doubled; 10:00 against 09:30
            // passes.
            return (Math.Abs(right.Subtract(left).TotalMinutes) <= 30);
        }
    }

    public sealed class DateTimeWithin1Hour : BinaryOperation<bool, DateTime>
    {
        public DateTimeWithin1Hour() { }
        public DateTimeWithin1Hour(DateTimeDataField field, DateTime value) : base(field, value) { }
        public DateTimeWithin1Hour(IOperand<DateTime> leftHandOperand, IOperand<DateTime> rightHandOperand) : base(leftHandOperand, rightHandOperand) { }

        public override string ID
        {
            get { return Within1Hour; }
        }
        public override bool GetTypedValue(object dataRow)
        {
            DateTime left = this.LeftHandOperand.GetTypedValue(dataRow);
            DateTime right = this.RightHandOperand.GetTypedValue(dataRow);
            // TotalHours is fractional, so this is an inclusive 60-minute window: 61 minutes gives
            // about 1.017 hours and fails.
            return (Math.Abs(right.Subtract(left).TotalHours) <= 1);
        }
    }

    public sealed class DateTimeWithin12Hours : BinaryOperation<bool, DateTime>
    {
        public DateTimeWithin12Hours() { }
        public DateTimeWithin12Hours(DateTimeDataField field, DateTime value) : base(field, value) { }
        public DateTimeWithin12Hours(IOperand<DateTime> leftHandOperand, IOperand<DateTime> rightHandOperand) : base(leftHandOperand, rightHandOperand) { }

        public override string ID
        {
            get { return Within12Hours; }
        }
        public override bool GetTypedValue(object dataRow)
        {
            DateTime left = this.LeftHandOperand.GetTypedValue(dataRow);
            DateTime right = this.RightHandOperand.GetTypedValue(dataRow);
            // Example: 08:00 and 20:00 on the same day differ by exactly 12 hours and pass.
            return (Math.Abs(right.Subtract(left).TotalHours) <= 12);
        }
    }
}
