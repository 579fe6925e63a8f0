namespace SysaVo.WinForms.Data.Expressions
{
    using System;
    using System.Linq.Expressions;

    /// <summary>
    /// Implements a lambda expression.
    /// </summary>
    internal sealed class LambdaEvaluator<T>
    {
        /// <summary>
        /// Let it evaluate.
        /// </summary>
        private Delegate _compiledLambda;

        /// <summary>
        /// The lambda expression to evaluate.
        /// </summary>
        private LambdaExpression _lambda;

        /// <summary>
        /// Declared DataField variable array used to avoid having to search for it every time the
        /// filter runs.
        /// </summary>
        private DataField[] _dataFields;

        /// <summary>
        /// Initializes a new instance of the <see cref="LambdaEvaluator{T}"/> using the
        /// specified expression.
        /// </summary>
        /// <param name="expression">
        /// A <see cref="LambdaExpression"/> that represents the lambda expression.
        /// </param>
        public LambdaEvaluator(LambdaExpression expression)
        {
            // A null expression passes this check and is stored, so the failure surfaces only
            // later, when an evaluate method calls Compile on it.
            if (expression != null &&
                !typeof(T).IsAssignableFrom(expression.Body.Type))
            {
                // Compares the declared body type, so a body typed as int is accepted for T =
                // IComparable while a body typed as object is rejected, even if its runtime values
                // would be comparable.
                throw new ArgumentException(
                    string.Format("Expression return type must be {0}", typeof(T).Name));
            }

            _lambda = expression;
        }

        /// <summary>
        /// Gets the lambda expression.
        /// </summary>
        /// <returns>The lambda expression.</returns>
        public LambdaExpression GetLambda()
        {
            return _lambda;
        }

        /// <summary>
        /// Evaluates the function taking into account the data fields names, using them to find
        /// the corresponding field in the supplied data field collection.
        /// </summary>
        /// <param name="dataRow">The data row to be used by the function to evaluate the field
        /// values.
        /// </param>
        /// <param name="dataFields">The data fields to be used by the function to evaluate the
        /// field values.
        /// </param>
        /// <returns>A filter result.</returns>
        public T EvaluateWithFields(object dataRow, DataFieldCollection dataFields)
        {
            // Compiled lazily and cached; compilation is costly, so it happens once per instance.
            // Two threads racing here may both compile, and the last result wins.
            if (_compiledLambda == null)
            {
                _compiledLambda = _lambda.Compile();
            }

            object[] parameters = new object[_lambda.Parameters.Count];

            // A single parameter of type object receives the whole row, and field lookup is
            // skipped entirely.
            bool isParameterObject = _lambda.Parameters.Count == 1 &&
                                     _lambda.Parameters[0].Type == typeof(object);
            if (isParameterObject)
            {
                parameters[0] = dataRow;
            }
            else
            {
                // Field resolution is cached on first use; the dataFields argument is ignored on
                // every later call.
                if (_dataFields == null)
                {
                    _dataFields = new DataField[_lambda.Parameters.Count];
                    for (int i = 0; i < _dataFields.Length; i++)
                    {
                        // Lookup uses the lambda parameter name, so renaming a parameter in the
                        // lambda breaks the match with its field.
                        _dataFields[i] = dataFields.Find(_lambda.Parameters[i].Name);
                        // The partially filled array stays cached after this throw, so a later
                        // call skips resolution and fails on the null entry instead of raising
                        // this error.
                        if (_dataFields[i] == null)
                        {
                            throw new ArgumentException(
                                "Parameter name doesn't match a field name",
                                _lambda.Parameters[i].Name);
                        }
                        else
                        {
                            // Types must be equal exactly; a parameter of a base type or of the
                            // nullable form of the field type is rejected.
                            if (_lambda.Parameters[i].Type != _dataFields[i].Type)
                            {
                                throw new ArgumentException(
                                    "Parameter type doesn't match field type",
                                    _lambda.Parameters[i].Name);
                            }
                        }
                    }
                }

                // Parameter order follows the lambda's declaration order, not the order of the
                // collection.
                for (int i = 0; i < parameters.Length; i++)
                {
                    parameters[i] = _dataFields[i].GetValue(dataRow);
                }
            }

            // DynamicInvoke wraps exceptions thrown inside the lambda in
            // TargetInvocationException. The cast fails if the result is null and T is a value
            // type.
            return (T)_compiledLambda.DynamicInvoke(parameters);
        }

        /// <summary>
        /// Evaluates the function taking into account the data fields names, using them to find
        /// the corresponding field in the supplied data field collection.
        /// </summary>
        /// <param name="dataRow">The data row to be used by the function to evaluate the field
        /// values.
        /// </param>
        /// <param name="dataField">The data field to be used by the function to evaluate the
        /// field values.
        /// </param>
        /// <returns>A filter result.</returns>
        public T EvaluateWithField(object dataRow, DataField dataField)
        {
            if (_compiledLambda == null)
            {
                _compiledLambda = _lambda.Compile();
            }

            // This check runs after compilation, so a lambda with the wrong arity is still
            // compiled before the error is raised.
            if (_lambda.Parameters.Count != 1)
            {
                throw new ArgumentException(
                    "The labmda expression must have only one parameter");
            }

            // Unlike EvaluateWithFields, nothing is cached here, so the type is checked on every
            // call, and parameter names are not compared.
            if (_lambda.Parameters[0].Type != dataField.Type)
            {
                throw new ArgumentException(
                    "Parameter type doesn't match field type",
                    _lambda.Parameters[0].Name);
            }

            // Passes a single value, so the invoke matches the one-parameter delegate checked
            // above.
            return (T)_compiledLambda.DynamicInvoke(dataField.GetValue(dataRow));
        }
    }
}
