/*
 * Edits a variable-size time-span interval grouping. An interval strip control selects an
 * interval, the lower group or the upper group, and the size box, title box and delete button then
 * edit that selection on the grouping object. Setting GroupMembership wires the event handlers and
 * hands the grouping to the strip. Two flags record whether the lower or upper group is selected,
 * and a new interval selection clears them. Handlers that load values into a box unhook that box's
 * change handler first, so the loaded value is not written back into the grouping.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using SysaVo.WinForms.Internal.UI;

namespace SysaVo.WinForms.Data
{
	internal class TimeSpanVariableSizeIntervalGroupMembershipUserControl : UserControl
	{
		public TimeSpanVariableSizeIntervalGroupMembershipUserControl()
		{
			InitializeComponent();
			AutoSize = true;
			Dock = DockStyle.Fill;
		}

		public DataField.IGroupMembership GroupMembership
		{
			get => m_groupMembership;
			set
			{
				m_groupMembership = value;

				// The value must be a VariableSizeIntervalGrouping, or this cast throws
				// InvalidCastException; a null value passes the cast but then throws at
				// groupMembership.Origin.
				var groupMembership = (TimeSpanDataField.VariableSizeIntervalGrouping) value;
				// The handlers are attached before the strip receives the grouping, so if that
				// assignment raises a selection event, this control already reacts to it.
				m_intervalEditUserControl.SelectedIntervalChanged += IntervalEditUserControl_SelectedIntervalChanged;
				m_intervalEditUserControl.UpperGroupSelected += IntervalEditUserControl_UpperGroupSelected;
				m_intervalEditUserControl.LowerGroupSelected += IntervalEditUserControl_LowerGroupSelected;
				m_intervalEditUserControl.GroupMembership = groupMembership;

				m_labelOrigin.Text = Resources.UIGroupingOrigin;
				m_labelGroupTitle.Text = Resources.UIGroupingGroupTitle;
				m_labelGroupSize.Text = Resources.UIGroupingSize;

				m_timeSpanEditUserControlOrigin.Value = groupMembership.Origin;
				// Origin edits go straight into the grouping through this lambda, with no unhook
				// around loads.
				m_timeSpanEditUserControlOrigin.ValueChanged += (sender, args) => groupMembership.Origin = m_timeSpanEditUserControlOrigin.Value;

				m_timeSpanEditUserControlSize.ValueChanged += TimeSpanEditUserControlSize_ValueChanged;
				m_textBoxGroupTitle.TextChanged += TextBoxGroupTitle_TextChanged;

				// Only a nonempty DisplayFormat overrides the two boxes' formats; otherwise they
				// keep their own.
				if (!string.IsNullOrEmpty(groupMembership.DisplayFormat))
				{
					m_timeSpanEditUserControlOrigin.Format = groupMembership.DisplayFormat;
					m_timeSpanEditUserControlSize.Format = groupMembership.DisplayFormat;
				}

				// This element is not displayed if 'First record' origin is used
				if (groupMembership.OriginMode == IntervalOriginMode.FirstRecord)
				{
					// The handlers still set m_labelIntervalRange.Text later, but once the label
					// is removed those writes no longer show.
					Controls.Remove(m_labelIntervalRange);
				}
			}
		}

		/// <summary>
		/// An outer group only has an editable title here, so the size box and delete button are
		/// disabled while it is selected.
		/// </summary>
		private void IntervalEditUserControl_LowerGroupSelected(object sender, EventArgs e)
		{
			m_labelIntervalRange.Text = string.Empty;
			m_upperGroupSelected = false;
			m_lowerGroupSelected = true;
			m_textBoxGroupTitle.Enabled = true;
			m_timeSpanEditUserControlSize.Enabled = false;
			m_buttonDelete.Enabled = false;

			// Unhooking keeps this load from running TextBoxGroupTitle_TextChanged, which would
			// write the loaded title straight back.
			m_textBoxGroupTitle.TextChanged -= TextBoxGroupTitle_TextChanged;
			m_textBoxGroupTitle.Text = ((TimeSpanDataField.VariableSizeIntervalGrouping) m_groupMembership).LowerGroupTitle;
			m_textBoxGroupTitle.TextChanged += TextBoxGroupTitle_TextChanged;
		}

		private void IntervalEditUserControl_UpperGroupSelected(object sender, EventArgs e)
		{
			m_labelIntervalRange.Text = string.Empty;
			m_upperGroupSelected = true;
			m_lowerGroupSelected = false;
			m_textBoxGroupTitle.Enabled = true;
			m_timeSpanEditUserControlSize.Enabled = false;
			m_buttonDelete.Enabled = false;

			m_textBoxGroupTitle.TextChanged -= TextBoxGroupTitle_TextChanged;
			m_textBoxGroupTitle.Text = ((TimeSpanDataField.VariableSizeIntervalGrouping) m_groupMembership).UpperGroupTitle;
			m_textBoxGroupTitle.TextChanged += TextBoxGroupTitle_TextChanged;
		}

		/// <summary>
		/// Routes typed text by the current selection: upper flag first, then lower flag, then the
		/// strip's selected interval. If none applies, the text is dropped. An interval title
		/// change is followed by UpdateIntervals so the strip redraws.
		/// </summary>
		private void TextBoxGroupTitle_TextChanged(object sender, EventArgs e)
		{
			var groupMembership = (TimeSpanDataField.VariableSizeIntervalGrouping) m_groupMembership;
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
				m_intervalEditUserControl.UpdateIntervals();
			}
		}

		private void TimeSpanEditUserControlSize_ValueChanged(object sender, EventArgs e)
		{
			// With no interval selected, such as while an outer group is selected, size changes
			// are ignored.
			if (m_intervalEditUserControl.SelectedInterval != null)
			{
				m_intervalEditUserControl.SelectedInterval.Size = m_timeSpanEditUserControlSize.Value;
				m_intervalEditUserControl.UpdateIntervals();

				m_labelIntervalRange.Text = GetIntervalString();
			}
		}

		/// <summary>
		/// Clearing both outer-group flags makes later title edits target the interval. While the
		/// boxes are filled, both change handlers stay unhooked. A null selection resets the boxes
		/// to zero and empty text.
		/// </summary>
		private void IntervalEditUserControl_SelectedIntervalChanged(object sender, EventArgs e)
		{
			m_lowerGroupSelected = false;
			m_upperGroupSelected = false;
			var enable = m_intervalEditUserControl.SelectedInterval != null;
			m_timeSpanEditUserControlSize.Enabled = enable;
			m_textBoxGroupTitle.Enabled = enable;
			m_buttonDelete.Enabled = enable;

			m_timeSpanEditUserControlSize.ValueChanged -= TimeSpanEditUserControlSize_ValueChanged;
			m_textBoxGroupTitle.TextChanged -= TextBoxGroupTitle_TextChanged;

			if (enable)
			{
				m_timeSpanEditUserControlSize.Value = m_intervalEditUserControl.SelectedInterval.Size;
				m_textBoxGroupTitle.Text = m_intervalEditUserControl.SelectedInterval.Title;
				m_labelIntervalRange.Text = GetIntervalString();
			}
			else
			{
				m_timeSpanEditUserControlSize.Value = default(TimeSpan);
				m_textBoxGroupTitle.Text = string.Empty;
				m_labelIntervalRange.Text = string.Empty;
			}

			m_timeSpanEditUserControlSize.ValueChanged += TimeSpanEditUserControlSize_ValueChanged;
			m_textBoxGroupTitle.TextChanged += TextBoxGroupTitle_TextChanged;
		}

		/// <summary>
		/// Walks Intervals in order, starting at Origin and adding each size until it reaches the
		/// selected interval, compared with ==. For example, with origin 0, sizes 1h, 2h and 30m,
		/// and the third selected, from = 3h and to = 3h30m. If no interval matches, from ends at
		/// the origin plus every size and to stays zero.
		/// </summary>
		private string GetIntervalString()
		{
			var from = m_intervalEditUserControl.GroupMembership.Origin;
			var to = default(TimeSpan);
			foreach (var interval in m_intervalEditUserControl.GroupMembership.Intervals)
			{
				if (interval == m_intervalEditUserControl.SelectedInterval)
				{
					to = from + interval.Size;
					break;
				}
				from += interval.Size;
			}
			return $"{m_intervalEditUserControl.GroupMembership.DataField.FormatValue(from)} - " + $"{m_intervalEditUserControl.GroupMembership.DataField.FormatValue(to)}";
		}

		private void ButtonDelete_Click(object sender, EventArgs e)
		{
			m_intervalEditUserControl.DeleteInterval();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.m_labelOrigin = new System.Windows.Forms.Label();
			this.m_labelGroupSize = new System.Windows.Forms.Label();
			this.m_textBoxGroupTitle = new System.Windows.Forms.TextBox();
			this.m_labelGroupTitle = new System.Windows.Forms.Label();
			this.m_timeSpanEditUserControlSize = new SysaVo.WinForms.Internal.UI.TimeSpanEditUserControl();
			this.m_timeSpanEditUserControlOrigin = new SysaVo.WinForms.Internal.UI.TimeSpanEditUserControl();
			this.m_buttonDelete = new System.Windows.Forms.Button();
			this.m_labelIntervalRange = new System.Windows.Forms.Label();
			this.m_intervalEditUserControl = new IntervalEditUserControl<TimeSpan, TimeSpan>();

			this.SuspendLayout();
			// 
			// m_labelOrigin
			// 
			this.m_labelOrigin.AutoSize = true;
			this.m_labelOrigin.Location = new System.Drawing.Point(4, 8);
			this.m_labelOrigin.Name = "m_labelOrigin";
			this.m_labelOrigin.Size = new System.Drawing.Size(35, 13);
			this.m_labelOrigin.TabIndex = 2;
			this.m_labelOrigin.Text = "label1";
			// 
			// m_labelGroupSize
			// 
			this.m_labelGroupSize.AutoSize = true;
			this.m_labelGroupSize.Location = new System.Drawing.Point(4, 107);
			this.m_labelGroupSize.Name = "m_labelGroupSize";
			this.m_labelGroupSize.Size = new System.Drawing.Size(35, 13);
			this.m_labelGroupSize.TabIndex = 3;
			this.m_labelGroupSize.Text = "label1";
			// 
			// m_textBoxGroupTitle
			// 
			this.m_textBoxGroupTitle.Enabled = false;
			this.m_textBoxGroupTitle.Location = new System.Drawing.Point(107, 78);
			this.m_textBoxGroupTitle.Name = "m_textBoxGroupTitle";
			this.m_textBoxGroupTitle.Size = new System.Drawing.Size(159, 20);
			this.m_textBoxGroupTitle.TabIndex = 15;
			// 
			// m_labelGroupTitle
			// 
			this.m_labelGroupTitle.AutoSize = true;
			this.m_labelGroupTitle.Location = new System.Drawing.Point(4, 81);
			this.m_labelGroupTitle.Name = "m_labelGroupTitle";
			this.m_labelGroupTitle.Size = new System.Drawing.Size(29, 13);
			this.m_labelGroupTitle.TabIndex = 14;
			this.m_labelGroupTitle.Text = "label";
			// 
			// m_timeSpanEditUserControlSize
			// 
			this.m_timeSpanEditUserControlSize.Enabled = false;
			this.m_timeSpanEditUserControlSize.MaxValue = TimeSpan.Parse("10675199.02:48:05.4775807");
			this.m_timeSpanEditUserControlSize.MinValue = TimeSpan.Parse("00:00:00");

			this.m_timeSpanEditUserControlSize.Location = new System.Drawing.Point(106, 102);
			this.m_timeSpanEditUserControlSize.Name = "m_timeSpanEditUserControlSize";
			this.m_timeSpanEditUserControlSize.Size = new System.Drawing.Size(160, 26);
			this.m_timeSpanEditUserControlSize.TabIndex = 16;
			// 
			// m_timeSpanEditUserControlOrigin
			// 
			this.m_timeSpanEditUserControlOrigin.Location = new System.Drawing.Point(106, 4);
			this.m_timeSpanEditUserControlOrigin.MaxValue = TimeSpan.Parse("10675199.02:48:05.4775807");
			this.m_timeSpanEditUserControlOrigin.MinValue = TimeSpan.Parse("00:00:00");

			this.m_timeSpanEditUserControlOrigin.Name = "m_timeSpanEditUserControlOrigin";
			this.m_timeSpanEditUserControlOrigin.Size = new System.Drawing.Size(160, 26);
			this.m_timeSpanEditUserControlOrigin.TabIndex = 9;
			// 
			// m_intervalEditUserControl
			// 
			this.m_intervalEditUserControl.GroupMembership = null;
			this.m_intervalEditUserControl.Location = new System.Drawing.Point(7, 33);
			this.m_intervalEditUserControl.Margin = new System.Windows.Forms.Padding(0);
			this.m_intervalEditUserControl.Name = "m_intervalEditUserControl";
			this.m_intervalEditUserControl.Size = new System.Drawing.Size(259, 40);
			this.m_intervalEditUserControl.TabIndex = 13;
			// 
			// m_buttonDelete
			// 
			this.m_buttonDelete.Location = new System.Drawing.Point(104, 151);
			this.m_buttonDelete.Name = "m_buttonDelete";
			this.m_buttonDelete.Size = new System.Drawing.Size(160, 23);
			this.m_buttonDelete.TabIndex = 22;
			this.m_buttonDelete.Text = "Delete interval";
			this.m_buttonDelete.UseVisualStyleBackColor = true;
			this.m_buttonDelete.Click += this.ButtonDelete_Click;
			//
			//m_labelIntervalRange
			//
			this.m_labelIntervalRange.AutoSize = false;
			this.m_labelIntervalRange.Location = new System.Drawing.Point(104, 131);
			this.m_labelIntervalRange.Name = "m_labelIntervalRange";
			this.m_labelIntervalRange.Size = new System.Drawing.Size(160, 13);
			this.m_labelIntervalRange.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.m_labelIntervalRange.TabIndex = 23;
			// 
			// TimeSpanVariableSizeIntervalGroupMembershipUserControl
			// 
			this.Controls.Add(this.m_labelIntervalRange);
			this.Controls.Add(this.m_intervalEditUserControl);
			this.Controls.Add(this.m_timeSpanEditUserControlOrigin);
			this.Controls.Add(this.m_timeSpanEditUserControlSize);
			this.Controls.Add(this.m_textBoxGroupTitle);
			this.Controls.Add(this.m_labelGroupTitle);
			this.Controls.Add(this.m_labelOrigin);
			this.Controls.Add(this.m_labelGroupSize);
			this.Controls.Add(this.m_buttonDelete);
			this.Name = "TimeSpanVariableSizeIntervalGroupMembershipUserControl";
			this.Size = new System.Drawing.Size(1166, 667);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private Button m_buttonDelete;
		private Label m_labelIntervalRange;
		/// <summary>
		/// Stored as the interface, but every handler casts it to VariableSizeIntervalGrouping.
		/// </summary>
		private DataField.IGroupMembership m_groupMembership;
		private IntervalEditUserControl<TimeSpan, TimeSpan> m_intervalEditUserControl;
		private TimeSpanEditUserControl m_timeSpanEditUserControlSize;
		private TimeSpanEditUserControl m_timeSpanEditUserControlOrigin;
		private Label m_labelGroupSize;
		private Label m_labelOrigin;
		/// <summary>
		/// At most one of this and m_upperGroupSelected is true, because each selection handler
		/// sets both.
		/// </summary>
		private bool m_lowerGroupSelected;
		private Label m_labelGroupTitle;
		private TextBox m_textBoxGroupTitle;
		private IContainer components;
		private bool m_upperGroupSelected;
	}
}
