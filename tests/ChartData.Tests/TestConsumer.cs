using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using SysaVo.WinForms.Data;

namespace ChartData.Tests
{
    /// <summary>
    /// The host's part of a data consumer (the chart's DataSourceSettings plays it in the
    /// program): it names a binding control and data member and keeps what a read returns.
    /// </summary>
    internal sealed class TestConsumer : DataConsumer
    {
        public Control Control;
        public string Member;
        public DataFieldCollection ReadFields;
        public List<object> Items;
        public int Changes;

        protected override Control BindingControl { get { return Control; } }

        protected override string DataMember { get { return Member; } }

        protected override void OnReadData()
        {
            ReadFields = GetDataFields();
            Items = GetItems(ReadFields).Cast<object>().ToList();
        }

        protected override void OnDataChanged(object sender, ListChangedEventArgs e)
        {
            Changes++;
        }

        public new bool Error { get { return base.Error; } }

        public IEnumerable Range(int start, int count) { return GetItemRange(start, count, false); }

        /// <summary>Reads the data and returns field <paramref name="id"/> of every item.</summary>
        public List<object> Column(string id)
        {
            ReadData();
            DataField field = ReadFields.Find(id);
            return Items.Select(field.GetValue).ToList();
        }
    }
}
