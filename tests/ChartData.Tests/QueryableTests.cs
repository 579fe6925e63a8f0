/*
 * Checks that when a consumer's data source is an IQueryable, the filter, sort and grouping of an
 * AnalysisDataTransformer become part of the LINQ query run by the QueryableProvider, not steps
 * applied afterwards to fetched items. Each test builds a consumer over ProviderTests.Sales
 * through Consumer and adds a transformer. It then reads the data and checks two things: the
 * values returned, and the text of provider.ModifiedQuery's expression tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Xunit;
using SysaVo.WinForms.Data;
using SysaVo.WinForms.Data.Expressions;
using SysaVo.WinForms.Data.Internal;

namespace ChartData.Tests
{
    /// <summary>A LINQ query as data source; filter, sort and group go into the query.</summary>
    public class QueryableTests
    {
        private static TestConsumer Consumer(out QueryableProvider provider)
        {
            var consumer = new TestConsumer { DataSource = ProviderTests.Sales().AsQueryable() };
            consumer.FillFromSchema();
            // DataProvider is a non-public instance property of DataConsumer, so reflection reads
            // it. The cast holds because an IQueryable source is served by a QueryableProvider.
            // FillFromSchema runs first so the tests can Find fields by ID.
            provider = (QueryableProvider)typeof(DataConsumer).GetProperty("DataProvider", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(consumer, null);
            return consumer;
        }

        [Fact]
        public void FilterAndSortGoIntoTheQuery()
        {
            QueryableProvider provider;
            var consumer = Consumer(out provider);
            var transformer = new AnalysisDataTransformer();
            transformer.ItemsFilter = new TreeFilteringCondition { Tree = new NumericGreaterThan((NumericDataField)consumer.DataFields.Find("Amount"), 6) };
            DataField amount = consumer.DataFields.Find("Amount");
            amount.SortDirection = SortDirection.Descending;
            transformer.Sorting.Add(amount);
            consumer.Transformers.Add(transformer);
            // Of the sales amounts only 20 and 10 exceed 6, and they come back in descending
            // order. Column calls ReadData, which is what runs the modified query.
            Assert.Equal(new object[] { 20.0, 10.0 }, consumer.Column("Amount"));
            // Expression.ToString renders the method calls in the tree. The presence of Where and
            // OrderByDescending therefore shows that the filter and sort were placed in the query
            // itself.
            string query = provider.ModifiedQuery.Expression.ToString();
            Assert.Contains("Where", query);
            Assert.Contains("OrderByDescending", query);
        }

        [Fact]
        public void GroupingGoesIntoTheQuery()
        {
            QueryableProvider provider;
            var consumer = Consumer(out provider);
            consumer.DataFields.Add(new CountDataField { ID = "Count" });
            var transformer = new AnalysisDataTransformer();
            transformer.Grouping.Add(consumer.DataFields.Find("Region"));
            ((NumericDataField)consumer.DataFields.Find("Amount")).AggregationMethod = NumericDataField.AggregationMethods.Sum;
            consumer.Transformers.Add(transformer);
            // ReadData is called directly because Column is not used here. Error staying false
            // shows that the grouped query ran.
            consumer.ReadData();
            Assert.False(consumer.Error);
            var groups = consumer.Items.Cast<IDataGroup>().ToList();
            Assert.Equal(new[] { "North", "South" }, groups.Select(g => g.Title));
            // ReadFields is the collection OnReadData kept, so values are read through the fields
            // of this read rather than through the DataFields set up above.
            Assert.Equal(new object[] { 15.0, 20.0 }, groups.Select(consumer.ReadFields.Find("Amount").GetValue));
            Assert.Equal(new object[] { 2, 1 }, groups.Select(consumer.ReadFields.Find("Count").GetValue));
            Assert.Contains("GroupBy", provider.ModifiedQuery.Expression.ToString());
            // A group reads its own rows back through a query of the source.
            Assert.Equal(2, groups[0].Count());
        }

        [Fact]
        public void LambdaFilterIsRewrittenOntoTheElementType()
        {
            QueryableProvider provider;
            var consumer = Consumer(out provider);
            // The lambda takes a string parameter named like the Region field rather than a sales
            // row. The assertion shows it still filters the rows: only South's amount of 20 is
            // left.
            Expression<Func<string, bool>> south = Region => Region == "South";
            consumer.Transformers.Add(new AnalysisDataTransformer { ItemsFilter = new LambdaFilteringCondition(south) });
            Assert.Equal(new object[] { 20.0 }, consumer.Column("Amount"));
        }
    }
}
