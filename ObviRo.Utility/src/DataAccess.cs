/*
 * Builds typed SqlParameter objects, wraps them in stored-procedure SqlCommands and runs those
 * commands for non-query, DataSet and scalar results. Each Execute method asks GetConnection for
 * an open connection and builds its command with GetCommand on that connection. It disposes the
 * connection when its using block ends, so no connection outlives a single call. The parameter
 * helpers set the SQL type explicitly, so each value is sent as that type rather than one inferred
 * from the .NET value.
 */
namespace ObviRo.Utility
{
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Data.Common;

    class DataAccess
    {
        // support for creating sql input parameters of various types
        public static SqlParameter IntegerParameter(string parameterName, long data)
        {
            // The long overload sends BIGINT. An int argument resolves to the Int overload below
            // instead, so pass a long explicitly when the procedure expects BIGINT.
            SqlParameter retparam = new SqlParameter(parameterName, SqlDbType.BigInt);
            retparam.Value = data;
            return retparam;
        }

        public static SqlParameter IntegerParameter(string parameterName, int data)
        {
            SqlParameter retparam = new SqlParameter(parameterName, SqlDbType.Int);
            retparam.Value = data;
            return retparam;
        }

        public static SqlParameter BooleanParameter(string parameterName, bool data)
        {
            SqlParameter retparam = new SqlParameter(parameterName, SqlDbType.Bit);
            retparam.Value = data;
            return retparam;
        }

        /// <summary>
        /// Maps -1 to SQL NULL, 0 to false, and every other value, such as 1, 5 or -2, to true.
        /// </summary>
        public static SqlParameter ThreeStateBooleanParameter(string parameterName, int val)
        {
            SqlParameter retparam = new SqlParameter(parameterName, SqlDbType.Bit);

            if (val == -1)
            {
                retparam.Value = System.DBNull.Value;

            }
            else if (val == 0)
            {
                retparam.Value = false;
            }
            else
            {
                retparam.Value = true;
            }
            return retparam;
        }

        public static SqlParameter NVarCharParameter(string parameterName, string data ,int size)
        {
            // size becomes the parameter's Size. For input parameters SqlClient sends at most that
            // many characters of a longer string.
            SqlParameter retparam = new SqlParameter(parameterName, SqlDbType.NVarChar,size);
            retparam.Value = data;
            return retparam;
        }
        public static SqlParameter NVarCharMaxParameter(string parameterName, string data)
        {
            // No Size is passed here, unlike NVarCharParameter.
            SqlParameter retparam = new SqlParameter(parameterName, SqlDbType.NVarChar);
            retparam.Value = data;
            return retparam;
        }

        public static SqlParameter VarCharParameter(string parameterName, string data, int size)
        {
            SqlParameter retparam = new SqlParameter(parameterName, SqlDbType.VarChar,size);
            retparam.Value = data;
            return retparam;
        }
        public static SqlParameter NTextParameter(string parameterName, string data)
        {
            SqlParameter retparam = new SqlParameter(parameterName, SqlDbType.NText);
            retparam.Value = data;
            return retparam;
        }
        public static SqlParameter TextParameter(string parameterName, string data)
        {
            SqlParameter retparam = new SqlParameter(parameterName, SqlDbType.Text);
            retparam.Value = data;
            return retparam;
        }
        public static SqlParameter NumericParameter(string parameterName, decimal data, byte precision, byte scale)
        {
            // Precision and Scale define the DECIMAL sent to the server. For example, precision 10
            // with scale 2 allows values up to 99999999.99.
            SqlParameter retparam = new SqlParameter(parameterName, SqlDbType.Decimal);
            retparam.Precision = precision;
            retparam.Scale = scale;
            retparam.Value = data;
            return retparam;
        }

        public static SqlParameter MoneyParameter(string parameterName, decimal data)
        {
            SqlParameter retparam = new SqlParameter(parameterName, SqlDbType.Money);
            retparam.Value = data;
            return retparam;
        }

        public static SqlParameter SmallMoneyParameter(string parameterName, decimal data)
        {
            SqlParameter retparam = new SqlParameter(parameterName, SqlDbType.SmallMoney);
            retparam.Value = data;
            return retparam;
        }

        public static SqlParameter DateTimeParameter(string parameterName, DateTime data)
        {
            SqlParameter retparam = new SqlParameter(parameterName, SqlDbType.DateTime);
            retparam.Value = data;
            return retparam;
        }

        public static SqlParameter DateTimeParameter(string parameterName, DateTime? data)
        {
            // A null DateTime? becomes DBNull.Value so that SQL NULL is sent. A parameter whose
            // Value is plain null would not be sent as SQL NULL.
            SqlParameter retparam = new SqlParameter(parameterName, SqlDbType.DateTime);
            if (data.HasValue)
            {
                retparam.Value = data.Value;
            }
            else
            {
                retparam.Value = System.DBNull.Value;
            }
            return retparam;
        }

        public static SqlCommand GetCommand(SqlConnection conn, string procedureName, SqlParameter[] parameters)
        {
            // Adds the parameters in array order and skips null entries, so callers can leave
            // optional slots null. A null array makes the foreach throw.
            SqlCommand cmd = new SqlCommand(procedureName, conn);
            cmd.CommandType = CommandType.StoredProcedure;

            foreach (SqlParameter p in parameters)
            {
                if (p != null)
                {
                    cmd.Parameters.Add(p);
                }
            }
            return cmd;
        }

        public static SqlCommand GetCommand(SqlConnection conn, string procedureName)
        {
            SqlCommand cmd = new SqlCommand(procedureName, conn);
            cmd.CommandType = CommandType.StoredProcedure;
            return cmd;
        }

        /// <summary>
        /// When the connection string is null or empty this returns null instead of a connection.
        /// Otherwise it opens the connection before returning it, so callers can run commands on it
        /// at once.
        /// </summary>
        public static SqlConnection GetConnection()
        {
            string cstr = string.Empty;
            if (string.IsNullOrEmpty(cstr))
            {
                return null;
            }
            SqlConnection conn = new System.Data.SqlClient.SqlConnection(cstr);
            conn.Open();
            return conn;

        }

        public static void ExecuteProcedure(string procedureName, SqlParameter[] parameters)
        {
            // The using block disposes the connection after ExecuteNonQuery, including when the
            // procedure throws.
            using (SqlConnection conn = GetConnection())
            {

                SqlCommand cmd = GetCommand(conn, procedureName, parameters);
                cmd.ExecuteNonQuery();
            }
        }

        public static DataSet ExecuteProcedureDataSet(string procedureName, SqlParameter[] parameters)
        {
            // The adapter fills one DataTable per result set, named Table, Table1 and so on.
            // Because the connection is already open, Fill leaves it open and the using block
            // closes it.
            DataSet dat = new DataSet();

            SqlDataAdapter a = new SqlDataAdapter();
            using (SqlConnection conn = GetConnection())
            {
                a.SelectCommand = GetCommand(conn, procedureName, parameters);
                a.Fill(dat);
            }
            return dat;
        }

        public static DataSet ExecuteProcedureDataSet(string procedureName)
        {
            // Works like the overload above, for procedures that take no parameters.
            DataSet dat = new DataSet();

            SqlDataAdapter a = new SqlDataAdapter();
            using (SqlConnection conn = GetConnection())
            {
                a.SelectCommand = GetCommand(conn, procedureName);
                a.Fill(dat);
            }
            return dat;
        }

        public static object ExecuteProcedureScalar(string procedureName, SqlParameter[] parameters)
        {
            // ExecuteScalar gives the first column of the first row. It returns null when there
            // are no rows and DBNull.Value when that cell is NULL.
            object val = null;
            
            using (SqlConnection conn = GetConnection())
            {
              SqlCommand cmd = GetCommand(conn, procedureName, parameters);
                val = cmd.ExecuteScalar();
                conn.Close();
            }
            return val;
        }
    }
}
