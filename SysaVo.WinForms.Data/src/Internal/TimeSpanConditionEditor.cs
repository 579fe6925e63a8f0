/*
 * A WinForms condition editor shows a time span as a label and swaps in an editable picker while
 * the mouse is over it. Hovering the label hides it and shows and focuses the picker. Losing
 * focus, or the pointer leaving the inset bounds, swaps back. Picker value changes update the
 * label and raise the condition-changed notification.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace SysaVo.WinForms.Data.Internal
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class TimeSpanConditionEditor : ConditionEditorBase
	{
		private System.ComponentModel.IContainer components;
		private SysaVo.WinForms.Internal.UI.TimeSpanEditUserControl m_timeSpanPicker;
		private System.Windows.Forms.Label m_label;

		public TimeSpanConditionEditor()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Must run after InitializeComponent, because it wires handlers onto the controls that
			// call creates.
			Initialize();
		}

		private void Initialize()
		{
			m_timeSpanPicker.Visible = false;
			m_label.Text = m_timeSpanPicker.Text;

			// Add event handlers.
			m_label.MouseEnter += new EventHandler(Label_MouseEnter);
			// Keeps the label in step with every text change of the picker, not only with value
			// changes.
			m_timeSpanPicker.TextChanged += new EventHandler((sender, args) =>
			{
				m_label.Text = m_timeSpanPicker.Text;
			});
			m_timeSpanPicker.LostFocus += new EventHandler(TimeSpanPicker_LostFocus);

			// Make sure the time span picker is hidden when the mouse leaves the control.
			AddMouseLeaveEvent(m_timeSpanPicker);
			this.MouseLeave += new EventHandler(Control_MouseLeave);
		}

		private void TimeSpanPicker_LostFocus(object sender, System.EventArgs e)
		{
			m_timeSpanPicker.Visible = false;
			m_label.Visible = true;
		}

		/// <summary>
		/// Recurses through the child controls, so that leaving any inner part of the picker also
		/// triggers the bounds check.
		/// </summary>
		private void AddMouseLeaveEvent(Control control)
		{
			control.MouseLeave += new EventHandler(Control_MouseLeave);
			foreach (Control child in control.Controls)
			{
				AddMouseLeaveEvent(child);
			}
		}

		private void Control_MouseLeave(object sender, System.EventArgs e)
		{
			Rectangle bounds = this.DisplayRectangle;
			// Shrinks the rectangle by 2 pixels on each side, the same as the control's Padding,
			// so a pointer on that border counts as outside.
			bounds.Inflate(-2, -2);
			Point pt = PointToClient(Control.MousePosition);
			if (!bounds.Contains(pt))
			{
				m_timeSpanPicker.Visible = false;
				m_label.Visible = true;
				m_label.Focus();
			}
		}

		private void Label_MouseEnter(object sender, System.EventArgs e)
		{
			m_label.Visible = false;
			m_timeSpanPicker.Visible = true;
			m_timeSpanPicker.Focus();
		}

		private void TimeSpanPicker_ValueChanged(object sender, System.EventArgs e)
		{
			m_label.Text = m_timeSpanPicker.Text;
			OnConditionChanged(ConditionChangedEventArgs.Empty);
		}

		// Clean up any resources being used.
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.m_timeSpanPicker = new SysaVo.WinForms.Internal.UI.TimeSpanEditUserControl();
			this.m_label = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// m_timeSpanPicker
			// 
			this.m_timeSpanPicker.Format = "d \'days\' h:m:s f \'ms\'";
			this.m_timeSpanPicker.Location = new System.Drawing.Point(2, 2);
			this.m_timeSpanPicker.Margin = new System.Windows.Forms.Padding(0);
			this.m_timeSpanPicker.MaxValue = System.TimeSpan.Parse("10675199.02:48:05.4775807");
			this.m_timeSpanPicker.MinValue = System.TimeSpan.Parse("00:00:00");
			this.m_timeSpanPicker.Name = "m_timeSpanPicker";
			this.m_timeSpanPicker.Size = new System.Drawing.Size(154, 26);
			this.m_timeSpanPicker.TabIndex = 0;
			this.m_timeSpanPicker.Value = System.TimeSpan.Parse("00:00:00");
			this.m_timeSpanPicker.ValueChanged += new System.EventHandler(this.TimeSpanPicker_ValueChanged);
			// 
			// m_label
			// 
			this.m_label.Location = new System.Drawing.Point(3, 8);
			this.m_label.Margin = new System.Windows.Forms.Padding(0);
			this.m_label.Name = "m_label";
			this.m_label.Size = new System.Drawing.Size(136, 20);
			this.m_label.TabIndex = 1;
			// 
			// TimeSpanConditionEditor
			// 
			this.Controls.Add(this.m_label);
			this.Controls.Add(this.m_timeSpanPicker);
			this.Margin = new System.Windows.Forms.Padding(0);
			this.Name = "TimeSpanConditionEditor";
			this.Padding = new System.Windows.Forms.Padding(2);
			this.Size = new System.Drawing.Size(158, 30);
			this.ResumeLayout(false);
		}

		public TimeSpan Value
		{
			get
			{
				return m_timeSpanPicker.Value;
			}
			set
			{
				m_timeSpanPicker.Value = value;
			}
		}

		protected override void DataFieldSet()
		{
			base.DataFieldSet();
			// A null field or an empty format leaves the designer's default format in place.
			if (DataField != null && !string.IsNullOrEmpty(DataField.Format))
			{
				m_timeSpanPicker.Format = DataField.Format;
			}
		}

		protected override void CopyValuesProtected(ConditionEditorBase editor)
		{
			// Copies only from another TimeSpanConditionEditor; other editor types are ignored.
			TimeSpanConditionEditor typedEditor = editor as TimeSpanConditionEditor;
			if (typedEditor != null)
			{
				this.Value = typedEditor.Value;
			}
		}
	}
}
