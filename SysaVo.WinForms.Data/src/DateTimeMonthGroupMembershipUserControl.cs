/*
 * Edits a month-based date-time grouping, adding one checkbox for its MergeYears option under the
 * inherited title row. The setter loads the flag into the checkbox. The CheckedChanged handler
 * writes user changes back to the grouping at once, not through the base class timer.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;


namespace SysaVo.WinForms.Data
    {
    internal class DateTimeMonthGroupMembershipUserControl : GroupMembershipUserControl
        {
        public DateTimeMonthGroupMembershipUserControl()
            {
            InitializeComponent();
            }

        /// <summary>
        /// Casts the current membership on each access. It throws InvalidCastException if another
        /// grouping type was assigned.
        /// </summary>
        private DateTimeDataField.MonthGroupMembership MonthMembership { get { return (DateTimeDataField.MonthGroupMembership)GroupMembership; } }

        private void m_mergeYearsCheckBox_CheckedChanged(object sender, EventArgs e)
            {
            // Comparing first skips the write when the setter loads the checkbox, since that
            // assignment also raises CheckedChanged.
            if (MonthMembership.MergeYears != m_mergeYearsCheckBox.Checked)
                    MonthMembership.MergeYears = m_mergeYearsCheckBox.Checked;
            }

        public override DataField.IGroupMembership GroupMembership
            {
            get { return base.GroupMembership; }
            set
                {
                // Must come before Checked is set, so a CheckedChanged raised by loading reads the
                // new membership, not the previous one.
                base.GroupMembership = value;

                DateTimeDataField.MonthGroupMembership membership = (DateTimeDataField.MonthGroupMembership)value;

                // set values in user interface
                m_mergeYearsCheckBox.Checked = membership.MergeYears;
                m_mergeYearsCheckBox.Text = Resources.UIMonthGroupingMergeYears;
                }
            }

        protected override void Dispose(bool disposing)
            {
            if (disposing && (components != null))
                    components.Dispose();

            base.Dispose(disposing);
            }

        private void InitializeComponent()
            {
            this.m_mergeYearsCheckBox = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // m_mergeYearsCheckBox
            // 
            this.m_mergeYearsCheckBox.AutoSize = true;
            this.m_mergeYearsCheckBox.Location = new System.Drawing.Point(106, 30);
            this.m_mergeYearsCheckBox.Name = "m_mergeYearsCheckBox";
            this.m_mergeYearsCheckBox.Size = new System.Drawing.Size(86, 17);
            this.m_mergeYearsCheckBox.TabIndex = 3;
            this.m_mergeYearsCheckBox.Text = "Merge Years";
            this.m_mergeYearsCheckBox.UseVisualStyleBackColor = true;
            this.m_mergeYearsCheckBox.CheckedChanged += new System.EventHandler(this.m_mergeYearsCheckBox_CheckedChanged);
            // 
            // DateTimeMonthGroupMembershipUserControl
            // 
            this.Controls.Add(this.m_mergeYearsCheckBox);
            this.Name = "DateTimeMonthGroupMembershipUserControl";
            this.Size = new System.Drawing.Size(1342, 598);
            this.Controls.SetChildIndex(this.m_mergeYearsCheckBox, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

            }

        private IContainer components;
        private CheckBox m_mergeYearsCheckBox;
        }
    }
