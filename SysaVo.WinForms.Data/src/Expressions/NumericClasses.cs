/*
 * Defines the numeric operations of the expression tree: six comparisons that produce bool, four
 * arithmetic operators, rounding helpers and null checks. Each class evaluates its operands
 * against the same dataRow through GetTypedValue and combines the results with the matching C#
 * operator or Math call. Each one reports its ID from a constant inherited from the base classes.
 * Every class has a public parameterless constructor, so OperationBuilder can create it by type
 * through Activator.CreateInstance. The other constructors take either a field with a constant or
 * two typed operands.
 */
namespace SysaVo.WinForms.Data.Expressions
{
    using System;

    #region NumericFieldComparison
    /// <summary>
    /// Uses exact double equality, so 0.1 + 0.2 does not equal 0.3. NaN is never equal to anything,
    /// itself included.
    /// </summary>
    public sealed class NumericEqual : BinaryOperation<bool, double>
    {
        /// <summary>
        /// Required by OperationBuilder.TryBuildOperation, which calls Activator.CreateInstance on
        /// the registered type.
        /// </summary>
        public NumericEqual() { }

        /// <summary>
        /// Compares a field's value in each row with a fixed constant. How the pair is stored is up
        /// to BinaryOperation.
        /// </summary>
        public NumericEqual(NumericDataField field, double value)
            : base(field, value) { }

        public NumericEqual(IOperand<double> leftHandOperand, IOperand<double> rightHandOperand)
            : base(leftHandOperand, rightHandOperand) { }

        public override string ID
        {
            get { return Equal; }
        }

        public override bool GetTypedValue(object dataRow)
        {
            return LeftHandOperand.GetTypedValue(dataRow) == RightHandOperand.GetTypedValue(dataRow);
        }
    }

    public sealed class NumericNotEqual : BinaryOperation<bool, double>
    {
        public NumericNotEqual() { }

        public NumericNotEqual(NumericDataField field, double value)
            : base(field, value) { }

        public NumericNotEqual(IOperand<double> leftHandOperand, IOperand<double> rightHandOperand)
            : base(leftHandOperand, rightHandOperand) { }

        public override string ID
        {
            get { return NotEqual; }
        }

        public override bool GetTypedValue(object dataRow)
        {
            // Returns true whenever either side is NaN, because != is the only double comparison
            // that is true for NaN.
            return LeftHandOperand.GetTypedValue(dataRow) != RightHandOperand.GetTypedValue(dataRow);
        }
    }

    public sealed class NumericGreaterThan : BinaryOperation<bool, double>
    {
        public NumericGreaterThan() { }

        public NumericGreaterThan(NumericDataField field, double value)
            : base(field, value) { }

        public NumericGreaterThan(IOperand<double> leftHandOperand, IOperand<double> rightHandOperand)
            : base(leftHandOperand, rightHandOperand) { }

        public override string ID
        {
            get { return GreaterThan; }
        }

        public override bool GetTypedValue(object dataRow)
        {
            // Like the other ordering comparisons, this returns false when either side is NaN. For
            // example, 3 > 2 is true but NaN > 2 is false.
            return LeftHandOperand.GetTypedValue(dataRow) > RightHandOperand.GetTypedValue(dataRow);
        }
    }

    public sealed class NumericLessThan : BinaryOperation<bool, double>
    {
        public NumericLessThan() { }

        public NumericLessThan(NumericDataField field, double value)
            : base(field, value) { }

        public NumericLessThan(IOperand<double> leftHandOperand, IOperand<double> rightHandOperand)
            : base(leftHandOperand, rightHandOperand) { }

        public override string ID
        {
            get { return LessThan; }
        }

        public override bool GetTypedValue(object dataRow)
        {
            return LeftHandOperand.GetTypedValue(dataRow) < RightHandOperand.GetTypedValue(dataRow);
        }
    }

    public sealed class NumericGreaterThanEqual : BinaryOperation<bool, double>
    {
        public NumericGreaterThanEqual() { }

        public NumericGreaterThanEqual(NumericDataField field, double value)
            : base(field, value) { }

        public NumericGreaterThanEqual(IOperand<double> leftHandOperand, IOperand<double> rightHandOperand)
            : base(leftHandOperand, rightHandOperand) { }

        public override string ID
        {
            get { return GreaterThanEqual; }
        }

        public override bool GetTypedValue(object dataRow)
        {
            // Note that a >= b is not the same as !(a < b) here: with a NaN operand both a >= b
            // and a < b are false.
            return LeftHandOperand.GetTypedValue(dataRow) >= RightHandOperand.GetTypedValue(dataRow);
        }
    }

    public sealed class NumericLessThanEqual : BinaryOperation<bool, double>
    {
        public NumericLessThanEqual() { }

        public NumericLessThanEqual(NumericDataField field, double value)
            : base(field, value) { }

        public NumericLessThanEqual(IOperand<double> leftHandOperand, IOperand<double> rightHandOperand)
            : base(leftHandOperand, rightHandOperand) { }

        public override string ID
        {
            get { return LessThanEqual; }
        }

        public override bool GetTypedValue(object dataRow)
        {
            return LeftHandOperand.GetTypedValue(dataRow) <= RightHandOperand.GetTypedValue(dataRow);
        }
    }

    /// <summary>
    /// Produces a double rather than a bool, so it can serve as an operand of the comparisons
    /// above.
    /// </summary>
    public sealed class Addition : BinaryOperation<double, double>
    {
        public Addition() { }

        public Addition(IOperand<double> leftHandOperand, IOperand<double> rightHandOperand)
            : base(leftHandOperand, rightHandOperand) { }

        public override string ID
        {
            get { return OperationBase.Addition; }
        }

        public override double GetTypedValue(object dataRow)
        {
            return LeftHandOperand.GetTypedValue(dataRow) + RightHandOperand.GetTypedValue(dataRow);
        }
    }

    public sealed class Division : BinaryOperation<double, double>
    {
        public Division() { }

        public Division(IOperand<double> leftHandOperand, IOperand<double> rightHandOperand)
            : base(leftHandOperand, rightHandOperand) { }

        public override string ID
        {
            get { return OperationBase.Division; }
        }

        /// <summary>
        /// Uses floating-point division, which never throws. For example, 1 / 0 gives positive
        /// infinity, -1 / 0 gives negative infinity and 0 / 0 gives NaN, and these values then flow
        /// into any enclosing comparison.
        /// </summary>
        public override double GetTypedValue(object dataRow)
        {
            return LeftHandOperand.GetTypedValue(dataRow) / RightHandOperand.GetTypedValue(dataRow);
        }
    }

    public sealed class Subtraction : BinaryOperation<double, double>
    {
        public Subtraction() { }

        public Subtraction(IOperand<double> leftHandOperand, IOperand<double> rightHandOperand)
            : base(leftHandOperand, rightHandOperand) { }

        public override string ID
        {
            get { return OperationBase.Subtraction; }
        }

        public override double GetTypedValue(object dataRow)
        {
            // The left operand minus the right, so operand order matters: 5 and 3 give 2.
            return LeftHandOperand.GetTypedValue(dataRow) - RightHandOperand.GetTypedValue(dataRow);
        }
    }

    public sealed class Multiplication : BinaryOperation<double, double>
    {
        public Multiplication() { }

        public Multiplication(IOperand<double> leftHandOperand, IOperand<double> rightHandOperand)
            : base(leftHandOperand, rightHandOperand) { }

        public override string ID
        {
            get { return OperationBase.Multiplication; }
        }

        public override double GetTypedValue(object dataRow)
        {
            // Large products overflow to infinity instead of throwing.
            return LeftHandOperand.GetTypedValue(dataRow) * RightHandOperand.GetTypedValue(dataRow);
        }
    }

    public sealed class NumericIsNull : UnaryOperation<bool, double>
    {
        public NumericIsNull() { }

        public NumericIsNull(NumericDataField field)
            : base(field) { }

        public NumericIsNull(IOperand<double> operand)
            : base(operand) { }

        public override string ID
        {
            get { return IsNull; }
        }

        /// <summary>
        /// Calls the untyped GetValue so that a missing value is seen as null before any conversion
        /// to double. A value of 0 is not null.
        /// </summary>
        public override bool GetTypedValue(object dataRow)
        {
            return Operand.GetValue(dataRow) == null;
        }
    }

    public sealed class NumericIsNotNull : UnaryOperation<bool, double>
    {
        public NumericIsNotNull() { }

        public NumericIsNotNull(NumericDataField field)
            : base(field) { }

        public NumericIsNotNull(IOperand<double> operand)
            : base(operand) { }

        public override string ID
        {
            get { return IsNotNull; }
        }

        public override bool GetTypedValue(object dataRow)
        {
            // The exact opposite of NumericIsNull for the same row.
            return Operand.GetValue(dataRow) != null;
        }
    }

    public sealed class Floor : UnaryOperation<double, double>
    {
        public Floor() { }

        public Floor(IOperand<double> operand)
            : base(operand) { }

        public override string ID
        {
            get { return OperationBase.Floor; }
        }

        public override double GetTypedValue(object dataRow)
        {
            // Rounds toward negative infinity: 2.7 gives 2 and -1.5 gives -2.
            return Math.Floor(Operand.GetTypedValue(dataRow));
        }
    }

    public sealed class Ceiling : UnaryOperation<double, double>
    {
        public Ceiling() { }

        public Ceiling(IOperand<double> operand)
            : base(operand) { }

        public override string ID
        {
            get { return OperationBase.Ceiling; }
        }

        public override double GetTypedValue(object dataRow)
        {
            // Rounds toward positive infinity: 2.1 gives 3 and -1.5 gives -1.
            return Math.Ceiling(Operand.GetTypedValue(dataRow));
        }
    }

    /// <summary>
    /// Takes two operands: the value, and the number of decimal places given as a double.
    /// </summary>
    public sealed class Round : BinaryOperation<double, double>
    {
        public Round() { }

        public Round(IOperand<double> leftHandOperand, IOperand<double> rightHandOperand)
            : base(leftHandOperand, rightHandOperand) { }

        public override string ID
        {
            get { return OperationBase.Round; }
        }

        public override double GetTypedValue(object dataRow)
        {
            // The digit count is cast to int, which truncates it, so 2.9 becomes 2.
            // Math.Round(double, int) rounds midpoints to the even neighbour: 2.5 with 0 digits
            // gives 2, and 3.5 gives 4. It throws ArgumentOutOfRangeException when the digit count
            // is below 0 or above 15.
            return Math.Round(LeftHandOperand.GetTypedValue(dataRow), (int)RightHandOperand.GetTypedValue(dataRow));
        }
    }

    public sealed class Abs : UnaryOperation<double, double>
    {
        public Abs() { }

        public Abs(IOperand<double> operand)
            : base(operand) { }

        public override string ID
        {
            get { return OperationBase.Abs; }
        }

        public override double GetTypedValue(object dataRow)
        {
            // Returns the magnitude, so -3.2 gives 3.2. NaN stays NaN.
            return Math.Abs(Operand.GetTypedValue(dataRow));
        }
    }
    #endregion NumericFieldComparison
}
