/*
 * Edits a variable-size interval grouping through an interval strip plus origin, title and size
 * boxes. Setting GroupMembership passes the grouping to the strip, fills the origin box and
 * attaches the handlers. From then on, the strip's selection events decide what the title and size
 * boxes edit: the selected interval, or the title of the lower or upper group. Each selection
 * handler detaches the box handlers while it fills the boxes and reattaches them afterwards, so
 * only user edits reach the grouping. A size edit shifts the later intervals, so the strip is
 * redrawn and the range label is recomputed by walking the intervals from Origin.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SysaVo.WinForms.Data
{
    /// <summary>
    /// Edits a VariableSizeIntervalGrouping: the origin, plus the title and size of the interval
    /// selected in the interval strip, or the titles of the lower and upper groups.
    /// </summary>
    internal class NumericVariableSizeIntervalGroupMembershipUserControl : UserControl
    {
        /// <summary>
        /// Holds the grouping last passed to the setter. The handlers cast it back to
        /// VariableSizeIntervalGrouping, so it must be of that type.
        /// </summary>
        private DataField.IGroupMembership m_groupMembership;

        /// <summary>
        /// At most one of these flags is set. When one is, the title box edits LowerGroupTitle or
        /// UpperGroupTitle instead of an interval title.
        /// </summary>
        private bool m_lowerGroupSelected;

        private bool m_upperGroupSelected;

        private IContainer components;

        private Label m_labelOrigin;

        private Label m_labelGroupSize;

        private NumericUpDown m_numericUpDownOrigin;

        private TextBox m_textBoxGroupTitle;

        private Label m_labelGroupTitle;

        private NumericUpDown m_numericUpDownSize;

        private Button m_buttonDelete;

        private Label m_labelIntervalRange;

        /// <summary>
        /// The interval strip raises the selection events and keeps the selected interval. Its
        /// GroupMembership supplies the Origin and Intervals used for the range label.
        /// </summary>
        private IntervalEditUserControl<double, double> m_intervalEditUserControl;

        public NumericVariableSizeIntervalGroupMembershipUserControl()
        {
            this.InitializeComponent();
            // Dock Fill makes the control fill its parent instead of keeping the fixed Size set by
            // the designer code.
            AutoSize = true;
            Dock = DockStyle.Fill;
        }

        public DataField.IGroupMembership GroupMembership
        {
            get
            {
                return m_groupMembership;
            }
            set
            {
                m_groupMembership = value;
                // A grouping of any other type throws here, after m_groupMembership has already
                // been assigned.
                NumericDataField.VariableSizeIntervalGrouping m_group = (NumericDataField.VariableSizeIntervalGrouping)value;
                // The handlers are attached before the grouping is handed to the strip, so
                // selection events it raises while loading are handled.
                m_intervalEditUserControl.SelectedIntervalChanged += IntervalEditUserControl_SelectedIntervalChanged;
                m_intervalEditUserControl.UpperGroupSelected += IntervalEditUserControl_UpperGroupSelected;
                m_intervalEditUserControl.LowerGroupSelected += IntervalEditUserControl_LowerGroupSelected;

                m_intervalEditUserControl.GroupMembership = m_group;
                m_labelOrigin.Text = Resources.UIGroupingOrigin;
                m_labelGroupTitle.Text = Resources.UIGroupingGroupTitle;
                m_labelGroupSize.Text = Resources.UIGroupingSize;
                // The origin box has no explicit minimum, so a negative origin throws here.
                m_numericUpDownOrigin.Value = (decimal)m_group.Origin;
                m_numericUpDownOrigin.ValueChanged += delegate (object sender, EventArgs args)
                {
                    m_group.Origin = (double)m_numericUpDownOrigin.Value;
                };
                // The size and title boxes are not filled here. The selection handlers fill them
                // when the strip reports a selection.
                m_numericUpDownSize.ValueChanged += NumericUpDownSize_ValueChanged;
                m_textBoxGroupTitle.TextChanged += TextBoxGroupTitle_TextChanged;
                if (m_group.OriginMode == IntervalOriginMode.FirstRecord)
                {
                    // The label is only removed from Controls. The handlers still set its Text.
                    Controls.Remove(m_labelIntervalRange);
                }
                // Precision sets how many decimals both boxes show. It is applied after the origin
                // value is loaded.
                NumericDataField ndf = (NumericDataField)m_group.DataField;
                m_numericUpDownSize.DecimalPlaces = ndf.Precision;
                m_numericUpDownOrigin.DecimalPlaces = ndf.Precision;
            }
        }

        /// <summary>
        /// Points the title box at LowerGroupTitle. Size and delete are disabled because only a
        /// title applies to the lower group, and the range label is cleared.
        /// </summary>
        private void IntervalEditUserControl_LowerGroupSelected(object sender, EventArgs e)
        {
            m_labelIntervalRange.Text = string.Empty;
            m_upperGroupSelected = false;
            m_lowerGroupSelected = true;
            m_textBoxGroupTitle.Enabled = true;
            m_numericUpDownSize.Enabled = false;
            m_buttonDelete.Enabled = false;
            // Detached while the stored title is shown, so showing it does not write it back.
            m_textBoxGroupTitle.TextChanged -= TextBoxGroupTitle_TextChanged;
            m_textBoxGroupTitle.Text = ((NumericDataField.VariableSizeIntervalGrouping)m_groupMembership).LowerGroupTitle;
            m_textBoxGroupTitle.TextChanged += TextBoxGroupTitle_TextChanged;
        }

        /// <summary>
        /// Works the same as the lower-group handler, but for UpperGroupTitle.
        /// </summary>
        private void IntervalEditUserControl_UpperGroupSelected(object sender, EventArgs e)
        {
            m_labelIntervalRange.Text = string.Empty;
            m_upperGroupSelected = true;
            m_lowerGroupSelected = false;
            m_textBoxGroupTitle.Enabled = true;
            m_numericUpDownSize.Enabled = false;
            m_buttonDelete.Enabled = false;
            m_textBoxGroupTitle.TextChanged -= TextBoxGroupTitle_TextChanged;
            m_textBoxGroupTitle.Text = ((NumericDataField.VariableSizeIntervalGrouping)m_groupMembership).UpperGroupTitle;
            m_textBoxGroupTitle.TextChanged += TextBoxGroupTitle_TextChanged;
        }

        /// <summary>
        /// Titles go to the upper group first, then the lower group, then the selected interval.
        /// Nothing is written when none of these is selected.
        /// </summary>
        private void TextBoxGroupTitle_TextChanged(object sender, EventArgs e)
        {
            // Every text change writes the whole current box text to the chosen target.
            NumericDataField.VariableSizeIntervalGrouping ngroup =
((NumericDataField.VariableSizeIntervalGrouping)m_groupMembership);
            if (m_upperGroupSelected)
            {
                ngroup.UpperGroupTitle = m_textBoxGroupTitle.Text;
                return;
            }
            if (m_lowerGroupSelected)
            {
                ngroup.LowerGroupTitle = m_textBoxGroupTitle.Text;
                return;
            }
            if (m_intervalEditUserControl.SelectedInterval != null)
            {
                m_intervalEditUserControl.SelectedInterval.Title = m_textBoxGroupTitle.Text;
                // UpdateIntervals makes the strip show the new title.
                m_intervalEditUserControl.UpdateIntervals();
            }
        }

        private void NumericUpDownSize_ValueChanged(object sender, EventArgs e)
        {
            // When no interval is selected, a size change is ignored and nothing is written.
            if (m_intervalEditUserControl.SelectedInterval != null)
            {
                // A new size moves the end of this interval and the start of every later one, so
                // the strip and the range are refreshed.
                m_intervalEditUserControl.SelectedInterval.Size = (double)m_numericUpDownSize.Value;
                m_intervalEditUserControl.UpdateIntervals();
                m_labelIntervalRange.Text = GetIntervalString();
            }
        }

        /// <summary>
        /// Clears both group flags so the title box edits the interval again. The size box, title
        /// box and delete button are enabled only while an interval is selected.
        /// </summary>
        private void IntervalEditUserControl_SelectedIntervalChanged(object sender, EventArgs e)
        {
            m_lowerGroupSelected = false;
            m_upperGroupSelected = false;
            bool enabled = m_intervalEditUserControl.SelectedInterval != null;
            m_numericUpDownSize.Enabled = enabled;
            m_textBoxGroupTitle.Enabled = enabled;
            m_buttonDelete.Enabled = enabled;
            // Detached so that filling the boxes from the selection does not write those values
            // back into the interval.
            m_numericUpDownSize.ValueChanged -= NumericUpDownSize_ValueChanged;
            m_textBoxGroupTitle.TextChanged -= TextBoxGroupTitle_TextChanged;
            if (enabled)
            {
                // A negative interval size throws here, because the size box keeps its default
                // minimum of 0.
                m_numericUpDownSize.Value = (decimal)m_intervalEditUserControl.SelectedInterval.Size;
                m_textBoxGroupTitle.Text = m_intervalEditUserControl.SelectedInterval.Title;
                m_labelIntervalRange.Text = GetIntervalString();
            }
            else
            {
                // 0 shows that no interval is selected. The box's default minimum allows this
                // value.
                m_numericUpDownSize.Value = 0;
                m_textBoxGroupTitle.Text = string.Empty;
                m_labelIntervalRange.Text = string.Empty;
            }
            // Reattached after both branches, so the next user edit is written again.
            m_numericUpDownSize.ValueChanged += NumericUpDownSize_ValueChanged;
            m_textBoxGroupTitle.TextChanged += TextBoxGroupTitle_TextChanged;
        }

        /// <summary>
        /// Intervals lie end to end from Origin. With origin 10, sizes 5, 3 and 4, and the third
        /// selected, this gives "18 - 22". If the selection is not in the list, end stays 0.
        /// </summary>
        private string GetIntervalString()
        {
            double start = m_intervalEditUserControl.GroupMembership.Origin;
            // With no selection, no interval matches. For example, with origin 10 and sizes 5, 3
            // and 4, start reaches 22 and the result is "22 - 0".
            double end = 0;
            foreach (DataField.IntervalDefinition<double> interval in m_intervalEditUserControl.GroupMembership.Intervals)
            {
                if (interval == m_intervalEditUserControl.SelectedInterval)
                {
                    end = start + interval.Size;
                    break;
                }
                start += interval.Size;
            }
            // Both ends are formatted by the data field, so the field decides how they look.
            return string.Format("{0} - {1}",
                m_intervalEditUserControl.GroupMembership.DataField.FormatValue(start),
                m_intervalEditUserControl.GroupMembership.DataField.FormatValue(end));
        }

        /// <summary>
        /// The button is enabled only while an ordinary interval is selected.
        /// </summary>
        private void Button_delete_click(object sender, System.EventArgs e)
        {
            // DeleteInterval acts on the strip's own current selection. This control passes
            // nothing to it.
            m_intervalEditUserControl.DeleteInterval();
        }

        /// <summary>
        /// Disposes the designer container, if there is one, before the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The size and title boxes start disabled. The size box gets no explicit minimum, so it
        /// keeps the default of 0, which lets it show 0 when nothing is selected. The delete
        /// button's Click event is wired to Button_delete_click here.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_labelOrigin = new Label();
            this.m_labelGroupSize = new Label();
            this.m_numericUpDownOrigin = new NumericUpDown();
            this.m_textBoxGroupTitle = new TextBox();
            this.m_labelGroupTitle = new Label();
            this.m_numericUpDownSize = new NumericUpDown();
            this.m_buttonDelete = new Button();
            this.m_labelIntervalRange = new Label();
            this.m_intervalEditUserControl = new IntervalEditUserControl<double, double>();
            ((ISupportInitialize)this.m_numericUpDownOrigin).BeginInit();
            ((ISupportInitialize)this.m_numericUpDownSize).BeginInit();
            this.SuspendLayout();
            this.m_labelOrigin.AutoSize = true;
            this.m_labelOrigin.Location = new Point(4, 5);
            this.m_labelOrigin.Name = "m_labelOrigin";
            this.m_labelOrigin.Size = new Size(35, 13);
            this.m_labelOrigin.TabIndex = 2;
            this.m_labelOrigin.Text = "label1";
            this.m_labelGroupSize.AutoSize = true;
            this.m_labelGroupSize.Location = new Point(4, 102);
            this.m_labelGroupSize.Name = "m_labelGroupSize";
            this.m_labelGroupSize.Size = new Size(35, 13);
            this.m_labelGroupSize.TabIndex = 3;
            this.m_labelGroupSize.Text = "label1";
            this.m_numericUpDownOrigin.Location = new Point(106, 3);
            this.m_numericUpDownOrigin.Name = "m_numericUpDownOrigin";
            this.m_numericUpDownOrigin.Maximum = new decimal(new int[] { -1, -1, -1, 0 });
            this.m_numericUpDownOrigin.Size = new Size(160, 20);
            this.m_numericUpDownOrigin.TabIndex = 8;
            this.m_textBoxGroupTitle.Enabled = false;
            this.m_textBoxGroupTitle.Location = new Point(105, 74);
            this.m_textBoxGroupTitle.Name = "m_textBoxGroupTitle";
            this.m_textBoxGroupTitle.Size = new Size(161, 20);
            this.m_textBoxGroupTitle.TabIndex = 10;
            this.m_labelGroupTitle.AutoSize = true;
            this.m_labelGroupTitle.Location = new Point(4, 77);
            this.m_labelGroupTitle.Name = "m_labelGroupTitle";
            this.m_labelGroupTitle.Size = new Size(29, 13);
            this.m_labelGroupTitle.TabIndex = 9;
            this.m_labelGroupTitle.Text = "label";
            this.m_numericUpDownSize.Enabled = false;
            this.m_numericUpDownSize.Location = new Point(106, 100);
            this.m_numericUpDownSize.Name = "m_numericUpDownSize";
            this.m_numericUpDownSize.Maximum = new decimal(new int[] { -1, -1, -1, 0 });
            this.m_numericUpDownSize.Size = new Size(160, 20);
            this.m_numericUpDownSize.TabIndex = 13;
            this.m_intervalEditUserControl.GroupMembership = null;
            this.m_intervalEditUserControl.Location = new Point(7, 29);
            this.m_intervalEditUserControl.Margin = new Padding(0);
            this.m_intervalEditUserControl.Name = "m_intervalEditUserControl";
            this.m_intervalEditUserControl.Size = new Size(259, 40);
            this.m_intervalEditUserControl.TabIndex = 11;
            this.m_buttonDelete.Location = new Point(104, 151);
            this.m_buttonDelete.Name = "m_buttonDelete";
            this.m_buttonDelete.Size = new Size(160, 23);
            this.m_buttonDelete.TabIndex = 22;
            this.m_buttonDelete.Text = "Delete interval";
            this.m_buttonDelete.UseVisualStyleBackColor = true;
            this.m_buttonDelete.Click += Button_delete_click;
            this.m_labelIntervalRange.AutoSize = false;
            this.m_labelIntervalRange.Location = new Point(104, 131);
            this.m_labelIntervalRange.Name = "m_labelIntervalRange";
            this.m_labelIntervalRange.Size = new Size(160, 13);
            this.m_labelIntervalRange.TextAlign = ContentAlignment.MiddleCenter;
            this.m_labelIntervalRange.TabIndex = 23;
            this.Controls.Add(this.m_labelIntervalRange);
            this.Controls.Add(this.m_numericUpDownSize);
            this.Controls.Add(this.m_textBoxGroupTitle);
            this.Controls.Add(this.m_labelGroupTitle);
            this.Controls.Add(this.m_numericUpDownOrigin);
            this.Controls.Add(this.m_labelOrigin);
            this.Controls.Add(this.m_labelGroupSize);
            this.Controls.Add(this.m_intervalEditUserControl);
            this.Controls.Add(this.m_buttonDelete);
            this.Name = "NumericVariableSizeIntervalGroupMembershipUserControl";
            this.Size = new Size(1276, 643);
            ((ISupportInitialize)this.m_numericUpDownOrigin).EndInit();
            ((ISupportInitialize)this.m_numericUpDownSize).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
