/*
 * Edits a date-time grouping that splits values into fixed-size intervals counted from an origin
 * date. It adds an origin date picker and an interval-size editor below the title row it inherits.
 * Assigning GroupMembership first lets the base class load the title. It then casts the value,
 * loads the origin, size and display formats, and hooks ValueChanged so later edits go straight
 * into the grouping, without the base class title delay.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using SysaVo.WinForms.Internal;
using SysaVo.WinForms.Internal.UI;


namespace SysaVo.WinForms.Data
    {
    internal class DateTimeFixedSizeIntervalGroupMembershipUserControl : GroupMembershipUserControl
        {
        public DateTimeFixedSizeIntervalGroupMembershipUserControl()
            {
            InitializeComponent();
            }

        public override DataField.IGroupMembership GroupMembership
            {
            get { return base.GroupMembership; }
            set
                {
                // Must run first, because the base setter stores the membership and fills the
                // title editor. Any other grouping type then fails the cast below with
                // InvalidCastException.
                base.GroupMembership = value;

                DateTimeDataField.FixedSizeIntervalGrouping membership = (DateTimeDataField.FixedSizeIntervalGrouping)value;

                // set values in user interface
                m_labelOrigin.Text = Resources.UIGroupingOrigin;
                // DateTimePicker rejects values below MinDate, so an earlier origin such as
                // DateTime.MinValue is shown as MinDate. The grouping keeps its own origin until
                // the user changes the picker.
                m_dateTimePickerOrigin.Value = membership.Origin > m_dateTimePickerOrigin.MinDate ? membership.Origin : m_dateTimePickerOrigin.MinDate;
                // Subscribed only after the initial value is loaded, so loading does not write
                // back into the grouping.
                m_dateTimePickerOrigin.ValueChanged += delegate(object sender, EventArgs args) { membership.Origin = m_dateTimePickerOrigin.Value; };
                m_labelSize.Text = Resources.UIGroupingSize;
                m_timeSpanEditUserControlSize.Value = membership.Size;
                m_timeSpanEditUserControlSize.ValueChanged += delegate(object sender, EventArgs args) { membership.Size = m_timeSpanEditUserControlSize.Value; };

                if (!string.IsNullOrEmpty(membership.DateTimeDisplayFormat))
                    {
                    m_dateTimePickerOrigin.Format = DateTimePickerFormat.Custom;
                    m_dateTimePickerOrigin.CustomFormat = membership.DateTimeDisplayFormat;
                    // trim any millisecond or more seconds specifiers - not supported on this format
                    m_dateTimePickerOrigin.CustomFormat = m_dateTimePickerOrigin.CustomFormat.Replace(".", "");
                    // With the dot removal above, 'yyyy-MM-dd HH:mm:ss.fff' becomes 'yyyy-MM-dd
                    // HH:mm:ss'.
                    m_dateTimePickerOrigin.CustomFormat = m_dateTimePickerOrigin.CustomFormat.Replace("F", "");
                    m_dateTimePickerOrigin.CustomFormat = m_dateTimePickerOrigin.CustomFormat.Replace("f", "");
                    }
                if (!string.IsNullOrEmpty(membership.TimeSpanDisplayFormat))
                    {
                    m_timeSpanEditUserControlSize.Format = membership.TimeSpanDisplayFormat;
                    }
                }
            }

        protected override void Dispose(bool disposing)
            {
            if (disposing && (components != null))
                    components.Dispose();

            base.Dispose(disposing);
            }

        /// <summary>
        /// The size editor accepts 1 ms up to TimeSpan.MaxValue. The SetChildIndex calls leave the
        /// size editor at index 0, the front of the z-order.
        /// </summary>
        private void InitializeComponent()
            {
            this.m_labelOrigin = new System.Windows.Forms.Label();
            this.m_labelSize = new System.Windows.Forms.Label();
            this.m_dateTimePickerOrigin = new System.Windows.Forms.DateTimePicker();
            this.m_timeSpanEditUserControlSize = new SysaVo.WinForms.Internal.UI.TimeSpanEditUserControl();
            this.SuspendLayout();
            // 
            // m_labelOrigin
            // 
            this.m_labelOrigin.AutoSize = true;
            this.m_labelOrigin.Location = new System.Drawing.Point(4, 33);
            this.m_labelOrigin.Name = "m_labelOrigin";
            this.m_labelOrigin.Size = new System.Drawing.Size(35, 13);
            this.m_labelOrigin.TabIndex = 2;
            this.m_labelOrigin.Text = "label1";
            // 
            // m_labelSize
            // 
            this.m_labelSize.AutoSize = true;
            this.m_labelSize.Location = new System.Drawing.Point(4, 62);
            this.m_labelSize.Name = "m_labelSize";
            this.m_labelSize.Size = new System.Drawing.Size(35, 13);
            this.m_labelSize.TabIndex = 3;
            this.m_labelSize.Text = "label1";
            // 
            // m_dateTimePickerOrigin
            // 
            this.m_dateTimePickerOrigin.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.m_dateTimePickerOrigin.Location = new System.Drawing.Point(106, 30);
            this.m_dateTimePickerOrigin.Name = "m_dateTimePickerOrigin";
            this.m_dateTimePickerOrigin.Size = new System.Drawing.Size(160, 20);
            this.m_dateTimePickerOrigin.TabIndex = 10;
            // 
            // m_timeSpanEditUserControlSize
            // 
            this.m_timeSpanEditUserControlSize.Format = "d \'days\' h:m:s f \'ms\'";
            this.m_timeSpanEditUserControlSize.Location = new System.Drawing.Point(106, 56);
            this.m_timeSpanEditUserControlSize.MaxValue = System.TimeSpan.Parse("10675199.02:48:05.4775807");
            this.m_timeSpanEditUserControlSize.MinValue = System.TimeSpan.Parse("00:00:00.0010000");
            this.m_timeSpanEditUserControlSize.Name = "m_timeSpanEditUserControlSize";
            this.m_timeSpanEditUserControlSize.Size = new System.Drawing.Size(160, 26);
            this.m_timeSpanEditUserControlSize.TabIndex = 11;
            this.m_timeSpanEditUserControlSize.Value = System.TimeSpan.Parse("00:00:00.0010000");
            // 
            // DateTimeFixedSizeIntervalGroupMembershipUserControl
            // 
            this.Controls.Add(this.m_timeSpanEditUserControlSize);
            this.Controls.Add(this.m_dateTimePickerOrigin);
            this.Controls.Add(this.m_labelOrigin);
            this.Controls.Add(this.m_labelSize);
            this.Name = "DateTimeFixedSizeIntervalGroupMembershipUserControl";
            this.Size = new System.Drawing.Size(1342, 598);
            this.Controls.SetChildIndex(this.m_labelSize, 0);
            this.Controls.SetChildIndex(this.m_labelOrigin, 0);
            this.Controls.SetChildIndex(this.m_dateTimePickerOrigin, 0);
            this.Controls.SetChildIndex(this.m_timeSpanEditUserControlSize, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

            }

        /// <summary>
        /// Designer container, released by Dispose when it is not null.
        /// </summary>
        private IContainer components;

        #region designer variables
        private Label m_labelOrigin;
        private Label m_labelSize;
        private DateTimePicker m_dateTimePickerOrigin;
        private TimeSpanEditUserControl m_timeSpanEditUserControlSize;
        #endregion
        }
    }
