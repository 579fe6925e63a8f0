using System.Linq.Expressions;
using SysaVo.WinForms.Data;

namespace SysaVo.WinForms.Data.Expressions
{
	/// <summary>
	/// Represents a condition that can be evaluated against a specified data row.
	/// This class is a thin wrapper around a filter-expression LambdaExpression object.
	/// </summary>
	public sealed class LambdaFilteringCondition : IFilteringCondition
	{
		/// <summary>
		/// Every call on this condition goes through this evaluator, and it is assigned only in the
		/// constructor, so the wrapped lambda cannot change after construction.
		/// </summary>
		private LambdaEvaluator<bool> evaluator;

		public LambdaFilteringCondition(LambdaExpression expression) {
			this.evaluator = new LambdaEvaluator<bool>(expression);  }

		/// <summary>
		/// Gets the <see cref="LambdaExpression"/> that represents the condition.
		/// </summary>
		public LambdaExpression Expression { get { return this.evaluator.GetLambda(); } }

		/// <summary>
		/// Evaluates the condition on the specified data row.
		/// </summary>
		/// <param name="dataRow">The data row to evaluate against.</param>
		/// <param name="dataFields">Data field collection providing field references inside this expression.</param>
		public bool Evaluate(object dataRow, DataFieldCollection dataFields) {
			// The field collection is passed on each call so field references inside the lambda
			// resolve against the caller's current fields.
			return this.evaluator.EvaluateWithFields(dataRow, dataFields); }
    }
}
