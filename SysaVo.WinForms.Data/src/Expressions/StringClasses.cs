/*
 * Defines the string operations of the expression tree: six ordering and equality tests, prefix,
 * suffix and substring matches, and a null check. The comparison classes inherit IgnoreCase from
 * StringComparison and evaluate both operands against the same dataRow. Equality and ordering use
 * culture-sensitive string.Compare, which treats null as smaller than any string. The prefix,
 * suffix and substring tests return false whenever either side is null.
 */
namespace SysaVo.WinForms.Data.Expressions
{
    using System;
    using System.Globalization;

    #region StringComparison
    /// <summary>
    /// Two null operands are equal here, because string.Compare(null, null, ...) returns 0.
    /// </summary>
    public sealed class StringEqual : StringComparison
    {
        public StringEqual() { }

        public StringEqual(StringDataField field, string value)
            : base(field, value) { }

        public StringEqual(IOperand<string> leftHandOperand, IOperand<string> rightHandOperand)
            : base(leftHandOperand, rightHandOperand) { }

        public override string ID
        {
            get { return Equal; }
        }

        public override bool GetTypedValue(object dataRow)
        {
            string op1 = LeftHandOperand.GetTypedValue(dataRow);
            string op2 = RightHandOperand.GetTypedValue(dataRow);

            // For example, "abc" and "ABC" give 0, and so true, when IgnoreCase is set, and a
            // non-zero result otherwise. The order follows the current culture, not raw character
            // codes.
            return string.Compare(op1, op2, IgnoreCase) == 0;
        }
    }

    public sealed class StringNotEqual : StringComparison
    {
        public StringNotEqual() { }

        public StringNotEqual(StringDataField field, string value)
            : base(field, value) { }

        public StringNotEqual(IOperand<string> leftHandOperand, IOperand<string> rightHandOperand)
            : base(leftHandOperand, rightHandOperand) { }

        public override string ID
        {
            get { return NotEqual; }
        }

        public override bool GetTypedValue(object dataRow)
        {
            string op1 = LeftHandOperand.GetTypedValue(dataRow);
            string op2 = RightHandOperand.GetTypedValue(dataRow);

            // A null value and an empty string count as different, because string.Compare places
            // null before "".
            return string.Compare(op1, op2, IgnoreCase) != 0;
        }
    }

    public sealed class StringGreaterThan : StringComparison
    {
        public StringGreaterThan() { }

        public StringGreaterThan(StringDataField field, string value)
            : base(field, value) { }

        public StringGreaterThan(IOperand<string> leftHandOperand, IOperand<string> rightHandOperand)
            : base(leftHandOperand, rightHandOperand) { }

        public override string ID
        {
            get { return GreaterThan; }
        }

        public override bool GetTypedValue(object dataRow)
        {
            string op1 = LeftHandOperand.GetTypedValue(dataRow);
            string op2 = RightHandOperand.GetTypedValue(dataRow);

            // Uses current-culture order, so the outcome for accented or mixed-case text can vary
            // with the thread culture. A null left operand is never greater.
            return string.Compare(op1, op2, IgnoreCase) > 0;
        }
    }

    public sealed class StringLessThan : StringComparison
    {
        public StringLessThan() { }

        public StringLessThan(StringDataField field, string value)
            : base(field, value) { }

        public StringLessThan(IOperand<string> leftHandOperand, IOperand<string> rightHandOperand)
            : base(leftHandOperand, rightHandOperand) { }

        public override string ID
        {
            get { return LessThan; }
        }

        public override bool GetTypedValue(object dataRow)
        {
            string op1 = LeftHandOperand.GetTypedValue(dataRow);
            string op2 = RightHandOperand.GetTypedValue(dataRow);

            // A null left operand is less than any non-null right operand, including "".
            return string.Compare(op1, op2, IgnoreCase) < 0;
        }
    }

    public sealed class StringGreaterThanEqual : StringComparison
    {
        public StringGreaterThanEqual() { }

        public StringGreaterThanEqual(StringDataField field, string value)
            : base(field, value) { }

        public StringGreaterThanEqual(IOperand<string> leftHandOperand, IOperand<string> rightHandOperand)
            : base(leftHandOperand, rightHandOperand) { }

        public override string ID
        {
            get { return GreaterThanEqual; }
        }

        public override bool GetTypedValue(object dataRow)
        {
            string op1 = LeftHandOperand.GetTypedValue(dataRow);
            string op2 = RightHandOperand.GetTypedValue(dataRow);

            // Returns true when both operands are null, since Compare gives 0.
            return string.Compare(op1, op2, IgnoreCase) >= 0;
        }
    }

    public sealed class StringLessThanEqual : StringComparison
    {
        public StringLessThanEqual() { }

        public StringLessThanEqual(StringDataField field, string value)
            : base(field, value) { }

        public StringLessThanEqual(IOperand<string> leftHandOperand, IOperand<string> rightHandOperand)
            : base(leftHandOperand, rightHandOperand) { }

        public override string ID
        {
            get { return LessThanEqual; }
        }

        public override bool GetTypedValue(object dataRow)
        {
            string op1 = LeftHandOperand.GetTypedValue(dataRow);
            string op2 = RightHandOperand.GetTypedValue(dataRow);

            // Returns true for a null left operand against any right operand.
            return string.Compare(op1, op2, IgnoreCase) <= 0;
        }
    }

    public sealed class StringStartsWith : StringComparison
    {
        public StringStartsWith() { }

        public StringStartsWith(StringDataField field, string value)
            : base(field, value) { }

        public StringStartsWith(IOperand<string> leftHandOperand, IOperand<string> rightHandOperand)
            : base(leftHandOperand, rightHandOperand) { }

        public override string ID
        {
            get { return StartsWith; }
        }

        public override bool GetTypedValue(object dataRow)
        {
            bool result = false;

            string op1 = LeftHandOperand.GetTypedValue(dataRow);
            string op2 = RightHandOperand.GetTypedValue(dataRow);

            // Any null operand gives false, even when both are null, unlike StringEqual.
            if (op1 != null && op2 != null)
            {
                // Uses the current culture. An empty prefix matches any string, and "Apple" starts
                // with "ap" only when IgnoreCase is true.
                result = op1.StartsWith(op2, IgnoreCase, CultureInfo.CurrentCulture);
            }

            return result;
        }
    }

    public sealed class StringEndsWith : StringComparison
    {
        public StringEndsWith() { }

        public StringEndsWith(StringDataField field, string value)
            : base(field, value) { }

        public StringEndsWith(IOperand<string> leftHandOperand, IOperand<string> rightHandOperand)
            : base(leftHandOperand, rightHandOperand) { }

        public override string ID
        {
            get { return EndsWith; }
        }

        public override bool GetTypedValue(object dataRow)
        {
            bool result = false;

            string op1 = LeftHandOperand.GetTypedValue(dataRow);
            string op2 = RightHandOperand.GetTypedValue(dataRow);

            if (op1 != null && op2 != null)
            {
                // Mirrors StringStartsWith but checks the end. For example, "report.TXT" ends with
                // ".txt" only when IgnoreCase is set.
                result = op1.EndsWith(op2, IgnoreCase, CultureInfo.CurrentCulture);
            }

            return result;
        }
    }

    public sealed class StringContains : StringComparison
    {
        public StringContains() { }

        public StringContains(StringDataField field, string value)
            : base(field, value) { }

        public StringContains(IOperand<string> leftHandOperand, IOperand<string> rightHandOperand)
            : base(leftHandOperand, rightHandOperand) { }

        public override string ID
        {
            get { return Contains; }
        }

        public override bool GetTypedValue(object dataRow)
        {
            bool result = false;

            string op1 = LeftHandOperand.GetTypedValue(dataRow);
            string op2 = RightHandOperand.GetTypedValue(dataRow);

            if (op1 != null && op2 != null)
            {
                // Lower-cases both sides with the current culture before the search, because
                // String.Contains has no case option. An empty search string matches any string.
                if (IgnoreCase)
                {
                    result = op1.ToLower().Contains(op2.ToLower());
                }
                else
                {
                    // String.Contains compares ordinally, so unlike the other classes here this
                    // test does not apply culture rules.
                    result = op1.Contains(op2);
                }
            }

            return result;
        }
    }

    /// <summary>
    /// Derives directly from UnaryOperation rather than from StringComparison, so IgnoreCase does
    /// not apply.
    /// </summary>
    public sealed class StringIsNull : UnaryOperation<bool, string>
    {
        public StringIsNull() { }

        public StringIsNull(StringDataField field)
            : base(field) { }

        public StringIsNull(IOperand<string> operand)
            : base(operand) { }

        public override string ID
        {
            get { return IsNull; }
        }

        public override bool GetTypedValue(object dataRow)
        {
            // Only a null result counts. A returned empty string is not null.
            return Operand.GetValue(dataRow) == null;
        }
    }
    #endregion StringComparison
}
