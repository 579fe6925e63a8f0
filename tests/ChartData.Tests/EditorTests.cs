/*
 * Opens data-field grouping editors on a shown form and drives them through their controls. Each
 * test fills a TestConsumer from the Visits source, sets a grouping on one field and adds the
 * editor from GetInputControls to a form. It then finds child controls with the recursive All
 * walk, changes one of them and checks that the change reached the grouping object.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using SysaVo.WinForms.Data;
using SysaVo.WinForms.Data.Internal;

namespace ChartData.Tests
{
    /// <summary>The group-membership and interval editors open (under Xvfb), show a field's groups and apply an edit.</summary>
    public class EditorTests
    {
        /// <summary>
        /// Walks the control tree depth first, yielding each child before its own descendants; the
        /// control passed in is not itself returned.
        /// </summary>
        private static IEnumerable<Control> All(Control control)
        {
            foreach (Control child in control.Controls)
            {
                yield return child;
                foreach (Control grandChild in All(child))
                    yield return grandChild;
            }
        }

        private static Control Open(DataField.IGroupMembership grouping, Form form)
        {
            Control editor = ((IGroupMembershipEx)grouping).GetInputControls();
            form.Controls.Add(editor);
            form.Show();
            // DoEvents processes pending window messages so the shown editor is set up before the
            // test reads its controls.
            Application.DoEvents();
            return editor;
        }

        [Fact]
        public void MonthGroupingEditorShowsTitleAndAppliesMergeYears()
        {
            var consumer = new TestConsumer { DataSource = GroupingTests.Visits() };
            consumer.FillFromSchema();
            DataField field = consumer.DataFields.Find("When");
            var months = DateTimeDataField.GroupMemberships.Month;
            field.GroupMembership = months;
            using (var form = new Form())
            {
                var editor = (GroupMembershipUserControl)Open(months, form);
                Assert.Equal(months.Title, editor.MacroEdit.Text);
                // The title can name the group key and the visible fields of the field's container.
                Assert.Subset(new HashSet<string>(editor.MacroEdit.Macros), new HashSet<string> { "Key", "Name", "Amount", "When", "Took", "Paid" });
                // Single also asserts that the month editor has exactly one check box; ticking it
                // writes straight through to MergeYears.
                CheckBox mergeYears = All(editor).OfType<CheckBox>().Single();
                Assert.Equal(Resources.UIMonthGroupingMergeYears, mergeYears.Text);
                mergeYears.Checked = true;
                Assert.True(months.MergeYears);
            }
        }

        [Fact]
        public void IntervalEditorShowsIntervalsAndEditsTheSelectedOne()
        {
            var consumer = new TestConsumer { DataSource = GroupingTests.Visits() };
            consumer.FillFromSchema();
            DataField field = consumer.DataFields.Find("Amount");
            var grouping = NumericDataField.GroupMemberships.VariableSizeInterval;
            field.GroupMembership = grouping;
            // Two intervals give two boxes in the strip, which are read from its non-public
            // Rectangles property.
            grouping.Intervals.Add(new DataField.IntervalDefinition<double>(10, "small"));
            grouping.Intervals.Add(new DataField.IntervalDefinition<double>(20, "large"));
            using (var form = new Form { Size = new Size(500, 300) })
            {
                Control editor = Open(grouping, form);
                Control strip = All(editor).Single(c => c.GetType().Name.StartsWith("IntervalEditUserControl"));
                var boxes = (List<Rectangle>)strip.GetType().GetProperty("Rectangles", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(strip, null);
                Assert.Equal(2, boxes.Count);

                // A click on the second box selects "large"; its title and size can then be edited.
                Point inside = new Point(boxes[1].X + boxes[1].Width / 2, boxes[1].Y + boxes[1].Height / 2);
                // The mouse-up goes to the strip's protected OnMouseUp at the centre of the second
                // box.
                strip.GetType().GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(strip, new object[] { new MouseEventArgs(MouseButtons.Left, 1, inside.X, inside.Y, 0) });
                TextBox title = All(editor).OfType<TextBox>().Single(t => t.Name == "m_textBoxGroupTitle");
                Assert.Equal("large", title.Text);
                // Editing the title box updates Intervals[1] at once, with no separate apply step.
                title.Text = "big";
                Assert.Equal("big", grouping.Intervals[1].Title);

                NumericUpDown origin = All(editor).OfType<NumericUpDown>().Single(n => n.Name == "m_numericUpDownOrigin");
                // The origin spinner also writes its value straight to the grouping's Origin.
                origin.Value = 5;
                Assert.Equal(5.0, grouping.Origin);
            }
        }
    }
}
