using System;
using System.Globalization;

namespace Brabefen.Cloud.Monitor.DataAccess.ExpressionParser
{
    /// <summary>
    /// The dialect details the parser and the repository write statements with: identifier
    /// quoting, parameter names, literals and row limits. PostgreSQL stands in for SQL Server
    /// here, so identifiers are double-quoted and booleans are TRUE/FALSE.
    /// </summary>
    public class SqlSyntaxHelper
    {
        public virtual string QuoteIdentifier(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        public virtual string ParameterName(int index)
        {
            return "@p" + index.ToString(CultureInfo.InvariantCulture);
        }

        public virtual string LimitClause(string count)
        {
            return " LIMIT " + count;
        }

        /// <summary>
        /// A value written as SQL text, for statements that carry their values inline.
        /// </summary>
        public virtual string FormatLiteral(object value)
        {
            if (value == null)
            {
                return "NULL";
            }
            if (value is string || value is char || value is Guid)
            {
                return "'" + value.ToString().Replace("'", "''") + "'";
            }
            if (value is bool)
            {
                return (bool)value ? "TRUE" : "FALSE";
            }
            if (value is DateTime)
            {
                return "'" + ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + "'";
            }
            if (value is Enum)
            {
                return Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture);
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
