/*
 * A drop-down form that edits one X axis of a chart: which data field its label is bound to,
 * whether that field is grouped, and how it is grouped. LoadState picks the axis, and Update and
 * SetupControls copy the chart state into the controls. The user handlers then change the chart's
 * DataAnalysisTransformer Grouping and Pivoting lists and its AxesX collection. Selecting a field
 * or clearing the check box can remove X axes, and then the hosting context menu is closed if more
 * than one axis existed before. The arrow buttons swap label bindings with a neighbouring axis and
 * reorder Grouping to match.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using SysaVo.WinForms.Internal;
using SysaVo.WinForms.Internal.UI;
using SysaVo.WinForms.Data;
using SysaVo.WinForms.Data.Internal;
using ChartFX.WinForms.Internal.UI;
using ChartFX.WinForms.Internal;
using ChartFX.WinForms.Adornments;
using ChartFX.WinForms;

namespace ChartFX.WinForms.Internal.UI
{
	internal class GroupingForm : DropDownMenuForm
	{
		/// <summary>
		/// The axis being edited. The arrow handlers replace it with the neighbour they return,
		/// which now carries the same field, so the form keeps editing that field.
		/// </summary>
		AxisX m_mainAxis;
		private IContainer components;
		private DataFieldSelectorButton m_buttonDataField;
		private CheckBox m_checkBoxGroupData;
		private Label m_labelDataColumn;
		private DropDownImageButton m_dropDownGroupMembership;
		private PictureBox m_pictureBoxMoveUp;
		private PictureBox m_pictureBoxMoveDown;
		private Panel m_panelGroupMembership;



		protected override void LoadStrings(IAmbient ambient)
		{
			m_checkBoxGroupData.Text = ((IStringAmbient)ambient).GetStringFromTable("GroupBy");
			m_labelDataColumn.Text = ((IStringAmbient)ambient).GetStringFromTable("DataColumn");
		}


		public override void LoadState(Object state)
		{
			base.LoadState(state);

			// State must be an AxisX or an AxisScale. Any other non-null type makes the AxisScale
			// cast throw InvalidCastException.
			m_mainAxis = state is AxisX ? (AxisX) state : (AxisX) ((AxisScale) state).Axis;
			Update();
        }


        /// <summary>
        /// Offers only visible, groupable fields. When there are several X axes, it also drops
        /// labels already bound to other axes, so one field is not offered for two axes.
        /// </summary>
        DataFieldCollection MapNotGroupedDataFields(DataFieldCollection fields)
        {
            DataFieldCollection dataFields = new DataFieldCollection();

            foreach (DataField field in fields)
            {
				if (field.Visible && field.CanGroupBy)
                    dataFields.Add(field);
            }

            if (Chart.AxesX.Count > 1)
				foreach (AxisX x in Chart.AxesX)
				{
					if (m_mainAxis == x)
						continue;
					dataFields.Remove(x.Bindings.Label);
				}
            return dataFields;
        }
        

		/// <summary>
		/// Removes the field from Grouping and then does the same, recursively, for every field in
		/// Grouping whose ParentField is this one. Returns at once if the field is not grouped,
		/// which ends the recursion.
		/// </summary>
		private static void MoveDataAxisDown(Chart chart, DataField dataField)
		{
			if (!chart.DataSourceSettings.DataAnalysisTransformer.Grouping.Contains(dataField))
				return;
			chart.DataSourceSettings.DataAnalysisTransformer.Grouping.Remove(dataField);
			// Axes are dropped only while more than one exists, so this path never removes the
			// last X axis.
			if (chart.AxesX.Count > 1)
			{
				AxisX axisX = FindAxisX(chart, dataField);
				if (axisX != null)
					ChangeAxisOrder(chart, axisX);
			}

			int index = 0;
			while (index < chart.DataSourceSettings.DataAnalysisTransformer.Grouping.Count)
			{
				DataField field = chart.DataSourceSettings.DataAnalysisTransformer.Grouping[index];
				if (field.ParentField == dataField)
				{
					MoveDataAxisDown(chart, field);
					// The recursive call removed this child, which shifts later items left.
					// Without the decrement one item would be skipped. Example: with [B, C] both
					// children, B is removed at index 0, the list becomes [C], and index returns
					// to 0 to reach C.
					index--;
				}
				index++;
			}
		}

		/// <summary>
		/// Puts the field in Grouping, taking it out of Pivoting and appending it. It then walks up
		/// the ParentField chain and inserts each missing ancestor just before its child, so
		/// ancestors come first. Example: with Grouping empty and Month having parent Year, Month
		/// is appended at 0, then Year is inserted at 0, giving [Year, Month].
		/// </summary>
		private static void MoveAxisXup(Chart chart, DataField dataField)
		{
			if (!chart.DataSourceSettings.DataAnalysisTransformer.Grouping.Contains(dataField))
			{
				chart.DataSourceSettings.DataAnalysisTransformer.Pivoting.Remove(dataField);
				chart.DataSourceSettings.DataAnalysisTransformer.Grouping.Add(dataField);
			}

			while (dataField.ParentField != null)
			{
				int i = chart.DataSourceSettings.DataAnalysisTransformer.Grouping.IndexOf(dataField);

				if (!chart.DataSourceSettings.DataAnalysisTransformer.Grouping.Contains(dataField.ParentField))
				{
					chart.DataSourceSettings.DataAnalysisTransformer.Pivoting.Remove(dataField.ParentField);
					chart.DataSourceSettings.DataAnalysisTransformer.Grouping.Insert(i, dataField.ParentField);
				}

				dataField = dataField.ParentField;
			}
        }


        /// <summary>
        /// An axis that is not first is simply removed. For the first axis, the next axis is moved
        /// into slot 0 and then x is removed. Series that pointed at x are then redirected to that
        /// next axis. Callers check for more than one axis first, because AxesX[index + 1] needs a
        /// second axis.
        /// </summary>
        static void ChangeAxisOrder(Chart chart, AxisX x)
        {
            int index = chart.AxesX.IndexOf(x);

            if (index > 0)
            {
                chart.AxesX.Remove(x);
                return;
            }

            AxisX next = chart.AxesX[index + 1];
            chart.AxesX.Remove(next);
            chart.AxesX.Insert(index, next);
            chart.AxesX.Remove(x);

			if (x == chart.AllSeries.Attributes.axisX)
				chart.AllSeries.Attributes.axisX = next;

			foreach (SeriesAttributes sa in chart.SeriesAttributes)
			{
				if (x == sa.AxisX)
					sa.AxisX = next;
			}
		}

        /// <summary>
        /// Matches on either Label or KeyLabel and returns the first axis found, or null if there
        /// is none.
        /// </summary>
        static AxisX FindAxisX(Chart chart, DataField dataField)
        {
            foreach (AxisX x in chart.AxesX)
            {
                if (dataField == x.Bindings.Label || dataField == x.Bindings.KeyLabel)
                {
                    return x;
                }
            }

            return null;
        }


        void OnDataFieldClick(object sender, EventArgs e)
		{
			DataField selectedField = (DataField)m_buttonDataField.SelectedValue;
			ExtendedDataFieldChartSettings settings = selectedField.GetChartExtendedSettings();
			bool canGroup = selectedField.CanGroupBy;

			if (canGroup)
			{
                // The count is captured before MoveDataAxisDown, because that call can remove axes
                // and lower it.
                bool enable = Chart.AxesX.Count > 1;
                // The field currently bound to this axis leaves Grouping, along with its
                // descendants, before the new field is bound.
                MoveDataAxisDown(Chart, m_mainAxis.Bindings.Label);

				if (settings.XAxisPreference == XAxisPreference.Grouping)
					MoveAxisXup(Chart, selectedField);
				else if (enable)
					((Form)ItemContainer.ContextMenu).Close();
            }
			else if (Chart.AxesX.Count > 1)
			{
				ChangeAxisOrder(Chart, m_mainAxis);
				((Form)ItemContainer.ContextMenu).Close();
			}

			// The label is bound on every path, even after the menu has been closed.
			m_mainAxis.Bindings.Label = selectedField;
			SetupControls(selectedField, canGroup);
        }

        /// <summary>
        /// Applies the chosen grouping method to the bound field and swaps in that method's own
        /// input controls. It then repaints with DataBind so the data is regrouped.
        /// </summary>
        private void OnGroupMembershipClick(object sender, EventArgs e)
		{
			DataField dataField = m_mainAxis.Bindings.Label;
            dataField.GroupMembership = (DataField.IGroupMembership)m_dropDownGroupMembership.SelectedValue;
			m_panelGroupMembership.Controls.Clear();
			m_panelGroupMembership.Controls.Add(((IGroupMembershipEx)dataField.GroupMembership).GetInputControls());

			SysaVo.WinForms.Internal.UI.ControlStyleUtils.ApplyStandardControlStyles(this, true);

			Chart.Repaint(RepaintFlags.Invalidate | RepaintFlags.DataBind);
		}

		/// <summary>
		/// The strip is cut into 16x16 images. Images 0 and 1 are the normal up and down arrows.
		/// Images 2 and 3 are used when the axis is first or last. Example: with three axes and
		/// this one at index 2, up shows 0 and down shows 3. A single axis shows 2 and 3.
		/// </summary>
		private void Update()
		{
			ImageList il = new ImageList();
			il.ColorDepth = ColorDepth.Depth32Bit;
			il.ImageSize = new Size(16,16);

			il.Images.AddStrip(ChartFX.WinForms.Properties.ImageResources.UpDownArrowsBitmap);
			int lastIndex = Chart.AxesX.Count - 1;
			int currentIndex = Chart.AxesX.IndexOf(m_mainAxis);

			m_pictureBoxMoveUp.Image = il.Images[ currentIndex == 0 ? 2 : 0 ];
			m_pictureBoxMoveDown.Image = il.Images[ currentIndex == lastIndex ? 3 : 1 ];

			DataField dataField = m_mainAxis.Bindings.Label;
			// With no bound field, the controls are filled without a selection and with grouping
			// disabled.
			if (dataField == null)
			{
				SetupControls(null, false);
				return;
			}
			SetupControls(dataField, dataField.CanGroupBy);
		}

		private void SetupControls(DataField selectedField, bool groupable)
		{
			m_checkBoxGroupData.Enabled = groupable;
			m_dropDownGroupMembership.Enabled = groupable;

			// Handlers are detached while the values below are set, so SelectedValue and Checked
			// changes made here do not re-enter OnDataFieldClick or the other handlers. Because -=
			// removes one subscription, detaching and later reattaching leaves exactly one of
			// each, including those added in InitializeComponent.
			UnsubscribeEvents();

            DataFieldCollection mapped = MapNotGroupedDataFields(Chart.DataSourceSettings.DataFields);
			m_buttonDataField.SetDataFields(mapped);

            m_buttonDataField.SelectedValue = selectedField;

            // The check box reflects whether the field is currently in Grouping, not whether it
            // can be grouped.
            m_checkBoxGroupData.Checked = Chart.DataSourceSettings.DataAnalysisTransformer.Grouping.Contains(selectedField);

            m_dropDownGroupMembership.Items.Clear();
			if (selectedField != null)
			{
				// Null entries are skipped. The entry equal to the field's current GroupMembership
				// becomes the selected one.
				foreach (DataField.IGroupMembership membership in selectedField.GroupMembershipList)
				{
					if (membership == null)
						continue;
					m_dropDownGroupMembership.Items.Add(new DropDownButtonOption() { Value = membership, Text = membership.Name } );
					if (membership != null && membership.Equals(selectedField.GroupMembership))
					{
						m_dropDownGroupMembership.SelectedValue = membership;
					}
				}
			}

			m_panelGroupMembership.Controls.Clear();
			// Groupable is false whenever selectedField is null, so this dereference only runs
			// with a field.
			if (groupable)
				m_panelGroupMembership.Controls.Add(((IGroupMembershipEx)selectedField.GroupMembership).GetInputControls());

			SysaVo.WinForms.Internal.UI.ControlStyleUtils.ApplyStandardControlStyles(this, true);

			SubscribeEvents();
		}

		private void SubscribeEvents()
		{
			m_buttonDataField.SelectedValueChanged += OnDataFieldClick;
			m_checkBoxGroupData.CheckedChanged += OnCheckBoxGroupDataChanged;
			m_dropDownGroupMembership.SelectedValueChanged += OnGroupMembershipClick;
		}

		private void UnsubscribeEvents()
		{
			m_buttonDataField.SelectedValueChanged -= OnDataFieldClick;
			m_checkBoxGroupData.CheckedChanged -= OnCheckBoxGroupDataChanged;
			m_dropDownGroupMembership.SelectedValueChanged -= OnGroupMembershipClick;
		}

		private void OnPictureBoxMoveDown(object sender, EventArgs e)
		{
			m_mainAxis = ChangeAxisPosition(Chart, m_mainAxis);
			Update();
		}

		private void OnPictureBoxMoveUp(object sender, EventArgs e)
		{
			m_mainAxis = ChangeAxisPositionUp(Chart, m_mainAxis);
			Update();
        }
        
        
		/// <summary>
		/// Swaps label bindings with the next axis and mirrors the swap in Grouping. Example: with
		/// Grouping [A, B], axis 0 = A and axis 1 = B, i is 0, B is removed and reinserted at 0
		/// giving [B, A], and the axes become B and A. If the axis is already last, it is returned
		/// unchanged.
		/// </summary>
		static AxisX ChangeAxisPosition(Chart chart, AxisX axisX)
		{
			int lastIndex = chart.AxesX.Count - 1;
			int index = chart.AxesX.IndexOf(axisX);

			if (lastIndex == index)
				return axisX;

			AxisX neighbour = chart.AxesX[index + 1];
			DataField dataField = axisX.Bindings.Label;
			DataField neighbourDataField = neighbour.Bindings.Label;

			int i = chart.DataSourceSettings.DataAnalysisTransformer.Grouping.IndexOf(dataField);
			chart.DataSourceSettings.DataAnalysisTransformer.Grouping.Remove(neighbourDataField);
			if (i >= 0)
				chart.DataSourceSettings.DataAnalysisTransformer.Grouping.Insert(i, neighbourDataField);

			axisX.Bindings.Label = neighbourDataField;
			neighbour.Bindings.Label = dataField;
			return neighbour;
		}

		/// <summary>
		/// Mirror of ChangeAxisPosition toward index 0. Example: with Grouping [A, B] and axis 1 =
		/// B, i is 0 and B is moved to 0 giving [B, A]. The labels are swapped, and axis 0, now
		/// bound to B, is returned.
		/// </summary>
		private static AxisX ChangeAxisPositionUp(Chart chart, AxisX axisX)
		{
			int index = chart.AxesX.IndexOf(axisX);

			if (index == 0)
				return axisX;

			AxisX neighbour = chart.AxesX[index - 1];
			DataField dataField = axisX.Bindings.Label;
			DataField neighbourDataField = neighbour.Bindings.Label;

			int i = chart.DataSourceSettings.DataAnalysisTransformer.Grouping.IndexOf(neighbourDataField);
			chart.DataSourceSettings.DataAnalysisTransformer.Grouping.Remove(dataField);
			if (i >= 0)
				chart.DataSourceSettings.DataAnalysisTransformer.Grouping.Insert(i, dataField);

			axisX.Bindings.Label = neighbourDataField;
			neighbour.Bindings.Label = dataField;
			return neighbour;
		}

		/// <summary>
		/// Checking adds the field and its ancestors to Grouping. Unchecking removes it and its
		/// descendants, which can remove axes, so the menu is closed when more than one axis
		/// existed first.
		/// </summary>
		void OnCheckBoxGroupDataChanged(object sender, EventArgs e)
		{
			DataField field = m_mainAxis.Bindings.Label;

			if (m_checkBoxGroupData.Checked)
				MoveAxisXup(Chart, field);
			else
			{
				bool enable = Chart.AxesX.Count > 1;
				MoveDataAxisDown(Chart, field);
				if (enable)
					((Form)ItemContainer.ContextMenu).Close();
			}
		}

		/// <summary>
		/// A mouse move over the form itself clears both arrow borders. The arrow boxes' own enter
		/// and leave handlers set and clear them.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			m_pictureBoxMoveUp.BorderStyle = BorderStyle.None;
			m_pictureBoxMoveDown.BorderStyle = BorderStyle.None;
		}

		void OnPictureBoxMouseEnter(object sender, EventArgs e)
		{
			PictureBox field = (PictureBox)sender;

			field.BorderStyle = BorderStyle.FixedSingle;

			this.Invalidate(field.ClientRectangle);
		}

		void OnPictureBoxMouseLeave(object sender, EventArgs e)
		{
			PictureBox field = (PictureBox)sender;

			field.BorderStyle = BorderStyle.None;

			this.Invalidate(field.ClientRectangle);
		}

		/// <summary>
		/// True if the base reports a dependent window, or if the grouping input control is a
		/// GroupMembershipUserControl whose MacroEdit drop-down is open.
		/// </summary>
		public override bool HasDependantWindows
		{
			get
			{
				GroupMembershipUserControl control = null;
				if (m_panelGroupMembership.Controls.Count > 0)
					control = m_panelGroupMembership.Controls[0] as GroupMembershipUserControl;

				if (base.HasDependantWindows)
					return true;

				if (control == null)
					return false;

				return control.MacroEdit.IsDropDownVisible;
			}
			set
			{
				base.HasDependantWindows = value;
			}
		}

		public override Size DefaultSize
		{
			get
			{
				// Matches the size set in InitializeComponent.
				return new Size { Width = 273, Height = 246 };
			}
		}

		public override void InitializeForm()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.m_buttonDataField = new ChartFX.WinForms.Internal.UI.DataFieldSelectorButton();
            this.m_checkBoxGroupData = new System.Windows.Forms.CheckBox();
            this.m_labelDataColumn = new System.Windows.Forms.Label();
            this.m_dropDownGroupMembership = new SysaVo.WinForms.Internal.UI.DropDownImageButton();
            this.m_pictureBoxMoveUp = new System.Windows.Forms.PictureBox();
            this.m_pictureBoxMoveDown = new System.Windows.Forms.PictureBox();
            this.m_panelGroupMembership = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.m_pictureBoxMoveUp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_pictureBoxMoveDown)).BeginInit();
            this.SuspendLayout();
            // 
            // m_buttonDataField
            // 
            this.m_buttonDataField.BackColor = System.Drawing.SystemColors.Control;
            this.m_buttonDataField.ButtonImage = null;
            this.m_buttonDataField.SetDataFields(null);
            this.m_buttonDataField.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(180)))), ((int)(((byte)(180)))), ((int)(((byte)(180)))));
            this.m_buttonDataField.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(203)))), ((int)(((byte)(217)))), ((int)(((byte)(240)))));
            this.m_buttonDataField.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(203)))), ((int)(((byte)(217)))), ((int)(((byte)(240)))));
            this.m_buttonDataField.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.Control;
            this.m_buttonDataField.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_buttonDataField.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.m_buttonDataField.ItemsPerRow = 1;
            this.m_buttonDataField.Location = new System.Drawing.Point(106, 7);
            this.m_buttonDataField.Name = "m_dataFieldButton";
            this.m_buttonDataField.RespectImageSize = true;
            this.m_buttonDataField.SelectedIndex = -1;
            this.m_buttonDataField.SelectedValue = null;
            this.m_buttonDataField.Size = new System.Drawing.Size(113, 23);
            this.m_buttonDataField.TabIndex = 2;
            this.m_buttonDataField.UseVisualStyleBackColor = true;
            this.m_buttonDataField.SelectedValueChanged += new System.EventHandler(this.OnDataFieldClick);
            // 
            // m_checkBoxGroupData
            // 
            this.m_checkBoxGroupData.AutoSize = true;
            this.m_checkBoxGroupData.Location = new System.Drawing.Point(7, 40);
            this.m_checkBoxGroupData.Name = "m_checkBoxGroupData";
            this.m_checkBoxGroupData.Size = new System.Drawing.Size(93, 17);
            this.m_checkBoxGroupData.TabIndex = 17;
            this.m_checkBoxGroupData.UseVisualStyleBackColor = true;
            this.m_checkBoxGroupData.CheckedChanged += new System.EventHandler(this.OnCheckBoxGroupDataChanged);
            // 
            // m_labelDataColumn
            // 
            this.m_labelDataColumn.AutoSize = true;
            this.m_labelDataColumn.Location = new System.Drawing.Point(4, 12);
            this.m_labelDataColumn.Name = "m_labelDataColumn";
            this.m_labelDataColumn.Size = new System.Drawing.Size(68, 13);
            this.m_labelDataColumn.TabIndex = 18;
            // 
            // m_dropDownGroupMembership
            // 
            this.m_dropDownGroupMembership.BackColor = System.Drawing.SystemColors.Control;
            this.m_dropDownGroupMembership.ButtonImage = null;
            this.m_dropDownGroupMembership.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(180)))), ((int)(((byte)(180)))), ((int)(((byte)(180)))));
            this.m_dropDownGroupMembership.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(203)))), ((int)(((byte)(217)))), ((int)(((byte)(240)))));
            this.m_dropDownGroupMembership.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(203)))), ((int)(((byte)(217)))), ((int)(((byte)(240)))));
            this.m_dropDownGroupMembership.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.Control;
            this.m_dropDownGroupMembership.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_dropDownGroupMembership.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.m_dropDownGroupMembership.ItemsPerRow = 1;
            this.m_dropDownGroupMembership.Location = new System.Drawing.Point(106, 36);
            this.m_dropDownGroupMembership.Name = "m_dropDownGroupMembership";
            this.m_dropDownGroupMembership.RespectImageSize = false;
            this.m_dropDownGroupMembership.SelectedIndex = -1;
            this.m_dropDownGroupMembership.SelectedValue = null;
            this.m_dropDownGroupMembership.Size = new System.Drawing.Size(161, 23);
            this.m_dropDownGroupMembership.TabIndex = 19;
            this.m_dropDownGroupMembership.UseVisualStyleBackColor = false;
            this.m_dropDownGroupMembership.SelectedValueChanged += new System.EventHandler(this.OnGroupMembershipClick);
            // 
            // m_pictureBoxMoveUp
            // 
            this.m_pictureBoxMoveUp.InitialImage = null;
            this.m_pictureBoxMoveUp.Location = new System.Drawing.Point(249, 10);
            this.m_pictureBoxMoveUp.Name = "m_pictureBoxMoveUp";
            this.m_pictureBoxMoveUp.Size = new System.Drawing.Size(18, 18);
            this.m_pictureBoxMoveUp.TabIndex = 20;
            this.m_pictureBoxMoveUp.TabStop = false;
            this.m_pictureBoxMoveUp.Click += new System.EventHandler(this.OnPictureBoxMoveUp);
            this.m_pictureBoxMoveUp.MouseEnter += new System.EventHandler(this.OnPictureBoxMouseEnter);
            this.m_pictureBoxMoveUp.MouseLeave += new System.EventHandler(this.OnPictureBoxMouseLeave);
            // 
            // m_pictureBoxMoveDown
            // 
            this.m_pictureBoxMoveDown.Location = new System.Drawing.Point(225, 10);
            this.m_pictureBoxMoveDown.Name = "m_pictureBoxMoveDown";
            this.m_pictureBoxMoveDown.Size = new System.Drawing.Size(18, 18);
            this.m_pictureBoxMoveDown.TabIndex = 21;
            this.m_pictureBoxMoveDown.TabStop = false;
            this.m_pictureBoxMoveDown.Click += new System.EventHandler(this.OnPictureBoxMoveDown);
            this.m_pictureBoxMoveDown.MouseEnter += new System.EventHandler(this.OnPictureBoxMouseEnter);
            this.m_pictureBoxMoveDown.MouseLeave += new System.EventHandler(this.OnPictureBoxMouseLeave);
            // 
            // m_panelGroupMembership
            // 
            this.m_panelGroupMembership.Location = new System.Drawing.Point(0, 63);
            this.m_panelGroupMembership.Name = "m_panelGroupMembership";
            this.m_panelGroupMembership.Size = new System.Drawing.Size(273, 183);
            this.m_panelGroupMembership.TabIndex = 22;
            // 
            // Grouping
            // 
            this.Controls.Add(this.m_panelGroupMembership);
            this.Controls.Add(this.m_pictureBoxMoveDown);
            this.Controls.Add(this.m_pictureBoxMoveUp);
            this.Controls.Add(this.m_dropDownGroupMembership);
            this.Controls.Add(this.m_labelDataColumn);
            this.Controls.Add(this.m_checkBoxGroupData);
            this.Controls.Add(this.m_buttonDataField);
            this.Name = "Grouping";
            this.Size = new System.Drawing.Size(273, 246);
            this.Controls.SetChildIndex(this.m_buttonDataField, 0);
            this.Controls.SetChildIndex(this.m_checkBoxGroupData, 0);
            this.Controls.SetChildIndex(this.m_labelDataColumn, 0);
            this.Controls.SetChildIndex(this.m_dropDownGroupMembership, 0);
            this.Controls.SetChildIndex(this.m_pictureBoxMoveUp, 0);
            this.Controls.SetChildIndex(this.m_pictureBoxMoveDown, 0);
            this.Controls.SetChildIndex(this.m_panelGroupMembership, 0);
            ((System.ComponentModel.ISupportInitialize)(this.m_pictureBoxMoveUp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_pictureBoxMoveDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion



	}
}
