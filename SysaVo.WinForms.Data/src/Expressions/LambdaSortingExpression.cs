namespace SysaVo.WinForms.Data.Expressions
{
    using System;
    using System.Linq.Expressions;

    /// <summary>
    /// Represents a lambda expression that can be used as a sorting expression.
    /// </summary>
    public class LambdaSortingExpression : ISortingExpression,
        IDataFieldSortingExpression
    {
        /// <summary>
        /// The actual implementation of this class.
        /// </summary>
        private LambdaEvaluator<IComparable> _impl;

        /// <summary>
        /// Initializes a new instance of the <see cref="LambdaSortingExpression"/> class
        /// with a specified expression.
        /// </summary>
        /// <param name="expression">
        /// A <see cref="LambdaExpression"/> that represents the sorting expression.
        /// </param>
        public LambdaSortingExpression(LambdaExpression expression)
        {
            // The return type is checked here, so a lambda whose body does not yield an
            // IComparable fails at construction rather than when a row is first sorted.
            _impl = new LambdaEvaluator<IComparable>(expression);
        }

        /// <summary>
        /// Gets the expression used to sort the data.
        /// </summary>
        public LambdaExpression Expression
        {
            // Returns the same expression instance passed to the constructor, which may be null.
            get { return _impl.GetLambda(); }
        }

        /// <summary>
        /// Evaluates the lambda expression on the specified data row and using the specified data
        /// fields.
        /// </summary>
        /// <param name="dataRow">The data row to be used by the function to evaluate the field
        /// values.
        /// </param>
        /// <param name="dataFields">The data fields to be used by the function to evaluate the
        /// field values.
        /// </param>
        /// <returns>The evaluation result.</returns>
        public IComparable Evaluate(object dataRow, DataFieldCollection dataFields)
        {
            // Parameters are matched to fields by name and type on the first call only, so later
            // calls with a different collection reuse the fields resolved the first time.
            return _impl.EvaluateWithFields(dataRow, dataFields);
        }

        /// <summary>
        /// Evaluates the lambda expression with a single parameter on the specified data row and
        /// using the specified data fields.
        /// </summary>
        /// <param name="dataRow">The data row to be used by the function to evaluate the field
        /// values.
        /// </param>
        /// <param name="dataField">The data field to be used by the function to evaluate the
        /// field values.
        /// </param>
        /// <returns>The evaluation result.</returns>
        public IComparable Evaluate(object dataRow, DataField dataField)
        {
            // Throws ArgumentException unless the lambda has exactly one parameter whose type
            // equals the field type.
            return _impl.EvaluateWithField(dataRow, dataField);
        }
    }
}
