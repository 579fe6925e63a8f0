/*
 * Exercises SqlServerDataProvider against an in-memory SQLite database holding a three-row sales
 * table. xUnit builds a new instance for each test, so the constructor gives every test its own
 * freshly filled database on one open connection, and Dispose closes it. Consumer wraps a
 * SqliteDataAdapter in the provider and fills the fields from the schema it reports. One test
 * applies grouping, filtering and paging directly and inspects the SQL text of the non-public
 * NewQuery property. The others read rows through a TestConsumer.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using Mono.Data.Sqlite;
using Xunit;
using SysaVo.WinForms.Data;
using SysaVo.WinForms.Data.Expressions;
using SysaVo.WinForms.Data.Internal;

namespace ChartData.Tests
{
    /// <summary>
    /// SqlServerDataProvider reads the schema through its adapter's connection and builds
    /// T-SQL for grouping, filtering and paging. SQL Server can't be had: an in-memory SQLite
    /// database (Mono's provider, whose schema tables have SQL Server's shape and which reads
    /// [bracketed] names and row_number) gives the schema and runs what it can of the T-SQL; the
    /// built text is checked as text.
    /// </summary>
    public class SqlServerTests : IDisposable
    {
        /// <summary>
        /// An in-memory SQLite database exists only while its connection is open, so this
        /// connection is held for the test's whole lifetime and disposed only in Dispose.
        /// </summary>
        internal readonly SqliteConnection connection;

        public SqlServerTests()
        {
            connection = new SqliteConnection("Data Source=:memory:");
            connection.Open();
            using (var command = connection.CreateCommand())
            {
                // Three rows: North 10 and 5, South 20. The expected sums, orderings and columns
                // in the tests below all follow from these values.
                command.CommandText = "create table sales (id int primary key, region text not null, amount float not null);" +
                    "insert into sales values (1, 'North', 10.0), (2, 'South', 20.0), (3, 'North', 5.0)";
                command.ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
            connection.Dispose();
        }

        private static string Query(IDataProvider provider)
        {
            // NewQuery is non-public, so reflection reads the SQL text the provider has built so
            // far.
            return (string)typeof(SqlServerDataProvider).GetProperty("NewQuery", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(provider, null);
        }

        private TestConsumer Consumer(out IDataProvider provider)
        {
            var adapter = new SqliteDataAdapter("select * from sales", connection);
            // The provider takes the adapter as its source; its schema comes from the adapter's
            // select command on the shared connection.
            provider = SqlServerDataProvider.CreateFromDataSource(adapter);
            var consumer = new TestConsumer { DataSource = provider };
            consumer.FillFromSchema();
            return consumer;
        }

        [Fact]
        public void SchemaComesFromTheAdaptersCommand()
        {
            IDataProvider provider;
            var consumer = Consumer(out provider);
            Assert.Equal(new[] { "id", "region", "amount" }, consumer.DataFields.Select(f => f.ID));
            // The primary-key flag comes from the "id int primary key" column in the create
            // statement.
            Assert.True(((IDataBoundPropertyDescriptor)provider.GetItemProperties().Find("id", false)).IsPrimaryKey);
        }

        [Fact]
        public void GroupingFilteringAndPagingBuildOneTSqlQuery()
        {
            IDataProvider provider;
            var consumer = Consumer(out provider);
            var queryable = (IQueryableDataProvider)provider;
            var fields = consumer.DataFields;
            var amount = (NumericDataField)fields.Find("amount");
            amount.AggregationMethod = NumericDataField.AggregationMethods.Sum;
            var filter = new TreeFilteringCondition { Tree = new NumericGreaterThan(amount, 5) };
            // Each Apply method reports through its bool result whether it took the step into the
            // query. All three must succeed for the combined text checked below to exist.
            Assert.True(queryable.ApplyItemLevelFiltering(filter, fields));
            Assert.True(queryable.ApplyGroupping(SysaVo.WinForms.Internal.IndexableEnumerable<DataField>.FromArray(new[] { fields.Find("region") }), fields));
            // ApplyPaging(10, 5) skips ten rows and takes five. The text therefore selects row
            // numbers 11 through 15, with rows numbered in order of the grouping field.
            Assert.True(queryable.ApplyPaging(10, 5));
            string sql = Query(provider);
            // The aggregated column is aliased back to its own name, so the field reads it under
            // "amount".
            Assert.Contains("sum([amount]) as [amount]", sql);
            Assert.Contains("Group by [region]", sql);
            Assert.Contains("row_number() over(order by [region]) as ROW_NUMBER", sql);
            Assert.Contains("where [ROW_NUMBER] between 11 and 15", sql);
            // The filter value goes in as a parameter, not into the text.
            Assert.Contains("where ([amount] > @p0 )", sql);
        }

        [Fact]
        public void FilteredSortedQueryRunsAndReadsRows()
        {
            IDataProvider provider;
            var consumer = Consumer(out provider);
            var amount = (NumericDataField)consumer.DataFields.Find("amount");
            amount.SortDirection = SortDirection.Descending;
            var transformer = new AnalysisDataTransformer { ItemsFilter = new TreeFilteringCondition { Tree = new NumericGreaterThan(amount, 6) } };
            transformer.Sorting.Add(amount);
            consumer.Transformers.Add(transformer);
            // The amounts above 6 are South's 20 and North's 10. Sorted descending, the regions
            // come back South then North. This query actually runs on SQLite.
            Assert.Equal(new object[] { "South", "North" }, consumer.Column("region"));
        }

        [Fact]
        public void OtherAdaptersGoThroughDbDataAdapterProvider()
        {
            // A bare SqliteDataAdapter that has not gone through CreateFromDataSource is read by
            // the general adapter provider. Rows come back in table order.
            var consumer = new TestConsumer { DataSource = new SqliteDataAdapter("select * from sales", connection) };
            Assert.Equal(new object[] { 10.0, 20.0, 5.0 }, consumer.Column("amount"));
            Assert.Equal(new object[] { "North", "South", "North" }, consumer.Column("region"));
        }
    }
}
