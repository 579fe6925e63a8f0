using System.Collections.Generic;
using System.Linq.Expressions;

namespace Brabefen.Cloud.Monitor.DataAccess.ExpressionParser
{
    /// <summary>
    /// Base of the providers that turn a query's expression tree into the statement of one
    /// database dialect.
    /// </summary>
    public abstract class QueryProvider
    {
        /// <summary>
        /// The statement with the values written into its text.
        /// </summary>
        public abstract string GetQueryText(Expression expression);

        /// <summary>
        /// The statement with parameter placeholders (key) and the parameter values by name (value).
        /// </summary>
        public abstract KeyValuePair<string, Dictionary<string, object>> GetQuery(Expression expression);
    }
}
