/*
 * Opens connections to a PostgreSQL repository whose host and database come from CoreGlobals and
 * whose credentials come from the environment. Before any connection opens, EnsureSchema makes
 * sure the database exists. It then runs every embedded .sql resource once for each distinct
 * connection string, under a lock. Query and Scalar each open a fresh connection, bind alternating
 * name and value arguments through Command, and dispose everything before returning.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using Npgsql;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Database
{
    /// <summary>
    /// The service's repository database, named by the RepositoryHost and RepositoryDatabase
    /// settings. PostgreSQL stands in for SQL Server; the schema (Database/Schema/*.sql, run in
    /// name order) is created when it is missing.
    /// </summary>
    public static class Repository
    {
        private static readonly object sync = new object();
        /// <summary>
        /// The connection string whose schema scripts last ran to the end. Any change to host,
        /// database, user, password or timeout gives a new string, so the scripts run again.
        /// </summary>
        private static string schemaReadyFor;

        private static string ConnectionString
        {
            get
            {
                // Built anew on every read so changed settings or environment variables apply. The
                // user falls back to the OS user name; without PGPASSWORD no password is set.
                return new NpgsqlConnectionStringBuilder
                {
                    Host = CoreGlobals.RepositoryHost,
                    Database = CoreGlobals.RepositoryDatabase,
                    Username = Environment.GetEnvironmentVariable("PGUSER") ?? Environment.UserName,
                    Password = Environment.GetEnvironmentVariable("PGPASSWORD"),
                    CommandTimeout = CoreGlobals.CollectionService_SqlCommandTimeout > 0 ? CoreGlobals.CollectionService_SqlCommandTimeout : 30
                }.ConnectionString;
            }
        }

        /// <summary>An open connection to the repository; the database and its schema are created on first use.</summary>
        public static NpgsqlConnection OpenConnection()
        {
            // After the first success this is only a string comparison under the lock.
            EnsureSchema();
            var connection = new NpgsqlConnection(ConnectionString);
            connection.Open();
            return connection;
        }

        private static void EnsureSchema()
        {
            // Computed before taking the lock; the check and the scripts run inside it, so two
            // threads never run the scripts at once.
            string target = ConnectionString;
            lock (sync)
            {
                if (schemaReadyFor == target)
                    return;
                CreateDatabaseIfMissing();
                using (var connection = new NpgsqlConnection(target))
                {
                    connection.Open();
                    var assembly = typeof(Repository).Assembly;
                    // Ordinal order runs scripts by resource name, for example a name ending
                    // "001_tables.sql" before one ending "002_views.sql". Uppercase letters sort
                    // before lowercase.
                    foreach (var name in assembly.GetManifestResourceNames().Where(n => n.EndsWith(".sql")).OrderBy(n => n, StringComparer.Ordinal))
                    {
                        using (var reader = new StreamReader(assembly.GetManifestResourceStream(name)))
                        using (var command = new NpgsqlCommand(reader.ReadToEnd(), connection))
                            command.ExecuteNonQuery();
                    }
                }
                // Set only after every script succeeds, so a script that throws makes the next
                // call run all of them again from the first.
                schemaReadyFor = target;
            }
        }

        private static void CreateDatabaseIfMissing()
        {
            // Connects to the "postgres" maintenance database because the target database may not
            // exist yet.
            var builder = new NpgsqlConnectionStringBuilder(ConnectionString) { Database = "postgres" };
            using (var connection = new NpgsqlConnection(builder.ConnectionString))
            {
                connection.Open();
                using (var exists = new NpgsqlCommand("SELECT 1 FROM pg_database WHERE datname = @name", connection))
                {
                    exists.Parameters.AddWithValue("name", CoreGlobals.RepositoryDatabase);
                    if (exists.ExecuteScalar() != null)
                        return;
                }
                // CREATE DATABASE takes no parameters, so the name is quoted as an identifier
                // instead.
                using (var create = new NpgsqlCommand("CREATE DATABASE " + new NpgsqlCommandBuilder().QuoteIdentifier(CoreGlobals.RepositoryDatabase), connection))
                    create.ExecuteNonQuery();
            }
        }

        /// <summary>Runs a query with named parameters (@name, value pairs) and returns its rows as a DataSet table.</summary>
        public static DataSet Query(string sql, params object[] parameters)
        {
            // Fill puts the rows in a single table named "Table" in the returned DataSet.
            using (var connection = OpenConnection())
            using (var command = Command(connection, sql, parameters))
            using (var adapter = new NpgsqlDataAdapter(command))
            {
                var result = new DataSet();
                adapter.Fill(result);
                return result;
            }
        }

        /// <summary>Runs a statement with named parameters and returns the first column of its first row.</summary>
        public static object Scalar(string sql, params object[] parameters)
        {
            // Returns null when there is no row, and DBNull when the first column is null.
            using (var connection = OpenConnection())
            using (var command = Command(connection, sql, parameters))
                return command.ExecuteScalar();
        }

        /// <summary>
        /// The caller owns the returned command and must dispose it.
        /// </summary>
        public static NpgsqlCommand Command(NpgsqlConnection connection, string sql, params object[] parameters)
        {
            var command = new NpgsqlCommand(sql, connection);
            // Reads pairs, for example ("id", 5) binds @id to 5; an odd trailing argument is
            // ignored and a null value is sent as DBNull.
            for (int i = 0; i + 1 < parameters.Length; i += 2)
                command.Parameters.AddWithValue((string)parameters[i], parameters[i + 1] ?? DBNull.Value);
            return command;
        }
    }
}
