/*
 * Checks that each kind of data source a consumer accepts yields the same three sales rows with
 * the same field types. Each test sets DataSource, plus Member where a data set holds several
 * tables, on a TestConsumer. Reading a column makes the consumer fill its fields and read the
 * items. AssertSales checks the amounts, the regions, and the Amount and Date field types, so each
 * source must describe those columns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using SysaVo.WinForms.Data;
using SysaVo.WinForms.Data.Internal;

namespace ChartData.Tests
{
    /// <summary>
    /// A plain object read by the list and object providers in place of table rows.
    /// </summary>
    public class Sale
    {
        public string Region { get; set; }
        public double Amount { get; set; }
        public DateTime Date { get; set; }
    }

    /// <summary>Each provider fills the fields from its schema and reads its rows back.</summary>
    public class ProviderTests
    {
        internal static DataTable SalesTable()
        {
            var table = new DataTable("Sales");
            table.Columns.Add("Region", typeof(string));
            table.Columns.Add("Amount", typeof(double));
            table.Columns.Add("Date", typeof(DateTime));
            table.Rows.Add("North", 10.0, new DateTime(2024, 1, 3));
            table.Rows.Add("South", 20.0, new DateTime(2024, 1, 20));
            table.Rows.Add("North", 5.0, new DateTime(2024, 2, 9));
            return table;
        }

        internal static List<Sale> Sales()
        {
            // Copies the table rows by column position: Region, Amount, Date.
            return SalesTable().Rows.Cast<DataRow>().Select(r => new Sale { Region = (string)r[0], Amount = (double)r[1], Date = (DateTime)r[2] }).ToList();
        }

        private static void AssertSales(TestConsumer consumer)
        {
            Assert.Equal(new object[] { 10.0, 20.0, 5.0 }, consumer.Column("Amount").Select(Convert.ToDouble).Cast<object>());
            Assert.Equal(new object[] { "North", "South", "North" }, consumer.Column("Region"));
            Assert.IsType<NumericDataField>(consumer.ReadFields.Find("Amount"));
            Assert.IsType<DateTimeDataField>(consumer.ReadFields.Find("Date"));
        }

        [Fact]
        public void DataTableAndDataSet()
        {
            AssertSales(new TestConsumer { DataSource = SalesTable() });
            var set = new DataSet();
            // A data set with one table and no Member is read from that table.
            set.Tables.Add(SalesTable());
            AssertSales(new TestConsumer { DataSource = set });
        }

        [Fact]
        public void DataViewKeepsItsFilterAndOrder()
        {
            // The view drops the 5.0 row and sorts the rest descending, and the consumer reads the
            // rows in the view's order.
            var view = new DataView(SalesTable(), "Amount > 6", "Amount DESC", DataViewRowState.CurrentRows);
            var consumer = new TestConsumer { DataSource = view };
            Assert.Equal(new object[] { 20.0, 10.0 }, consumer.Column("Amount"));
        }

        [Fact]
        public void ListOfObjects()
        {
            AssertSales(new TestConsumer { DataSource = Sales() });
            AssertSales(new TestConsumer { DataSource = new ListProvider(Sales()) });
            // Where gives a plain enumerable, not a list, so ObjectProvider has to enumerate it.
            AssertSales(new TestConsumer { DataSource = new ObjectProvider(Sales().Where(s => true)) });
        }

        [Fact]
        public void ListSourceWithDataMember()
        {
            var set = new DataSet();
            // An unrelated table comes first, so only Member or DataMember can select Sales.
            set.Tables.Add(new DataTable("Other"));
            set.Tables.Add(SalesTable());
            AssertSales(new TestConsumer { DataSource = set, Member = "Sales" });
            AssertSales(new TestConsumer { DataSource = new ListSourceProvider { ListSource = set, DataMember = "Sales" } });
        }

        [Fact]
        public void XmlDocument()
        {
            var xml = new XmlDataProvider();
            // The COLUMNS block gives the names and types. The NOTE element between rows is not a
            // ROW, and only three rows are expected.
            xml.LoadXml("<DATA><COLUMNS><COLUMN NAME=\"Region\" TYPE=\"String\"/><COLUMN NAME=\"Amount\" TYPE=\"Double\"/><COLUMN NAME=\"Date\" TYPE=\"Date\"/></COLUMNS>" +
                "<ROW Region=\"North\" Amount=\"10\" Date=\"1/3/2024\"/><NOTE/><ROW Region=\"South\" Amount=\"20\" Date=\"1/20/2024\"/><ROW Region=\"North\" Amount=\"5\" Date=\"2/9/2024\"/></DATA>");
            var consumer = new TestConsumer { DataSource = xml };
            AssertSales(consumer);
            // The second row's date text is read month first.
            Assert.Equal(new DateTime(2024, 1, 20), consumer.Column("Date")[1]);
        }

        [Fact]
        public void DelimitedText()
        {
            // The first line gives the column names. It gives no types, so this test checks only
            // the values, not the field types.
            var text = new TextProvider(new StringReader("Region,Amount\nNorth,10\nSouth,20\nNorth,5\n"));
            var consumer = new TestConsumer { DataSource = text };
            Assert.Equal(new object[] { 10.0, 20.0, 5.0 }, consumer.Column("Amount").Select(Convert.ToDouble).Cast<object>());
            Assert.Equal(new object[] { "North", "South", "North" }, consumer.Column("Region"));
        }

        [Fact]
        public void BindingManagerFollowsTheControlsBindingContext()
        {
            var form = new Form();
            // The form gets a BindingContext of its own. With a control set, the consumer reads
            // through that context's binding manager.
            form.BindingContext = new BindingContext();
            var table = SalesTable();
            var consumer = new TestConsumer { DataSource = table, Control = form };
            AssertSales(consumer);
            Assert.IsType<BindingManagerProvider>(GetProvider(consumer));
        }

        [Fact]
        public void DataReaderRowsAreKept()
        {
            // A data reader can move forward only once.
            var consumer = new TestConsumer { DataSource = SalesTable().CreateDataReader() };
            AssertSales(consumer);
            // A reader reads once: the provider keeps the rows for the next read.
            AssertSales(consumer);
        }

        private static object GetProvider(DataConsumer consumer)
        {
            // DataProvider is non-public, so it is read by reflection. If the property is renamed,
            // GetProperty returns null and this line throws.
            return typeof(DataConsumer).GetProperty("DataProvider", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(consumer, null);
        }
    }
}
