/*
 * Tests the data access layer in two parts. First, SqlQueryProvider translates LINQ expression
 * trees over JobDTO into SQL, either with named parameters (GetQuery) or with the values written
 * into the text (GetQueryText). Second, the repository handed out by RepositoryContextFactory runs
 * insert, select, update and delete against the test database. Set gives an empty IQueryable that
 * serves only to build expression trees; nothing is ever enumerated from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brabefen.Cloud.Monitor.DataAccess;
using Brabefen.Cloud.Monitor.DataAccess.ExpressionParser;
using Brabefen.Cloud.Monitor.DataAccess.SqlServer;
using Brabefen.Cloud.Monitor.Job.Scheduler;
using Xunit;

namespace Cloud.Tests
{
    public class DataAccessTests
    {
        private static IQueryable<T> Set<T>()
        {
            return Enumerable.Empty<T>().AsQueryable();
        }

        [Fact]
        public void LinqFilters_BecomeParameterizedSql_AndRowsComeBackAsEntities()
        {
            // A fresh name on each run keeps rows left by earlier runs out of this test's selects
            // and out of its final delete.
            var name = "job-" + Guid.NewGuid().ToString("N");
            var provider = new SqlQueryProvider(new SqlSyntaxHelper());
            var query = provider.GetQuery(Set<JobDTO>().Where(j => j.Name == name && j.Enabled).OrderBy(j => j.LastRun).Take(5).Expression);

            // query.Key is the SQL text and query.Value holds its parameters. Each constant
            // becomes @p0, @p1 and so on in order of appearance, including the 5 passed to Take.
            Assert.Equal("SELECT * FROM \"JobDTO\" WHERE ((\"Name\" = @p0) AND (\"Enabled\" = @p1)) ORDER BY \"LastRun\" ASC LIMIT @p2", query.Key);
            Assert.Equal(new Dictionary<string, object> { { "@p0", name }, { "@p1", true }, { "@p2", 5 } }, query.Value);

            using (var repository = new RepositoryContextFactory().GetRepositoryContext(DataProvider.SqlServer, new Dictionary<string, object> { { "ConnectionString", Cloud.ConnectionString } }))
            {
                var later = repository.Insert(new JobDTO { Name = name, Enabled = true, LastRun = new DateTime(2024, 3, 2, 4, 5, 6), LastRunScheduled = new DateTime(2024, 3, 2) });
                var earlier = repository.Insert(new JobDTO { Name = name, Enabled = true, LastRun = new DateTime(2024, 3, 1), LastRunScheduled = new DateTime(2024, 3, 1) });
                repository.Insert(new JobDTO { Name = name, Enabled = false, LastRun = new DateTime(2024, 3, 3), LastRunScheduled = new DateTime(2024, 3, 3) });
                // Insert returns the entity with its generated JobDTOID filled in.
                Assert.True(later.JobDTOID > 0);

                var found = repository.Select<JobDTO>(Set<JobDTO>().Where(j => j.Name == name && j.Enabled).OrderBy(j => j.LastRun).Take(5).Expression);
                // The disabled third row is filtered out. The other two come back ordered by
                // LastRun, earliest first, so the row inserted second is listed first.
                Assert.Equal(new[] { earlier.JobDTOID, later.JobDTOID }, found.Select(j => j.JobDTOID));
                Assert.Equal(new DateTime(2024, 3, 2, 4, 5, 6), found.Last().LastRun);

                later.Enabled = false;
                repository.Update(later);
                Assert.False(repository.Select<JobDTO>(later.JobDTOID).Enabled);
                Assert.True(repository.Delete<JobDTO>(later.JobDTOID));
                // Selecting a deleted id gives an entity whose JobDTOID is 0, not null.
                Assert.Equal(0, repository.Select<JobDTO>(later.JobDTOID).JobDTOID);
                // Deleting a list returns how many rows were removed. Two rows with this name
                // remain: the earlier job and the disabled one.
                Assert.Equal(2, repository.Delete(repository.Select<JobDTO>(Set<JobDTO>().Where(j => j.Name == name).Expression)));
            }
        }

        [Fact]
        public void QueryText_WritesTheValuesIntoTheStatement()
        {
            var provider = new SqlQueryProvider(new SqlSyntaxHelper());
            var since = new DateTime(2024, 3, 1);

            // && binds tighter than ||, which the nested parentheses in the expected text reflect.
            // StartsWith becomes LIKE with a % suffix, and the quote inside the value is doubled.
            var text = provider.GetQueryText(Set<JobDTO>().Where(j => j.Name.StartsWith("O'B") || j.LastRun >= since && j.Name != null).Expression);

            Assert.Equal("SELECT * FROM \"JobDTO\" WHERE ((\"Name\" LIKE 'O''B%') OR ((\"LastRun\" >= '2024-03-01 00:00:00.000') AND (\"Name\" IS NOT NULL)))", text);
        }

        [Fact]
        public void ConditionsTheParserCannotTranslate_AreRejected()
        {
            var provider = new SqlQueryProvider(new SqlSyntaxHelper());

            // Member access beyond a plain column, such as string Length, and a projection through
            // Select both throw NotSupportedException instead of producing SQL.
            Assert.Throws<NotSupportedException>(() => provider.GetQuery(Set<JobDTO>().Where(j => j.Name.Length > 3).Expression));
            Assert.Throws<NotSupportedException>(() => provider.GetQuery(Set<JobDTO>().Select(j => j.Name).Expression));
        }

        [Fact]
        public void RepositoryFactory_HandsOutNoRepositoryForOtherProviders()
        {
            // Asked for the Odbc provider, the factory returns null rather than throwing.
            Assert.Null(new RepositoryContextFactory().GetRepositoryContext(DataProvider.Odbc, new Dictionary<string, object>()));
        }
    }
}
