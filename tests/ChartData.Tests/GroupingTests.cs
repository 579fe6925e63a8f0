/*
 * Checks how data fields group rows and aggregate each group, using a five-row table in which one
 * row has no amount. Each test hands the Groups helper a setup action that picks a field's group
 * membership or aggregation method. The helper fills fields from the source's schema, adds a Count
 * field, groups by one field through an analysis transformer, reads the data, and returns each
 * group's title with one field's value. Values are read through the fields the read returned, not
 * the ones setup configured. The last tests check time-span formatting and grouping fields
 * restored from saved IDs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Xunit;
using SysaVo.WinForms.Data;
using SysaVo.WinForms.Data.Internal;

namespace ChartData.Tests
{
    /// <summary>Data fields group their values and aggregate each group.</summary>
    public class GroupingTests
    {
        /// <summary>
        /// The amounts are 3, 12, 17, 25 and null, and Paid is true for the 3, 17 and 25 rows, so
        /// the Paid groups are {12, null} and {3, 17, 25}. Several tests' expected counts, sums and
        /// averages follow from these rows, so changing a row changes them.
        /// </summary>
        internal static DataTable Visits()
        {
            var table = new DataTable();
            table.Columns.Add("Amount", typeof(double));
            table.Columns.Add("When", typeof(DateTime));
            table.Columns.Add("Took", typeof(TimeSpan));
            table.Columns.Add("Paid", typeof(bool));
            table.Rows.Add(3.0, new DateTime(2024, 1, 2), TimeSpan.FromMinutes(5), true);
            table.Rows.Add(12.0, new DateTime(2024, 1, 10), TimeSpan.FromMinutes(50), false);
            table.Rows.Add(17.0, new DateTime(2024, 1, 30), TimeSpan.FromMinutes(10), true);
            table.Rows.Add(25.0, new DateTime(2024, 2, 5), TimeSpan.FromHours(2), true);
            table.Rows.Add(DBNull.Value, new DateTime(2024, 2, 6), TimeSpan.FromMinutes(1), false);
            return table;
        }

        /// <summary>Reads <paramref name="table"/> grouped by <paramref name="groupBy"/>: title and the given field's value per group.</summary>
        internal static List<KeyValuePair<string, object>> Groups(object table, string groupBy, Action<TestConsumer> setup, string value)
        {
            // FillFromSchema makes one field per column before setup runs, so setup can Find and
            // configure them. Count is added before setup, so setup can find it as well.
            var consumer = new TestConsumer { DataSource = table };
            consumer.FillFromSchema();
            consumer.DataFields.Add(new CountDataField { ID = "Count" });
            setup(consumer);
            var transformer = new AnalysisDataTransformer();
            // The grouping field is looked up after setup, so it carries whatever membership setup
            // gave it.
            transformer.Grouping.Add(consumer.DataFields.Find(groupBy));
            consumer.Transformers.Add(transformer);
            consumer.ReadData();
            // Stops the test at a failed read, before any group value is checked.
            Assert.False(consumer.Error);
            // The value field is looked up among the fields the read returned. Every item is cast
            // to IDataGroup, so a read that yields anything other than groups fails here.
            DataField field = consumer.ReadFields.Find(value);
            return consumer.Items.Cast<IDataGroup>().Select(g => new KeyValuePair<string, object>(g.Title, field.GetValue(g))).ToList();
        }

        [Fact]
        public void NumericFixedSizeIntervalsSumAndCount()
        {
            Action<TestConsumer> tens = c =>
            {
                var grouping = NumericDataField.GroupMemberships.FixedSizeInterval;
                grouping.Size = 10;
                c.DataFields.Find("Amount").GroupMembership = grouping;
            };
            // With a size of 10, 3 falls in [0,10), 12 and 17 in [10,20), and 25 in [20,30). After
            // the null group this gives the counts 1, 1, 2, 1.
            var counts = Groups(Visits(), "Amount", tens, "Count");
            // The row without an amount sorts first, in a group of its own.
            Assert.Equal(new object[] { 1, 1, 2, 1 }, counts.Select(g => (object)Convert.ToInt32(g.Value)));
            Assert.Equal(Resources.NullGroupTitle, counts[0].Key);
            // Amounts are summed per Paid value. The false group is 12, with the null skipped, and
            // the true group is 3 + 17 + 25 = 45. False sorts first.
            var sums = Groups(Visits(), "Paid", c => ((NumericDataField)c.DataFields.Find("Amount")).AggregationMethod = NumericDataField.AggregationMethods.Sum, "Amount");
            Assert.Equal(new[] { 12.0, 45.0 }, sums.Select(g => Convert.ToDouble(g.Value)));
        }

        [Fact]
        public void NumericVariableSizeIntervals()
        {
            // Intervals are laid end to end from the origin: small covers 0 to 10 and holds 3, and
            // medium covers 10 to 20 and holds 12 and 17. Contains is used because 25 and the null
            // row land in groups this test does not check.
            var groups = Groups(Visits(), "Amount", c =>
            {
                var grouping = NumericDataField.GroupMemberships.VariableSizeInterval;
                grouping.Origin = 0;
                grouping.Intervals.Add(new DataField.IntervalDefinition<double>(10, "small"));
                grouping.Intervals.Add(new DataField.IntervalDefinition<double>(10, "medium"));
                c.DataFields.Find("Amount").GroupMembership = grouping;
            }, "Count");
            Assert.Contains(groups, g => g.Key == "small" && Convert.ToInt32(g.Value) == 1);
            Assert.Contains(groups, g => g.Key == "medium" && Convert.ToInt32(g.Value) == 2);
        }

        [Fact]
        public void DateTimeMonthsAverageAmount()
        {
            // Grouping by month gives one group for the three January rows and one for the two
            // February rows.
            var groups = Groups(Visits(), "When", c =>
            {
                c.DataFields.Find("When").GroupMembership = DateTimeDataField.GroupMemberships.Month;
                ((NumericDataField)c.DataFields.Find("Amount")).AggregationMethod = NumericDataField.AggregationMethods.Average;
            }, "Amount");
            Assert.Equal(2, groups.Count);
            Assert.Contains("Jan", groups[0].Key);
            // January averages 3, 12 and 17 to 32 / 3, about 10.667, which is checked to six
            // decimals.
            Assert.Equal(32.0 / 3, Convert.ToDouble(groups[0].Value), 6);
            // The February row without an amount is skipped but still counts for the average.
            Assert.Equal(12.5, Convert.ToDouble(groups[1].Value));
        }

        [Fact]
        public void DateTimeWeeksOfMonth()
        {
            // MergeMonths puts the same week number from different months into one group, which is
            // why the first weeks of January and February share a group.
            var groups = Groups(Visits(), "When", c =>
            {
                var weeks = DateTimeDataField.GroupMemberships.Week;
                weeks.MergeMonths = true;
                c.DataFields.Find("When").GroupMembership = weeks;
            }, "Count");
            // 2 Jan and 5/6 Feb fall in the first week of their months, 10 Jan in the second,
            // 30 Jan in the fifth.
            Assert.Equal(3, groups.Count);
            // Counts are sorted before the comparison, so the order of the groups does not matter.
            Assert.Equal(new[] { 3, 1, 1 }, groups.Select(g => Convert.ToInt32(g.Value)).OrderByDescending(n => n));
        }

        [Fact]
        public void WeeksOfDifferentMonthsAndYearsAreDifferentGroups()
        {
            var table = new DataTable();
            table.Columns.Add("When", typeof(DateTime));
            // The first week of December 2024 and the fourth of September 2025.
            table.Rows.Add(new DateTime(2024, 12, 2));
            table.Rows.Add(new DateTime(2025, 9, 22));
            // Without MergeMonths, each week group stays within its own month and year, so the two
            // rows give two groups.
            var groups = Groups(table, "When", c => c.DataFields.Find("When").GroupMembership = DateTimeDataField.GroupMemberships.Week, "Count");
            Assert.Equal(2, groups.Count);
        }

        [Fact]
        public void TimeSpanMaximumPerBooleanGroup()
        {
            // Maximum per Paid value: the true rows took 5 min, 10 min and 2 h, and the false rows
            // took 50 min and 1 min.
            var groups = Groups(Visits(), "Paid", c =>
            {
                ((TimeSpanDataField)c.DataFields.Find("Took")).AggregationMethod = TimeSpanDataField.AggregationMethods.Max;
            }, "Took");
            Assert.Equal(2, groups.Count);
            // g.Value is boxed, so TimeSpan.Equals(object) compares by value. Contains leaves the
            // order of the groups open.
            Assert.Contains(groups, g => TimeSpan.FromHours(2).Equals(g.Value));
            Assert.Contains(groups, g => TimeSpan.FromMinutes(50).Equals(g.Value));
        }

        /// <summary>
        /// A plain object whose nullable amount gives the list source a real null instead of
        /// DBNull.
        /// </summary>
        public class Reading
        {
            public double? Amount { get; set; }
        }

        [Fact]
        public void NullAmountsFormTheirOwnGroupOrTakeTheNullValue()
        {
            var readings = new[] { 3.0, 12, 17, 25, (double?)null }.Select(a => new Reading { Amount = a }).ToList();
            Action<TestConsumer> byValue = c => c.DataFields.Find("Amount").GroupMembership = NumericDataField.GroupMemberships.EqualValue;
            // Equal-value grouping gives one group per distinct amount plus one for the null, five
            // in all.
            var ignored = Groups(readings, "Amount", byValue, "Count");
            Assert.Equal(5, ignored.Count);
            // With AssumeValue the null reads as 3.0 and joins the 3.0 row. That leaves four
            // groups, the first (3.0) with a count of 2.
            var assumed = Groups(readings, "Amount", c =>
            {
                byValue(c);
                DataField amount = c.DataFields.Find("Amount");
                amount.NullUsage = NullUsage.AssumeValue;
                amount.NullValue = 3.0;
            }, "Count");
            Assert.Equal(4, assumed.Count);
            Assert.Equal(2, Convert.ToInt32(assumed[0].Value));
        }

        [Fact]
        public void IntervalEdgeBelongsToTheUpperInterval()
        {
            var table = Visits();
            // Setting the first amount to 10 puts it exactly on an interval edge. It joins 12 and
            // 17 in [10,20), so the counts become 1 for null, 3, then 1.
            table.Rows[0]["Amount"] = 10.0;
            var groups = Groups(table, "Amount", c =>
            {
                var grouping = NumericDataField.GroupMemberships.FixedSizeInterval;
                grouping.Size = 10;
                c.DataFields.Find("Amount").GroupMembership = grouping;
            }, "Count");
            Assert.Equal(new object[] { 1, 3, 1 }, groups.Select(g => (object)Convert.ToInt32(g.Value)));
        }

        [Fact]
        public void EmptyTableGivesNoGroups()
        {
            var table = Visits();
            // Clearing the rows keeps the columns, so the fields still come from the schema while
            // the read yields no items.
            table.Rows.Clear();
            Assert.Empty(Groups(table, "Amount", c => { }, "Count"));
        }
    
        [Fact]
        public void TimeSpansFormatDownToTheirPrecision()
        {
            var took = new TimeSpanDataField();
            // The value is one day, 2 hours, 3 minutes, 4 seconds and 500 ms. The format is
            // days:hours:minutes:seconds, with hours unpadded and minutes and seconds as two
            // digits.
            var value = new TimeSpan(1, 2, 3, 4, 500);
            took.Precision = TimeSpanDataField.TimeSpanPrecision.Millisecond;
            Assert.Equal("1:2:03:04.500", took.FormatValue(value));
            // Minute precision drops the seconds and milliseconds. A negative span gets one
            // leading minus in front of the whole value.
            took.Precision = TimeSpanDataField.TimeSpanPrecision.Minute;
            Assert.Equal("1:2:03", took.FormatValue(value));
            Assert.Equal("-0:0:05", took.FormatValue(TimeSpan.FromMinutes(-5)));
        }

        [Fact]
        public void GroupingSavedAsFieldIdsResolvesToTheConsumersFields()
        {
            var consumer = new TestConsumer { DataSource = Visits() };
            consumer.FillFromSchema();
            var transformer = new AnalysisDataTransformer();
            // The converter turns the saved text into a collection whose entry is a
            // ReferenceDataField, not the consumer's real field.
            var saved = (DataFieldCollection)new DataFieldReferenceListConverter(typeof(DataFieldCollection)).ConvertFrom(null, null, "Paid");
            Assert.IsType<ReferenceDataField>(saved[0]);
            transformer.Grouping.AddRange(saved);
            consumer.Transformers.Add(transformer);
            // Adding the transformer to the consumer replaces the reference with the consumer's
            // own Paid field, the very same instance.
            Assert.Same(consumer.DataFields.Find("Paid"), transformer.Grouping[0]);
            consumer.ReadData();
            // No Count field is added here. Paid has two values, so the read gives two groups.
            Assert.Equal(2, consumer.Items.Count);
        }
    }
}
