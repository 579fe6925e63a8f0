/*
 * Adapts QueryProvider for SQL Server by passing each expression to static SqlExpressionParser
 * methods, along with the syntax helper given at construction.
 */
using Brabefen.Cloud.Monitor.DataAccess.ExpressionParser;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq.Expressions;

namespace Brabefen.Cloud.Monitor.DataAccess.SqlServer
{
    /// <summary>
    /// Takes an expression tree and parses it into a SQL statement
    /// </summary>
    public class SqlQueryProvider : QueryProvider
    {
        /// <summary>
        /// The same helper goes to both translation calls.
        /// </summary>
        private readonly SqlSyntaxHelper syntaxHelper;

        public SqlQueryProvider(SqlSyntaxHelper syntaxHelper)
        {
            this.syntaxHelper = syntaxHelper;
        }

        public override string GetQueryText(Expression expression)
        {
            return SqlExpressionParser.TranslateExpression(expression, this.syntaxHelper);
        }

        /// <summary>
        /// Unlike GetQueryText, this returns a pair of text plus a name-to-object dictionary, built
        /// by GetTranslateExpression.
        /// </summary>
        public override KeyValuePair<string, Dictionary<string, object>> GetQuery(Expression expression)
        {
            return SqlExpressionParser.GetTranslateExpression(expression, this.syntaxHelper);
        }
    }
}
