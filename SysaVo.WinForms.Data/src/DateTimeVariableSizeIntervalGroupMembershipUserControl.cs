/*
 * Edits a date-time grouping made of consecutive variable-size intervals plus a lower and an upper
 * group title. It connects a generic interval strip to an origin picker, a size editor, a title
 * box and a delete button. GroupMembership must be assigned first: it casts the grouping, hands it
 * to the strip, subscribes the handlers and loads the origin and display formats. After that, the
 * strip's selection events set two flags that decide where title edits go: the upper title, the
 * lower title or the selected interval. Size edits go to the selected interval, and
 * GetIntervalString rebuilds that interval's start and end by summing sizes from the origin.
 */
namespace SysaVo.WinForms.Data
{
    internal class DateTimeVariableSizeIntervalGroupMembershipUserControl : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Stored as the interface; the handlers cast it to VariableSizeIntervalGrouping again, so
        /// they rely on the setter having run with that type.
        /// </summary>
        private DataField.IGroupMembership m_groupMembership;

        /// <summary>
        /// At most one of the two flags is true: the group-selected handlers set one and clear the
        /// other, and SelectedIntervalChanged clears both, which sends title edits to the selected
        /// interval.
        /// </summary>
        private bool m_lowerGroupSelected;
        private bool m_upperGroupSelected;

        private System.ComponentModel.IContainer components;

         public DateTimeVariableSizeIntervalGroupMembershipUserControl()
        {
            InitializeComponent();

            // Set after InitializeComponent so they override the designer's fixed 1166 by 667 size
            // and let the control fill its host.
            AutoSize = true;
            Dock = System.Windows.Forms.DockStyle.Fill;
        }

        public DataField.IGroupMembership GroupMembership
        {
            get { return m_groupMembership; }
            set
            {
                m_groupMembership = value;

                // Explicit cast: any other grouping type throws InvalidCastException here, after
                // the field above is already assigned.
                var groupMembership = (DateTimeDataField.VariableSizeIntervalGrouping)value;

                // The handlers are attached before the grouping is handed to the strip, so they
                // are in place for any event that assignment raises.
                m_intervalEditUserControl.SelectedIntervalChanged += IntervalEditUserControl_SelectedIntervalChanged;
                m_intervalEditUserControl.UpperGroupSelected += IntervalEditUserControl_UpperGroupSelected;
                m_intervalEditUserControl.LowerGroupSelected += IntervalEditUserControl_LowerGroupSelected;

                m_intervalEditUserControl.GroupMembership = groupMembership;

                // Replaces the designer's placeholder label texts with resource strings.
                m_labelOrigin.Text = Resources.UIGroupingOrigin;
                m_labelGroupTitle.Text = Resources.UIGroupingGroupTitle;
                m_labelGroupSize.Text = Resources.UIGroupingSize;

                // DateTimePicker rejects a Value below MinDate, so an origin at or below it, such
                // as default(DateTime), is shown as MinDate. The grouping's own origin is left
                // unchanged until the user edits the picker.
                m_dateTimePickerOrigin.Value = (groupMembership.Origin > m_dateTimePickerOrigin.MinDate) ? groupMembership.Origin : m_dateTimePickerOrigin.MinDate;
                // Attached after the initial Value is set, so loading the picker does not write
                // the clamped value back. From then on, each picker change goes straight into the
                // grouping's Origin through the captured local.
                m_dateTimePickerOrigin.ValueChanged += (sender, args) => groupMembership.Origin = m_dateTimePickerOrigin.Value;
                m_timeSpanEditUserControlSize.ValueChanged += TimeSpanEditUserControlSize_ValueChanged;
                m_textBoxGroupTitle.TextChanged += TextBoxGroupTitle_TextChanged;

                if (!string.IsNullOrEmpty(groupMembership.DateTimeDisplayFormat))
                {
                    m_dateTimePickerOrigin.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
                    
                    // Example: a display format "dd/MM/yyyy HH:mm:ss.fff" ends up as "dd/MM/yyyy
                    // HH:mm:ss". Every '.', 'F' and 'f' anywhere in the pattern is removed, not
                    // only those of the fraction.
                    m_dateTimePickerOrigin.CustomFormat = groupMembership.DateTimeDisplayFormat;

                    // .NET does not honor existence fractions of second in custom string
                    m_dateTimePickerOrigin.CustomFormat = m_dateTimePickerOrigin.CustomFormat.Replace(".", "");
                    m_dateTimePickerOrigin.CustomFormat = m_dateTimePickerOrigin.CustomFormat.Replace("F", "");
                    m_dateTimePickerOrigin.CustomFormat = m_dateTimePickerOrigin.CustomFormat.Replace("f", "");
                }

                if (!string.IsNullOrEmpty(groupMembership.TimeSpanDisplayFormat))
                {
                    // Without a grouping format, the size editor keeps the format it already has.
                    m_timeSpanEditUserControlSize.Format = groupMembership.TimeSpanDisplayFormat;
                }
                // fix for AQA-486
                if (groupMembership.OriginMode == IntervalOriginMode.FirstRecord)
                {
                    // When the origin comes from the first record, the range label is taken off
                    // the control, so no start-end text is shown. The handlers still write its
                    // Text.
                    Controls.Remove(m_labelIntervalRange);
                }
            }
        }

        /// <summary>
        /// Switches the editors to the lower group: the range label is cleared, only the title box
        /// stays enabled, and size editing and deletion are turned off.
        /// </summary>
        private void IntervalEditUserControl_LowerGroupSelected(object sender, System.EventArgs e)
        {
            m_labelIntervalRange.Text = string.Empty;
            m_upperGroupSelected = false;
            m_lowerGroupSelected = true;

            m_textBoxGroupTitle.Enabled = true;
            m_timeSpanEditUserControlSize.Enabled = false;
            m_buttonDelete.Enabled = false;

            // TextChanged is detached while the stored title is loaded, so showing it does not run
            // the write-back handler.
            m_textBoxGroupTitle.TextChanged -= TextBoxGroupTitle_TextChanged;
            m_textBoxGroupTitle.Text = ((DateTimeDataField.VariableSizeIntervalGrouping)m_groupMembership).LowerGroupTitle;
            m_textBoxGroupTitle.TextChanged += TextBoxGroupTitle_TextChanged;
        }

        /// <summary>
        /// Same steps as the lower-group handler, applied to the upper group title.
        /// </summary>
        private void IntervalEditUserControl_UpperGroupSelected(object sender, System.EventArgs e)
        {
            m_labelIntervalRange.Text = string.Empty;
            m_upperGroupSelected = true;
            m_lowerGroupSelected = false;

            m_textBoxGroupTitle.Enabled = true;
            m_timeSpanEditUserControlSize.Enabled = false;
            m_buttonDelete.Enabled = false;

            m_textBoxGroupTitle.TextChanged -= TextBoxGroupTitle_TextChanged;
            m_textBoxGroupTitle.Text = ((DateTimeDataField.VariableSizeIntervalGrouping)m_groupMembership).UpperGroupTitle;
            m_textBoxGroupTitle.TextChanged += TextBoxGroupTitle_TextChanged;
        }

        /// <summary>
        /// Routes an edited title by priority: upper group flag, then lower group flag, then the
        /// selected interval. With none of these, the text is not stored anywhere.
        /// </summary>
        private void TextBoxGroupTitle_TextChanged(object sender, System.EventArgs e)
        {
            var groupMembership = (DateTimeDataField.VariableSizeIntervalGrouping)m_groupMembership;

            if (m_upperGroupSelected)
            {
                groupMembership.UpperGroupTitle = m_textBoxGroupTitle.Text;
            }
            else if (m_lowerGroupSelected)
            {
                groupMembership.LowerGroupTitle = m_textBoxGroupTitle.Text;
            }
            else if (m_intervalEditUserControl.SelectedInterval != null)
            {
                m_intervalEditUserControl.SelectedInterval.Title = m_textBoxGroupTitle.Text;
                // The interval object was changed in place, so the strip is asked to refresh.
                m_intervalEditUserControl.UpdateIntervals();
            }
        }

        /// <summary>
        /// Writes the new size into the selected interval, refreshes the strip and recomputes the
        /// range label, whose end moves with the size. With no selection, the change is ignored.
        /// </summary>
        private void TimeSpanEditUserControlSize_ValueChanged(object sender, System.EventArgs e)
        {
            if (m_intervalEditUserControl.SelectedInterval != null)
            {
                m_intervalEditUserControl.SelectedInterval.Size = m_timeSpanEditUserControlSize.Value;
                m_intervalEditUserControl.UpdateIntervals();
                m_labelIntervalRange.Text = GetIntervalString();
            }
        }

        /// <summary>
        /// Runs whenever the strip's selection changes, including to no selection. It clears both
        /// group flags so title edits target the interval, enables the three editors only when an
        /// interval is selected, and loads or resets their values.
        /// </summary>
        private void IntervalEditUserControl_SelectedIntervalChanged(object sender, System.EventArgs e)
        {
            m_lowerGroupSelected = false;
            m_upperGroupSelected = false;

            var intervalSelected = m_intervalEditUserControl.SelectedInterval != null;
            m_timeSpanEditUserControlSize.Enabled = intervalSelected;
            m_textBoxGroupTitle.Enabled = intervalSelected;
            m_buttonDelete.Enabled = intervalSelected;

            // Both handlers are detached while values are loaded. Otherwise setting the size and
            // title would write them straight back into the interval and call UpdateIntervals for
            // each.
            m_timeSpanEditUserControlSize.ValueChanged -= TimeSpanEditUserControlSize_ValueChanged;
            m_textBoxGroupTitle.TextChanged -= TextBoxGroupTitle_TextChanged;

            if (intervalSelected)
            {
                m_timeSpanEditUserControlSize.Value = m_intervalEditUserControl.SelectedInterval.Size;
                m_textBoxGroupTitle.Text = m_intervalEditUserControl.SelectedInterval.Title;
                m_labelIntervalRange.Text = GetIntervalString();
            }
            else
            {
                // With nothing selected, the editors show a zero size and an empty title.
                m_timeSpanEditUserControlSize.Value = default(System.TimeSpan);
                m_textBoxGroupTitle.Text = string.Empty;
                m_labelIntervalRange.Text = string.Empty;
            }

            m_timeSpanEditUserControlSize.ValueChanged += TimeSpanEditUserControlSize_ValueChanged;
            m_textBoxGroupTitle.TextChanged += TextBoxGroupTitle_TextChanged;
        }

        /// <summary>
        /// Walks the intervals in order, adding each earlier interval's size to the origin until
        /// the selected one is met. Example: origin O with sizes 1 day, 2 days and 6 hours, third
        /// selected, gives start O plus 3 days and end O plus 3 days 6 hours. If the selected
        /// interval is not in the list, the end stays default(DateTime).
        /// </summary>
        private string GetIntervalString()
        {
            var intervalStartDateTime = m_intervalEditUserControl.GroupMembership.Origin;
            var intervalEndDateTime = default(System.DateTime);

            foreach (var interval in m_intervalEditUserControl.GroupMembership.Intervals)
            {
                // The object casts force a reference comparison, so two intervals with equal
                // values are still told apart.
                if ((object)interval == (object)m_intervalEditUserControl.SelectedInterval)
                {
                    intervalEndDateTime = intervalStartDateTime + interval.Size;
                    break;
                }

                intervalStartDateTime += interval.Size;
            }

            // Both ends are formatted by the grouping's data field, so the label follows that
            // field's display format.
            return string.Format("{0} - {1}",
                m_intervalEditUserControl.GroupMembership.DataField.FormatValue(intervalStartDateTime),
                m_intervalEditUserControl.GroupMembership.DataField.FormatValue(intervalEndDateTime));
        }

        /// <summary>
        /// The button is enabled by SelectedIntervalChanged only while an interval is selected, and
        /// disabled when a lower or upper group is picked.
        /// </summary>
        private void ButtonDelete_Click(object sender, System.EventArgs e)
        {
            m_intervalEditUserControl.DeleteInterval();
        }

#region Designer generated code

        /// <summary>
        /// Child controls built in InitializeComponent; the generic strip edits DateTime positions
        /// with TimeSpan sizes.
        /// </summary>
        private System.Windows.Forms.Label m_labelOrigin;
        private System.Windows.Forms.Label m_labelGroupSize;
        private System.Windows.Forms.TextBox m_textBoxGroupTitle;
        private System.Windows.Forms.Label m_labelGroupTitle;
        private System.Windows.Forms.DateTimePicker m_dateTimePickerOrigin;
        private SysaVo.WinForms.Internal.UI.TimeSpanEditUserControl m_timeSpanEditUserControlSize;
        private System.Windows.Forms.Button m_buttonDelete;
        private System.Windows.Forms.Label m_labelIntervalRange;
        private IntervalEditUserControl<System.DateTime, System.TimeSpan> m_intervalEditUserControl;


        /// <summary>
        /// Child controls in Controls are disposed by base.Dispose; components is disposed only
        /// when it is not null.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the editors at fixed positions, with placeholder label texts that the
        /// GroupMembership setter replaces. The size editor accepts zero up to TimeSpan.MaxValue.
        /// The title box and size editor start disabled until a selection is made.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_labelOrigin = new System.Windows.Forms.Label();
            this.m_labelGroupSize = new System.Windows.Forms.Label();
            this.m_textBoxGroupTitle = new System.Windows.Forms.TextBox();
            this.m_labelGroupTitle = new System.Windows.Forms.Label();
            this.m_dateTimePickerOrigin = new System.Windows.Forms.DateTimePicker();
            this.m_timeSpanEditUserControlSize = new SysaVo.WinForms.Internal.UI.TimeSpanEditUserControl();
            this.m_buttonDelete = new System.Windows.Forms.Button();
            this.m_labelIntervalRange = new System.Windows.Forms.Label();
            this.m_intervalEditUserControl = new IntervalEditUserControl<System.DateTime, System.TimeSpan>();
            this.SuspendLayout();
            // 
            // m_labelOrigin
            // 
            this.m_labelOrigin.AutoSize = true;
            this.m_labelOrigin.Location = new System.Drawing.Point(4, 11);
            this.m_labelOrigin.Name = "m_labelOrigin";
            this.m_labelOrigin.Size = new System.Drawing.Size(35, 13);
            this.m_labelOrigin.TabIndex = 2;
            this.m_labelOrigin.Text = "label1";
            // 
            // m_labelGroupSize
            // 
            this.m_labelGroupSize.AutoSize = true;
            this.m_labelGroupSize.Location = new System.Drawing.Point(3, 105);
            this.m_labelGroupSize.Name = "m_labelGroupSize";
            this.m_labelGroupSize.Size = new System.Drawing.Size(35, 13);
            this.m_labelGroupSize.TabIndex = 3;
            this.m_labelGroupSize.Text = "label1";
            // 
            // m_textBoxGroupTitle
            // 
            this.m_textBoxGroupTitle.Enabled = false;
            this.m_textBoxGroupTitle.Location = new System.Drawing.Point(105, 75);
            this.m_textBoxGroupTitle.Name = "m_textBoxGroupTitle";
            this.m_textBoxGroupTitle.Size = new System.Drawing.Size(160, 20);
            this.m_textBoxGroupTitle.TabIndex = 15;
            // 
            // m_labelGroupTitle
            // 
            this.m_labelGroupTitle.AutoSize = true;
            this.m_labelGroupTitle.Location = new System.Drawing.Point(3, 78);
            this.m_labelGroupTitle.Name = "m_labelGroupTitle";
            this.m_labelGroupTitle.Size = new System.Drawing.Size(29, 13);
            this.m_labelGroupTitle.TabIndex = 9;
            this.m_labelGroupTitle.Text = "label";
            // 
            // m_dateTimePickerOrigin
            // 
            this.m_dateTimePickerOrigin.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.m_dateTimePickerOrigin.Location = new System.Drawing.Point(106, 7);
            this.m_dateTimePickerOrigin.Name = "m_dateTimePickerOrigin";
            this.m_dateTimePickerOrigin.Size = new System.Drawing.Size(159, 20);
            this.m_dateTimePickerOrigin.TabIndex = 10;
            // 
            // m_timeSpanEditUserControlSize
            // 
            this.m_timeSpanEditUserControlSize.Enabled = false;
            this.m_timeSpanEditUserControlSize.Location = new System.Drawing.Point(104, 99);
            this.m_timeSpanEditUserControlSize.MaxValue = System.TimeSpan.Parse("10675199.02:48:05.4775807");
            this.m_timeSpanEditUserControlSize.MinValue = System.TimeSpan.Parse("00:00:00");
            this.m_timeSpanEditUserControlSize.Name = "m_timeSpanEditUserControlSize";
            this.m_timeSpanEditUserControlSize.Size = new System.Drawing.Size(160, 26);
            this.m_timeSpanEditUserControlSize.TabIndex = 16;
            this.m_timeSpanEditUserControlSize.Value = System.TimeSpan.Parse("00:00:00");
            // 
            // m_buttonDelete
            // 
            this.m_buttonDelete.Location = new System.Drawing.Point(104, 151);
            this.m_buttonDelete.Name = "m_buttonDelete";
            this.m_buttonDelete.Size = new System.Drawing.Size(160, 23);
            this.m_buttonDelete.TabIndex = 22;
            this.m_buttonDelete.Text = "Delete interval";
            this.m_buttonDelete.UseVisualStyleBackColor = true;
            this.m_buttonDelete.Click += new System.EventHandler(this.ButtonDelete_Click);
            // 
            // m_labelIntervalRange
            // 
            this.m_labelIntervalRange.AutoSize = false;
            this.m_labelIntervalRange.Location = new System.Drawing.Point(6, 131);
            this.m_labelIntervalRange.Name = "m_labelIntervalRange";
            this.m_labelIntervalRange.Size = new System.Drawing.Size(259, 13);
            this.m_labelIntervalRange.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.m_labelIntervalRange.TabIndex = 23;
            // 
            // m_intervalEditUserControl
            // 
            this.m_intervalEditUserControl.GroupMembership = null;
            this.m_intervalEditUserControl.Location = new System.Drawing.Point(6, 30);
            this.m_intervalEditUserControl.Margin = new System.Windows.Forms.Padding(0);
            this.m_intervalEditUserControl.Name = "m_intervalEditUserControl";
            this.m_intervalEditUserControl.Size = new System.Drawing.Size(259, 40);
            this.m_intervalEditUserControl.TabIndex = 11;
            // 
            // DateTimeVariableSizeIntervalGroupMembershipUserControl
            // 
            this.Controls.Add(this.m_labelIntervalRange);
            this.Controls.Add(this.m_timeSpanEditUserControlSize);
            this.Controls.Add(this.m_dateTimePickerOrigin);
            this.Controls.Add(this.m_textBoxGroupTitle);
            this.Controls.Add(this.m_labelGroupTitle);
            this.Controls.Add(this.m_labelOrigin);
            this.Controls.Add(this.m_labelGroupSize);
            this.Controls.Add(this.m_intervalEditUserControl);
            this.Controls.Add(this.m_buttonDelete);
            this.Name = "DateTimeVariableSizeIntervalGroupMembershipUserControl";
            this.Size = new System.Drawing.Size(1166, 667);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

#endregion
    }
}
