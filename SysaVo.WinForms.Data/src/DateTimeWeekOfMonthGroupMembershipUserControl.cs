/*
 * Edits a week grouping membership through two check boxes. Setting GroupMembership stores the
 * value in the base control, copies its MergeYears and MergeMonths flags into the boxes and sets
 * their captions from resources. Each box's CheckedChanged handler then writes its state back onto
 * that same membership object, so GroupMembership must be set before the boxes are toggled.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SysaVo.WinForms.Data {
  /// <summary>
  /// Represents a user control that can be used to edit a <see cref="DateTimeDataField.WeekGroupMembership"/>.
  /// </summary>
    internal class DateTimeWeekOfMonthGroupMembershipUserControl : GroupMembershipUserControl {
    private IContainer components;
    private CheckBox m_mergeMonthsCheckBox;
    private CheckBox m_mergeYearsCheckBox;
    /// <summary>
    /// Initializes a new instance
    /// </summary>
    public DateTimeWeekOfMonthGroupMembershipUserControl() {
      InitializeComponent();
    }
    private DateTimeDataField.WeekGroupMembership WeekMembership {
      get {
        // A stored membership of another type makes this cast throw an InvalidCastException.
        return (DateTimeDataField.WeekGroupMembership)GroupMembership;
      }
    }
    private void m_mergeYearsCheckBox_CheckedChanged(object sender, EventArgs e) {
      // The flag is compared first, so no write happens when the GroupMembership setter checks the
      // box and the flag already matches.
      if (WeekMembership.MergeYears != m_mergeYearsCheckBox.Checked) {
        WeekMembership.MergeYears = m_mergeYearsCheckBox.Checked;
      }
    }
    private void m_mergeMonthsCheckBox_CheckedChanged(object sender, EventArgs e) {
      if (WeekMembership.MergeMonths != m_mergeMonthsCheckBox.Checked) {
        WeekMembership.MergeMonths = m_mergeMonthsCheckBox.Checked;
      }
    }
    /// <summary>
    /// Gets or sets the current membership value for this user control.
    /// </summary>
    public override DataField.IGroupMembership GroupMembership {
      get {
        return base.GroupMembership;
      }
      set {
        // The value is stored before the boxes change, because setting Checked raises
        // CheckedChanged, whose handlers read the membership back through WeekMembership.
        base.GroupMembership = value;
        var membership = (DateTimeDataField.WeekGroupMembership)value;
        m_mergeYearsCheckBox.Checked = membership.MergeYears;
        m_mergeMonthsCheckBox.Checked = membership.MergeMonths;
        m_mergeYearsCheckBox.Text = Resources.UIMonthGroupingMergeYears;
        m_mergeMonthsCheckBox.Text = Resources.UIWeekGroupingMergeMonths;
      }
    }
    /// <summary>
    /// Releases the resources used by the System.Windows.Forms.Control.
    /// </summary>
    /// <param name="disposing">
    /// true to releases both managed and unmanaged resources; false to releases only unmanaged resources.
    /// </param>
    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }



    private void InitializeComponent()
    {
      this.m_mergeMonthsCheckBox = new System.Windows.Forms.CheckBox();
      this.m_mergeYearsCheckBox = new System.Windows.Forms.CheckBox();
      this.SuspendLayout();
      // 
      // m_mergeMonthsCheckBox
      // 
      this.m_mergeMonthsCheckBox.AutoSize = true;
      this.m_mergeMonthsCheckBox.Location = new System.Drawing.Point(106, 30);
      this.m_mergeMonthsCheckBox.Name = "m_mergeMonthsCheckBox";
      this.m_mergeMonthsCheckBox.Size = new System.Drawing.Size(94, 17);
      this.m_mergeMonthsCheckBox.TabIndex = 3;
      this.m_mergeMonthsCheckBox.Text = "Merge Months";
      this.m_mergeMonthsCheckBox.UseVisualStyleBackColor = true;
      this.m_mergeMonthsCheckBox.CheckedChanged += new System.EventHandler(this.m_mergeMonthsCheckBox_CheckedChanged);
      // 
      // m_mergeYearsCheckBox
      // 
      this.m_mergeYearsCheckBox.AutoSize = true;
      this.m_mergeYearsCheckBox.Location = new System.Drawing.Point(106, 53);
      this.m_mergeYearsCheckBox.Name = "m_mergeYearsCheckBox";
      this.m_mergeYearsCheckBox.Size = new System.Drawing.Size(86, 17);
      this.m_mergeYearsCheckBox.TabIndex = 4;
      this.m_mergeYearsCheckBox.Text = "Merge Years";
      this.m_mergeYearsCheckBox.UseVisualStyleBackColor = true;
      this.m_mergeYearsCheckBox.CheckedChanged += new System.EventHandler(this.m_mergeYearsCheckBox_CheckedChanged);
      // 
      // DateTimeWeekOfMonthGroupMembershipUserControl
      // 
      this.Controls.Add(this.m_mergeMonthsCheckBox);
      this.Controls.Add(this.m_mergeYearsCheckBox);
      this.Name = "DateTimeWeekOfMonthGroupMembershipUserControl";
      this.Size = new System.Drawing.Size(1342, 598);
      this.Controls.SetChildIndex(this.m_mergeYearsCheckBox, 0);
      this.Controls.SetChildIndex(this.m_mergeMonthsCheckBox, 0);
      this.ResumeLayout(false);
      this.PerformLayout();

    }
  }
}
