/*
 * Turns a LINQ query over an IQueryable into one SELECT statement, with values written either as
 * literals or as named parameters. A Translator walks the chain of Queryable calls from the source
 * outward, collecting the table, the WHERE conditions, the ORDER BY keys and a row limit, and then
 * assembles the text. Conditions are built recursively: members of the lambda parameter become
 * quoted columns, and anything else is evaluated in memory and handed to Value, which writes a
 * literal or adds a parameter. Unrecognised query methods, conditions and operands throw
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;

namespace Brabefen.Cloud.Monitor.DataAccess.ExpressionParser
{
    /// <summary>
    /// Translates a query over an entity set (Where, OrderBy/ThenBy[Descending], Take) into a
    /// SELECT on the table named after the entity type. Members of the lambda parameter become
    /// columns; any other sub-expression is evaluated and becomes a value.
    /// </summary>
    public static class SqlExpressionParser
    {
        /// <summary>
        /// Inline mode: values are written into the text through FormatLiteral and no parameters
        /// are collected.
        /// </summary>
        public static string TranslateExpression(Expression expression, SqlSyntaxHelper syntaxHelper)
        {
            return new Translator(syntaxHelper, true).Translate(expression);
        }

        public static KeyValuePair<string, Dictionary<string, object>> GetTranslateExpression(Expression expression, SqlSyntaxHelper syntaxHelper)
        {
            var translator = new Translator(syntaxHelper, false);
            var sql = translator.Translate(expression);
            return new KeyValuePair<string, Dictionary<string, object>>(sql, translator.Parameters);
        }

        /// <summary>
        /// Holds the parts of one translation, so a new instance is used for each expression; the
        /// lists and Parameters only grow.
        /// </summary>
        private class Translator
        {
            private readonly SqlSyntaxHelper syntax;
            private readonly bool inline;
            private readonly List<string> where = new List<string>();
            private readonly List<string> order = new List<string>();
            private string table;
            private int? take;

            public Translator(SqlSyntaxHelper syntax, bool inline)
            {
                this.syntax = syntax;
                this.inline = inline;
                Parameters = new Dictionary<string, object>();
            }

            public Dictionary<string, object> Parameters { get; }

            public string Translate(Expression expression)
            {
                Walk(expression);

                var sql = new StringBuilder("SELECT * FROM ").Append(syntax.QuoteIdentifier(table));
                if (where.Count > 0)
                {
                    sql.Append(" WHERE ").Append(string.Join(" AND ", where));
                }
                if (order.Count > 0)
                {
                    sql.Append(" ORDER BY ").Append(string.Join(", ", order));
                }
                if (take.HasValue)
                {
                    // The limit goes through Value after the walk, so in parameter mode it takes
                    // the last parameter number.
                    sql.Append(syntax.LimitClause(Value(take.Value)));
                }
                return sql.ToString();
            }

            private void Walk(Expression expression)
            {
                var call = expression as MethodCallExpression;
                if (call != null && call.Method.DeclaringType == typeof(Queryable))
                {
                    // The source is walked before this call is handled, so the lists fill in the
                    // order the query methods were written: OrderBy(a).ThenByDescending(b) gives
                    // ORDER BY "a" ASC, "b" DESC.
                    Walk(call.Arguments[0]);
                    switch (call.Method.Name)
                    {
                        case "Where":
                            where.Add(Predicate(Lambda(call.Arguments[1]).Body));
                            return;
                        // OrderBy and ThenBy are handled alike: each appends a key to the list.
                        case "OrderBy":
                        case "ThenBy":
                            order.Add(Column(Lambda(call.Arguments[1]).Body) + " ASC");
                            return;
                        case "OrderByDescending":
                        case "ThenByDescending":
                            order.Add(Column(Lambda(call.Arguments[1]).Body) + " DESC");
                            return;
                        case "Take":
                            // A later Take overwrites an earlier one. The count is evaluated in
                            // memory and must unbox to an int.
                            take = (int)Evaluate(call.Arguments[1]);
                            return;
                    }
                    throw new NotSupportedException(string.Format("The query method '{0}' is not supported.", call.Method.Name));
                }

                var constant = expression as ConstantExpression;
                // The walk ends at the constant holding the queryable, and the name of its element
                // type becomes the table.
                if (constant != null && constant.Value is IQueryable)
                {
                    table = ((IQueryable)constant.Value).ElementType.Name;
                    return;
                }

                throw new NotSupportedException(string.Format("The expression '{0}' is not a query over an entity set.", expression));
            }

            private static LambdaExpression Lambda(Expression expression)
            {
                // Queryable methods receive their lambdas wrapped in Quote nodes, so these are
                // peeled off before the cast.
                while (expression.NodeType == ExpressionType.Quote)
                {
                    expression = ((UnaryExpression)expression).Operand;
                }
                return (LambdaExpression)expression;
            }

            private string Predicate(Expression expression)
            {
                switch (expression.NodeType)
                {
                    case ExpressionType.AndAlso:
                        return Join((BinaryExpression)expression, " AND ");
                    case ExpressionType.OrElse:
                        return Join((BinaryExpression)expression, " OR ");
                    case ExpressionType.Not:
                        // Every branch but this one returns text in parentheses, so NOT applies to
                        // the whole inner condition.
                        return "NOT " + Predicate(((UnaryExpression)expression).Operand);
                    case ExpressionType.Equal:
                    case ExpressionType.NotEqual:
                        var binary = (BinaryExpression)expression;
                        // A side counts as null when it is not a column and evaluates to null.
                        // This includes a captured variable that holds null, so a.Name == name
                        // with name null gives ("Name" IS NULL).
                        if (IsNull(binary.Right) || IsNull(binary.Left))
                        {
                            var column = IsNull(binary.Right) ? binary.Left : binary.Right;
                            return "(" + Operand(column) + (expression.NodeType == ExpressionType.Equal ? " IS NULL)" : " IS NOT NULL)");
                        }
                        return Compare(binary, expression.NodeType == ExpressionType.Equal ? " = " : " <> ");
                    case ExpressionType.LessThan:
                        return Compare((BinaryExpression)expression, " < ");
                    case ExpressionType.LessThanOrEqual:
                        return Compare((BinaryExpression)expression, " <= ");
                    case ExpressionType.GreaterThan:
                        return Compare((BinaryExpression)expression, " > ");
                    case ExpressionType.GreaterThanOrEqual:
                        return Compare((BinaryExpression)expression, " >= ");
                    case ExpressionType.Call:
                        return Like((MethodCallExpression)expression);
                    case ExpressionType.MemberAccess:
                        // A bare bool column such as a => a.Active becomes ("Active" = TRUE) or
                        // ("Active" = @p0). A bool? member has another type and is refused.
                        if (IsColumn(expression) && expression.Type == typeof(bool))
                        {
                            return "(" + Column(expression) + " = " + Value(true) + ")";
                        }
                        break;
                }
                throw new NotSupportedException(string.Format("The condition '{0}' is not supported.", expression));
            }

            private string Join(BinaryExpression binary, string op)
            {
                return "(" + Predicate(binary.Left) + op + Predicate(binary.Right) + ")";
            }

            private string Compare(BinaryExpression binary, string op)
            {
                return "(" + Operand(binary.Left) + op + Operand(binary.Right) + ")";
            }

            private string Like(MethodCallExpression call)
            {
                // The method must be called on a column. Its argument is evaluated, so it cannot
                // refer to the lambda parameter, and a null argument becomes empty text.
                if (call.Method.DeclaringType == typeof(string) && call.Object != null && IsColumn(call.Object))
                {
                    var text = Convert.ToString(Evaluate(call.Arguments[0]));
                    switch (call.Method.Name)
                    {
                        case "Contains":
                            // The wildcards are added to the value before it reaches Value, so
                            // Contains("ab") passes "%ab%" as one literal or parameter.
                            return "(" + Column(call.Object) + " LIKE " + Value("%" + text + "%") + ")";
                        case "StartsWith":
                            return "(" + Column(call.Object) + " LIKE " + Value(text + "%") + ")";
                        case "EndsWith":
                            return "(" + Column(call.Object) + " LIKE " + Value("%" + text) + ")";
                    }
                }
                throw new NotSupportedException(string.Format("The method '{0}' is not supported in a condition.", call.Method.Name));
            }

            private string Operand(Expression expression)
            {
                return IsColumn(expression) ? Column(expression) : Value(Evaluate(expression));
            }

            private static Expression StripConvert(Expression expression)
            {
                // Removes Convert nodes, so a column wrapped in a cast is still recognised.
                while (expression.NodeType == ExpressionType.Convert || expression.NodeType == ExpressionType.ConvertChecked)
                {
                    expression = ((UnaryExpression)expression).Operand;
                }
                return expression;
            }

            private static bool IsColumn(Expression expression)
            {
                var member = StripConvert(expression) as MemberExpression;
                // Only a member read directly off the lambda parameter is a column. a.Name
                // qualifies; a.Owner.Name does not, so it is evaluated instead, which throws.
                return member != null && member.Expression != null && member.Expression.NodeType == ExpressionType.Parameter;
            }

            private static bool IsNull(Expression expression)
            {
                // Columns are excluded first because evaluating them would throw.
                return !IsColumn(expression) && Evaluate(expression) == null;
            }

            private string Column(Expression expression)
            {
                if (!IsColumn(expression))
                {
                    throw new NotSupportedException(string.Format("'{0}' does not name a column.", expression));
                }
                return syntax.QuoteIdentifier(((MemberExpression)StripConvert(expression)).Member.Name);
            }

            private string Value(object value)
            {
                if (value is Enum)
                {
                    // An enum is reduced to its underlying number, so an enum value whose
                    // underlying int is 2 is written or passed as 2.
                    value = Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()));
                }
                if (inline)
                {
                    return syntax.FormatLiteral(value);
                }
                // Names come from the current count, so the first value is @p0 with the default
                // helper and each later value gets the next number.
                var name = syntax.ParameterName(Parameters.Count);
                Parameters.Add(name, value);
                return name;
            }

            private static object Evaluate(Expression expression)
            {
                // A constant is returned directly, without compiling a delegate.
                var constant = expression as ConstantExpression;
                if (constant != null)
                {
                    return constant.Value;
                }
                // Any parameter reference, including one bound by a nested lambda, makes the
                // expression count as neither a column nor a value.
                if (new ParameterFinder().Finds(expression))
                {
                    throw new NotSupportedException(string.Format("'{0}' cannot be translated: it is neither a column nor a value.", expression));
                }
                // Everything else is compiled and run at translation time, so captured variables
                // are read at that moment.
                return Expression.Lambda(expression).Compile().DynamicInvoke();
            }
        }

        /// <summary>
        /// Reports whether an expression refers to any ParameterExpression; a fresh instance is
        /// used for each check, since found is never reset.
        /// </summary>
        private class ParameterFinder : ExpressionVisitor
        {
            private bool found;

            public bool Finds(Expression expression)
            {
                Visit(expression);
                return found;
            }

            protected override Expression VisitParameter(ParameterExpression node)
            {
                found = true;
                return node;
            }
        }
    }
}
