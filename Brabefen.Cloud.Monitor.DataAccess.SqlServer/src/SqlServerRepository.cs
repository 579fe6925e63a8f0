/*
 * Maps entity classes onto PostgreSQL tables through Npgsql and reflection. Each public method
 * builds SQL text from quoted identifiers and numbered parameters supplied by SqlSyntaxHelper,
 * then runs it on a connection that Open creates for that one call. Columns and KeyOf choose which
 * properties take part, ReadAll and ToPropertyType turn rows back into objects, and ToDbValue
 * prepares values for Npgsql. Writes go through InTransaction, so a batch of inserts or deletes is
 * committed together, and an exception leaves it uncommitted. Before any connection opens,
 * EnsureSchema creates the database if it is absent and runs the embedded Schema scripts once for
 * each distinct connection string, under a static lock.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Brabefen.Cloud.Monitor.DataAccess.ExpressionParser;
using Brabefen.Cloud.Monitor.DataAccess.Interfaces;
using Npgsql;

namespace Brabefen.Cloud.Monitor.DataAccess.SqlServer
{
    /// <summary>
    /// Repository over the monitor's database; each entity type T is the table of the same name
    /// and its scalar properties (those without [Ignore] or [NotMapped]) are its columns; the
    /// [Key] property is the primary key, filled by the database when it is [DatabaseGenerated].
    /// PostgreSQL stands in for SQL Server: the "ConnectionString" setting is an Npgsql
    /// connection string; the database and its tables (Schema/*.sql) are created when missing.
    /// </summary>
    public class SqlServerRepository : IRepository
    {
        public const string ConnectionStringSetting = "ConnectionString";

        /// <summary>
        /// Static, so every instance shares it: EnsureSchema holds this lock while it checks and
        /// builds a database, and concurrent first calls wait instead of running the scripts twice.
        /// </summary>
        private static readonly object schemaLock = new object();
        /// <summary>
        /// Connection strings whose database and scripts are already in place; later Open calls
        /// find them here and skip the schema work.
        /// </summary>
        private static readonly HashSet<string> schemaReady = new HashSet<string>();

        private readonly string connectionString;
        private readonly SqlSyntaxHelper syntax = new SqlSyntaxHelper();
        private readonly SqlQueryProvider queryProvider;

        public SqlServerRepository(IDictionary<string, object> settings)
        {
            object value;
            // `value as string` gives null for a non-string value, so a missing key, a null, a
            // non-string or a blank string all fail here.
            if (settings == null || !settings.TryGetValue(ConnectionStringSetting, out value) || string.IsNullOrWhiteSpace(value as string))
            {
                throw new ArgumentException("The repository settings must hold a '" + ConnectionStringSetting + "'.", nameof(settings));
            }
            connectionString = (string)value;
            queryProvider = new SqlQueryProvider(syntax);
        }

        #region Select

        public T Select<T>(object id) where T : new()
        {
            var key = KeyOf(typeof(T));
            // The one parameter name is used both in the SQL text and as the dictionary key;
            // Command strips any leading '@' when it adds the Npgsql parameter.
            var found = Query<T>(string.Format("SELECT * FROM {0} WHERE {1} = {2}", Table(typeof(T)), syntax.QuoteIdentifier(key.Name), syntax.ParameterName(0)),
                new Dictionary<string, object> { { syntax.ParameterName(0), id } });
            // A missing row gives a new T, whose key keeps its default value.
            return found.Count > 0 ? found.First() : new T();
        }

        public ICollection<T> Select<T>() where T : new()
        {
            return Query<T>("SELECT * FROM " + Table(typeof(T)), new Dictionary<string, object>());
        }

        /// <summary>
        /// With no filter, this falls back to the whole table; otherwise the provider returns a
        /// pair whose Key is the SQL text and whose Value is its parameters.
        /// </summary>
        public ICollection<T> Select<T>(Expression filter = null) where T : new()
        {
            if (filter == null)
            {
                return Select<T>();
            }
            var query = queryProvider.GetQuery(filter);
            return Query<T>(query.Key, query.Value);
        }

        #endregion

        #region Insert, Update, Delete

        public int Insert<T>(ICollection<T> entities) where T : new()
        {
            // Each insert adds 1 to the sum, so the result is the number of entities given. All of
            // them share one transaction, so an exception part-way leaves none stored. An empty
            // collection returns 0.
            return InTransaction(connection => entities.Sum(entity => { Insert(connection, entity); return 1; }));
        }

        public T Insert<T>(T entity) where T : new()
        {
            return InTransaction(connection => Insert(connection, entity));
        }

        public T Update<T>(T entity) where T : new()
        {
            var key = KeyOf(typeof(T));
            // The key is left out of SET and appears only in WHERE, so an update never changes
            // which row an entity maps to.
            var columns = Columns(typeof(T)).Where(column => column != key).ToList();
            var parameters = new Dictionary<string, object>();
            // AddParameter numbers parameters by the dictionary's current count. The SET list is
            // built first, then the key, so for a key and two columns the result is a = p0, b = p1
            // WHERE key = p2.
            var assignments = columns.Select(column => syntax.QuoteIdentifier(column.Name) + " = " + AddParameter(parameters, column.GetValue(entity))).ToList();
            var sql = string.Format("UPDATE {0} SET {1} WHERE {2} = {3}", Table(typeof(T)), string.Join(", ", assignments),
                syntax.QuoteIdentifier(key.Name), AddParameter(parameters, key.GetValue(entity)));

            // The affected-row count is dropped, so the same entity comes back whether or not a
            // row matched its key.
            InTransaction(connection => Execute(connection, sql, parameters));
            return entity;
        }

        public int Delete<T>(ICollection<T> entities) where T : new()
        {
            var key = KeyOf(typeof(T));
            // The sum adds the rows each delete removed, not the entities given. A key with no row
            // adds 0, so the result can be smaller than the collection.
            return InTransaction(connection => entities.Sum(entity => Delete(connection, typeof(T), key.GetValue(entity))));
        }

        public bool Delete<T>(T entity) where T : new()
        {
            return Delete<T>(KeyOf(typeof(T)).GetValue(entity));
        }

        public bool Delete<T>(object id) where T : new()
        {
            // True only when at least one row with that key was removed.
            return InTransaction(connection => Delete(connection, typeof(T), id)) > 0;
        }

        #endregion

        #region Stored procedures

        public int ExecuteReader_StoreProcedure<T>(string storeProcedureName, IDictionary<string, object> inputParameters, out ICollection<T> result) where T : new()
        {
            using (var connection = Open())
            using (var command = Procedure(connection, storeProcedureName, inputParameters))
            using (var reader = command.ExecuteReader())
            {
                // Rows map onto T by column name, exactly as in Query, and the count returned is
                // the number of rows read.
                result = ReadAll<T>(reader);
                return result.Count;
            }
        }

        public int ExecuteNonQuery_StoreProcedure(string storeProcedureName, IDictionary<string, object> inputParameters)
        {
            using (var connection = Open())
            using (var command = Procedure(connection, storeProcedureName, inputParameters))
            {
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The rows the procedure returns come back as a DataTable.
        /// </summary>
        public int ExecuteReader_StoreProcedure(string storeProcedureName, IDictionary<string, object> inputParameters, out object result)
        {
            using (var connection = Open())
            using (var command = Procedure(connection, storeProcedureName, inputParameters))
            using (var reader = command.ExecuteReader())
            {
                // The table is named after the procedure, and Load takes every row and column the
                // reader returns.
                var table = new DataTable(storeProcedureName);
                table.Load(reader);
                result = table;
                return table.Rows.Count;
            }
        }

        public int ExecuteNonQuery_StoreProcedure(string storeProcedureName, IDictionary<string, object> inputParameters, IDictionary<string, object> outputParameters, out IDictionary<string, object> results)
        {
            using (var connection = Open())
            using (var command = Procedure(connection, storeProcedureName, inputParameters))
            {
                // A null output dictionary counts as empty. Each entry is added as an Output
                // parameter, seeded with its value or DBNull.
                foreach (var output in outputParameters ?? new Dictionary<string, object>())
                {
                    command.Parameters.Add(new NpgsqlParameter(output.Key, output.Value ?? DBNull.Value) { Direction = ParameterDirection.Output });
                }
                var affected = command.ExecuteNonQuery();
                // After execution, only the Output parameters are read back, keyed by parameter
                // name, with DBNull turned into null.
                results = command.Parameters.Cast<NpgsqlParameter>()
                    .Where(parameter => parameter.Direction == ParameterDirection.Output)
                    .ToDictionary(parameter => parameter.ParameterName, parameter => parameter.Value == DBNull.Value ? null : parameter.Value);
                return affected;
            }
        }

        #endregion

        public void Dispose()
        {
            // Connections are opened and closed per call; nothing is held between calls.
        }

        #region Helpers

        private T Insert<T>(NpgsqlConnection connection, T entity)
        {
            var key = KeyOf(typeof(T));
            var generated = IsGenerated(key);
            // An identity key is left out so the database assigns it; any other key is inserted
            // from the entity's own value.
            var columns = Columns(typeof(T)).Where(column => !(generated && column == key)).ToList();
            var parameters = new Dictionary<string, object>();
            var values = columns.Select(column => AddParameter(parameters, column.GetValue(entity))).ToList();
            var sql = string.Format("INSERT INTO {0} ({1}) VALUES ({2}) RETURNING {3}", Table(typeof(T)),
                string.Join(", ", columns.Select(column => syntax.QuoteIdentifier(column.Name))), string.Join(", ", values), syntax.QuoteIdentifier(key.Name));

            using (var command = Command(connection, sql, parameters))
            {
                // RETURNING gives the stored key, which is written back into the entity. For
                // example, an int Id marked Identity is omitted from the INSERT, comes back as 42,
                // and the entity's Id becomes 42.
                key.SetValue(entity, ToPropertyType(command.ExecuteScalar(), key.PropertyType));
            }
            return entity;
        }

        private int Delete(NpgsqlConnection connection, Type type, object id)
        {
            var parameters = new Dictionary<string, object>();
            var sql = string.Format("DELETE FROM {0} WHERE {1} = {2}", Table(type), syntax.QuoteIdentifier(KeyOf(type).Name), AddParameter(parameters, id));
            return Execute(connection, sql, parameters);
        }

        private ICollection<T> Query<T>(string sql, IDictionary<string, object> parameters) where T : new()
        {
            // ReadAll fills the whole list before returning, so disposing the reader, command and
            // connection here loses no rows.
            using (var connection = Open())
            using (var command = Command(connection, sql, parameters))
            using (var reader = command.ExecuteReader())
            {
                return ReadAll<T>(reader);
            }
        }

        private static ICollection<T> ReadAll<T>(IDataReader reader) where T : new()
        {
            var rows = new List<T>();
            while (reader.Read())
            {
                var entity = new T();
                for (var i = 0; i < reader.FieldCount; i++)
                {
                    // Names match case-insensitively, so a column "metriccatalogid" fills
                    // MetricCatalogId. Columns without a writable property are skipped, and
                    // properties without a column keep the values the constructor gave them.
                    var property = typeof(T).GetProperty(reader.GetName(i), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                    if (property != null && property.CanWrite)
                    {
                        property.SetValue(entity, ToPropertyType(reader.GetValue(i), property.PropertyType));
                    }
                }
                rows.Add(entity);
            }
            return rows;
        }

        private static object ToPropertyType(object value, Type propertyType)
        {
            if (value == null || value == DBNull.Value)
            {
                return null;
            }
            // Unwraps Nullable, so an int? property converts to int.
            var target = Nullable.GetUnderlyingType(propertyType) ?? propertyType;
            if (target.IsInstanceOfType(value))
            {
                return value;
            }
            // Enums are rebuilt from their stored number, and other values go through Convert with
            // the invariant culture; for example, a long 5 becomes an int 5 for an int property. A
            // value Convert cannot handle throws.
            return target.IsEnum ? Enum.ToObject(target, value) : Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }

        private int Execute(NpgsqlConnection connection, string sql, IDictionary<string, object> parameters)
        {
            using (var command = Command(connection, sql, parameters))
            {
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Commit runs only after the work returns. An exception skips it, and disposing the
        /// uncommitted transaction rolls the work back.
        /// </summary>
        private TResult InTransaction<TResult>(Func<NpgsqlConnection, TResult> work)
        {
            using (var connection = Open())
            using (var transaction = connection.BeginTransaction())
            {
                var result = work(connection);
                transaction.Commit();
                return result;
            }
        }

        private static NpgsqlCommand Command(NpgsqlConnection connection, string sql, IDictionary<string, object> parameters)
        {
            var command = new NpgsqlCommand(sql, connection);
            foreach (var parameter in parameters)
            {
                // The leading '@' is trimmed from names, and null and enum values are converted by
                // ToDbValue.
                command.Parameters.AddWithValue(parameter.Key.TrimStart('@'), ToDbValue(parameter.Value));
            }
            return command;
        }

        private static NpgsqlCommand Procedure(NpgsqlConnection connection, string name, IDictionary<string, object> inputParameters)
        {
            var command = new NpgsqlCommand(name, connection) { CommandType = CommandType.StoredProcedure };
            // A null input dictionary counts as empty; with CommandType StoredProcedure, the name
            // is the routine that is called.
            foreach (var parameter in inputParameters ?? new Dictionary<string, object>())
            {
                command.Parameters.AddWithValue(parameter.Key.TrimStart('@'), ToDbValue(parameter.Value));
            }
            return command;
        }

        private static object ToDbValue(object value)
        {
            if (value == null)
            {
                return DBNull.Value;
            }
            // Null becomes DBNull.Value for SQL NULL, and an enum becomes its underlying integer,
            // so an int-backed enum member goes to the database as a plain int.
            return value is Enum ? Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType())) : value;
        }

        private string AddParameter(IDictionary<string, object> parameters, object value)
        {
            // Within one dictionary, successive calls get indexes 0, 1, 2 and so on; the returned
            // name is spliced into the SQL text.
            var name = syntax.ParameterName(parameters.Count);
            parameters.Add(name, value);
            return name;
        }

        private string Table(Type type)
        {
            // Only the type's simple name is used, so types with the same name in different
            // namespaces share a table.
            return syntax.QuoteIdentifier(type.Name);
        }

        private static IList<PropertyInfo> Columns(Type type)
        {
            // Inherited public properties are included, and their order here is also the column
            // order of an INSERT.
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(property => property.CanRead && property.CanWrite && IsScalar(property.PropertyType)
                                   && property.GetCustomAttribute<IgnoreAttribute>() == null
                                   && property.GetCustomAttribute<NotMappedAttribute>() == null)
                .ToList();
        }

        private static bool IsScalar(Type type)
        {
            // Unwraps Nullable first; class and collection properties other than string fail the
            // test, so they never become columns.
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(Guid)
                   || type == typeof(DateTime) || type == typeof(DateTimeOffset) || type == typeof(TimeSpan);
        }

        private static PropertyInfo KeyOf(Type type)
        {
            var columns = Columns(type);
            // A [Key] property wins; otherwise the first property named "Id" or the type name plus
            // "Id" (ServerId for a type Server) is used. Only mapped columns are searched, so a
            // [Key] on an ignored property does not count.
            var key = columns.FirstOrDefault(property => property.GetCustomAttribute<KeyAttribute>() != null)
                      ?? columns.FirstOrDefault(property => property.Name == "Id" || property.Name == type.Name + "Id");
            if (key == null)
            {
                throw new InvalidOperationException(string.Format("{0} has no key property.", type.Name));
            }
            return key;
        }

        private static bool IsGenerated(PropertyInfo property)
        {
            var generated = property.GetCustomAttribute<DatabaseGeneratedAttribute>();
            // Only Identity counts; a Computed or None key is inserted from the entity's value.
            return generated != null && generated.DatabaseGeneratedOption == DatabaseGeneratedOption.Identity;
        }

        private NpgsqlConnection Open()
        {
            // The schema check runs before every connection, but after the first success for a
            // connection string it is a set lookup under the lock.
            EnsureSchema();
            var connection = new NpgsqlConnection(connectionString);
            connection.Open();
            return connection;
        }

        private void EnsureSchema()
        {
            lock (schemaLock)
            {
                if (schemaReady.Contains(connectionString))
                {
                    return;
                }

                var target = new NpgsqlConnectionStringBuilder(connectionString);
                // Same server and credentials, but connected to the "postgres" database with
                // pooling off, so this maintenance connection really closes after use.
                var admin = new NpgsqlConnectionStringBuilder(connectionString) { Database = "postgres", Pooling = false };
                using (var connection = new NpgsqlConnection(admin.ConnectionString))
                {
                    connection.Open();
                    using (var exists = new NpgsqlCommand("SELECT 1 FROM pg_database WHERE datname = @name", connection))
                    {
                        exists.Parameters.AddWithValue("name", target.Database);
                        // No row means the target database does not exist yet, so it is created
                        // under its quoted name.
                        if (exists.ExecuteScalar() == null)
                        {
                            using (var create = new NpgsqlCommand("CREATE DATABASE " + syntax.QuoteIdentifier(target.Database), connection))
                            {
                                create.ExecuteNonQuery();
                            }
                        }
                    }
                }

                using (var connection = new NpgsqlConnection(connectionString))
                {
                    connection.Open();
                    var assembly = typeof(SqlServerRepository).Assembly;
                    // Every embedded resource whose name starts with "Schema." runs, in ordinal
                    // name order. The scripts run again on each process's first use of a
                    // connection string, so each one has to succeed against a database that
                    // already holds its objects.
                    foreach (var name in assembly.GetManifestResourceNames().Where(name => name.StartsWith("Schema.")).OrderBy(name => name, StringComparer.Ordinal))
                    {
                        using (var reader = new StreamReader(assembly.GetManifestResourceStream(name)))
                        using (var command = new NpgsqlCommand(reader.ReadToEnd(), connection))
                        {
                            command.ExecuteNonQuery();
                        }
                    }
                }

                // This is marked only after the database check and every script succeed; an
                // exception leaves the string unmarked, so the next Open tries again.
                schemaReady.Add(connectionString);
            }
        }

        #endregion
    }
}
