/*
 * Passes four call rows through a TestConsumer with an AnalysisDataTransformer and checks which
 * rows remain and in what order. It covers tree-built conditions, editor conditions, lambda and
 * delegate conditions, sorting and grouping. Read fills the fields from the schema and lets the
 * setup delegate configure the transformer with them. Only after that is the transformer added and
 * the data read. Other tests wire the consumer by hand to check error reporting, group expressions
 * and lookup of operations by key.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using Xunit;
using SysaVo.WinForms.Data;
using SysaVo.WinForms.Data.Expressions;
using SysaVo.WinForms.Data.Expressions.Internal;
using SysaVo.WinForms.Data.Internal;

namespace ChartData.Tests
{
    /// <summary>Filtering conditions, sorting expressions and grouping trees applied to rows.</summary>
    public class ExpressionTests
    {
        /// <summary>
        /// Cost and Ended are nullable so that null checks and a call without an end can be tested.
        /// </summary>
        public class Call
        {
            public string Caller { get; set; }
            public double? Cost { get; set; }
            public DateTime At { get; set; }
            public DateTime? Ended { get; set; }
        }

        /// <summary>
        /// Costs are 4, 12, none and 30. Rows 0 and 1 share a day; row 2 starts on the next day and
        /// row 3 two days after that. Rows 0, 2 and 3 last 30 minutes, 3 hours and 45 minutes, and
        /// row 1 has no end.
        /// </summary>
        internal static List<Call> Calls()
        {
            return new List<Call>
            {
                new Call { Caller = "Nora", Cost = 4, At = new DateTime(2024, 3, 1, 9, 0, 0), Ended = new DateTime(2024, 3, 1, 9, 30, 0) },
                new Call { Caller = "Sam", Cost = 12, At = new DateTime(2024, 3, 1, 17, 0, 0), Ended = null },
                new Call { Caller = "Nils", Cost = null, At = new DateTime(2024, 3, 2, 8, 0, 0), Ended = new DateTime(2024, 3, 2, 11, 0, 0) },
                new Call { Caller = "Ada", Cost = 30, At = new DateTime(2024, 3, 4, 12, 0, 0), Ended = new DateTime(2024, 3, 4, 12, 45, 0) },
            };
        }

        /// <summary>Callers of the rows the transformer keeps, in its order.</summary>
        private static List<object> Read(Action<AnalysisDataTransformer, DataFieldCollection> setup)
        {
            var consumer = new TestConsumer { DataSource = Calls() };
            consumer.FillFromSchema();
            var transformer = new AnalysisDataTransformer();
            setup(transformer, consumer.DataFields);
            consumer.Transformers.Add(transformer);
            consumer.ReadData();
            Assert.False(consumer.Error);
            // The caller field is taken from ReadFields, the fields as they are after the
            // transformer ran.
            DataField caller = consumer.ReadFields.Find("Caller");
            return consumer.Items.Select(caller.GetValue).ToList();
        }

        private static IFilteringCondition Where(IOperand<bool> tree)
        {
            return new TreeFilteringCondition { Tree = tree };
        }

        [Fact]
        public void NumericAndStringComparisons()
        {
            // Above 10 keeps costs 12 and 30, and the row without a cost fails. Starts-with "N"
            // keeps rows 0 and 2.
            Assert.Equal(new object[] { "Sam", "Ada" }, Read((t, f) => t.ItemsFilter = Where(new NumericGreaterThan((NumericDataField)f.Find("Cost"), 10))));
            Assert.Equal(new object[] { "Nora", "Nils" }, Read((t, f) => t.ItemsFilter = Where(new StringStartsWith((StringDataField)f.Find("Caller"), "N"))));
        }

        [Fact]
        public void DateTimeComparisonsAndSameDay()
        {
            // From midnight of row 2's day onward keeps rows 2 and 3. SameDay ignores the time, so
            // a late-evening value on row 0's day keeps rows 0 and 1.
            Assert.Equal(new object[] { "Nils", "Ada" }, Read((t, f) => t.ItemsFilter = Where(new DateTimeGreaterThanEqual((DateTimeDataField)f.Find("At"), new DateTime(2024, 3, 2)))));
            Assert.Equal(new object[] { "Nora", "Sam" }, Read((t, f) => t.ItemsFilter = Where(new DateTimeSameDay((DateTimeDataField)f.Find("At"), new DateTime(2024, 3, 1, 23, 0, 0)))));
        }

        [Fact]
        public void OnOrBeforeADayKeepsTheWholeDay()
        {
            // At Day level the bound covers the whole day. Row 1 at 17:00 is kept although the
            // bound's time is 10:00.
            Assert.Equal(new object[] { "Nora", "Sam" }, Read((t, f) => t.ItemsFilter = new DateTimeLessThanEqualEditor.LessThanEqualDateTimeCondition
                { DataField = f.Find("At"), Value = new DateTime(2024, 3, 1, 10, 0, 0), Level = DateTimeLevel.Day }));
        }

        [Fact]
        public void AWeekdayComparedWithADateTakesThatDatesWeekday()
        {
            // 4 March 2024 is a Monday.
            Assert.Equal(new object[] { "Ada" }, Read((t, f) => t.ItemsFilter = FilterConditionCollection.Create(Where(new NumericEqual(
                new DateTimeDayOfWeek((DateTimeDataField)f.Find("At")), new DateTimeDayOfWeek((DateTimeLeaf)new DateTime(2024, 3, 4)))), f)));
        }

        [Fact]
        public void NullChecksAndDurations()
        {
            // Only row 2 has no cost.
            Assert.Equal(new object[] { "Nils" }, Read((t, f) => t.ItemsFilter = Where(new NumericIsNull((NumericDataField)f.Find("Cost")))));
            // Calls that ended within an hour of their start.
            Assert.Equal(new object[] { "Nora", "Ada" }, Read((t, f) => t.ItemsFilter = Where(new DateTimeWithin1Hour(
                new DateTimeLeaf { Value = (DateTimeDataField)f.Find("At") }, new DateTimeLeaf { Value = (DateTimeDataField)f.Find("Ended") }))));
        }

        [Fact]
        public void LambdaConditionReadsFieldsByParameterName()
        {
            // The parameter name must match a field ID. Three-letter callers pass, which is rows 1
            // and 3.
            Expression<Func<string, bool>> shortName = Caller => Caller.Length <= 3;
            Assert.Equal(new object[] { "Sam", "Ada" }, Read((t, f) => t.ItemsFilter = new LambdaFilteringCondition(shortName)));
        }

        [Fact]
        public void LambdaConditionMustReturnBoolean()
        {
            Expression<Func<string, int>> length = Caller => Caller.Length;
            // A lambda that does not return bool is rejected when the condition is built.
            Assert.Throws<ArgumentException>(() => new LambdaFilteringCondition(length));
        }

        [Fact]
        public void LambdaParameterWithoutFieldIsAnError()
        {
            // No field matches this parameter. Building the condition succeeds, but ReadData sets
            // Error.
            Expression<Func<string, bool>> unknown = Name => Name.Length > 0;
            var consumer = new TestConsumer { DataSource = Calls() };
            var transformer = new AnalysisDataTransformer { ItemsFilter = new LambdaFilteringCondition(unknown) };
            consumer.FillFromSchema();
            consumer.Transformers.Add(transformer);
            consumer.ReadData();
            Assert.True(consumer.Error);
        }

        [Fact]
        public void SortingByFieldsAndExpressions()
        {
            Assert.Equal(new object[] { "Ada", "Sam", "Nora", "Nils" }, Read((t, f) =>
            {
                // Descending cost gives 30, 12, 4, with the row without a cost last.
                f.Find("Cost").SortDirection = SortDirection.Descending;
                t.Sorting.Add(f.Find("Cost"));
            }));
            Expression<Func<string, IComparable>> lastLetter = Caller => Caller.Substring(Caller.Length - 1);
            // The expected order applies the same last-letter rule through OrderBy instead of a
            // literal list.
            Assert.Equal(new[] { "Nora", "Sam", "Ada", "Nils" }.OrderBy(n => n.Substring(n.Length - 1)).Cast<object>(),
                Read((t, f) => t.SortingExpression = new LambdaSortingExpression(lastLetter)));
            // An ascending tree sort puts the row without a cost first, then 4, 12 and 30.
            Assert.Equal(new object[] { "Nils", "Nora", "Sam", "Ada" }, Read((t, f) => t.SortingExpression = new TreeSortingExpression { Tree = new NumericLeaf { Value = (NumericDataField)f.Find("Cost") } }));
        }

        [Fact]
        public void TreeGroupingExpressionGivesEachRowItsIntervalStart()
        {
            var consumer = new TestConsumer { DataSource = Calls() };
            consumer.ReadData();
            var cost = (NumericDataField)consumer.ReadFields.Find("Cost");
            var grouping = NumericDataField.GroupMemberships.FixedSizeInterval;
            grouping.Size = 10;
            cost.GroupMembership = grouping;
            bool supported;
            // With intervals of size 10, costs 4, 12 and 30 start at 0, 10 and 30. Row 2 has no
            // cost and is left out of the check.
            var expression = (TreeGroupingExpression)cost.GroupMembership.GetGroupExpression(consumer.ReadFields, SortDirection.Ascending, out supported);
            Assert.True(supported);
            // The tree is bound to ReadFields before it evaluates rows.
            expression.Tree.UpdateDataFields(consumer.ReadFields);
            var starts = consumer.Items.Select(row => (object)expression.Tree.GetValue(row)).ToList();
            Assert.Equal(new object[] { 0.0, 10.0, 30.0 }, new[] { starts[0], starts[1], starts[3] });
        }

        [Fact]
        public void GroupFilterAndThresholdKeepOrCollectGroups()
        {
            var consumer = new TestConsumer { DataSource = Calls() };
            consumer.FillFromSchema();
            consumer.DataFields.Add(new CountDataField { ID = "Count" });
            DataField at = consumer.DataFields.Find("At");
            at.GroupMembership = DateTimeDataField.GroupMemberships.EqualDate;
            var transformer = new AnalysisDataTransformer();
            transformer.Grouping.Add(at);
            // Grouping by date gives groups of 2, 1 and 1 rows. Only the group with more than one
            // row survives, and its count is 2.
            transformer.GroupsFilter = new DelegateFilteringCondition((row, fields) => Convert.ToInt32(fields.Find("Count").GetValue(row)) > 1);
            consumer.Transformers.Add(transformer);
            consumer.ReadData();
            Assert.Single(consumer.Items);
            Assert.Equal(2, Convert.ToInt32(consumer.ReadFields.Find("Count").GetValue(consumer.Items[0])));
        }

        [Fact]
        public void UnknownOperationKeyIsRejected()
        {
            IOperand operand;
            // sameDay has no string version, builds DateTimeSameDay for DateTime, and an unknown
            // key throws.
            Assert.False(OperationBuilder.TryBuildOperation("sameDay", typeof(string), out operand));
            Assert.IsType<DateTimeSameDay>(OperationBuilder.BuildOperation("sameDay", typeof(DateTime)));
            Assert.ThrowsAny<Exception>(() => OperationBuilder.BuildOperation("noSuchOperation", typeof(double)));
        }

        [Fact]
        public void MonthAndYearBoundsCompareWholeMonthsInOrder()
        {
            // All calls are in March 2024: February 2025 is a later month, April 2023 an earlier one.
            var all = new object[] { "Nora", "Sam", "Nils", "Ada" };
            // The upper bound's month number 2 is below the rows' month 3 but in a later year. The
            // lower bound's 4 is above it but in an earlier year. Keeping every row shows that the
            // year decides before the month.
            Assert.Equal(all, Read((t, f) => t.ItemsFilter = new DateTimeLessThanEqualEditor.LessThanEqualDateTimeCondition
                { DataField = f.Find("At"), Value = new DateTime(2025, 2, 1), Level = DateTimeLevel.MonthAndYear }));
            Assert.Equal(all, Read((t, f) => t.ItemsFilter = new DateTimeGreaterThanEqualEditor.GreaterThanEqualDateTimeCondition
                { DataField = f.Find("At"), Value = new DateTime(2023, 4, 1), Level = DateTimeLevel.MonthAndYear }));
        }
    }
}
