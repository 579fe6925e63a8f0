/*
 * Three WinForms user controls edit the grouping settings of a data field, each holding a group
 * membership object and writing user edits straight back into it. Assigning GroupMembership casts
 * the value to one concrete grouping type, fills the labels from Resources and binds the editors,
 * so it must be set before any handler runs. The string interval control lets an interval editor
 * show the intervals and mirrors the selected interval into three text boxes. The list-of-values
 * control shows groups and their values in two editable lists, each ending in an add-new row. The
 * time span control binds origin and size editors to the grouping.
 */
namespace SysaVo.WinForms.Data
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

    using SysaVo.WinForms.Data.Internal;
    using SysaVo.WinForms.Internal.UI;


    /// <summary>
    /// This class handles the user interface for the string interval grouping setting.
    /// </summary>
    internal class StringIntervalGroupMembershipUserControl : UserControl
    {
        /// <summary>
        /// Set only through GroupMembership; the handlers cast it to
        /// StringDataField.IntervalGrouping.
        /// </summary>
        private DataField.IGroupMembership m_groupMembership;
        private System.ComponentModel.IContainer components;
        private TextBox m_textBoxGroupTitle;
        private Label m_labelGroupTitle;
        private TextBox m_textBoxFrom;
        private Label m_labelFrom;
        private TextBox m_textBoxTo;
        private Label m_labelTo;
        private Button m_buttonDelete;
        private IntervalEditUserControl<double, double> m_intervalEditUserControl;

        /// <summary>
        /// Gets or sets the group membership
        /// </summary>
        public DataField.IGroupMembership GroupMembership
        {
            get
            {
                return m_groupMembership;
            }
            set
            {
                m_groupMembership = value;
                // A value of another grouping type throws InvalidCastException here, after
                // m_groupMembership has already been stored.
                var groupMembership = (StringDataField.IntervalGrouping)value;

                // Each assignment of GroupMembership adds another subscription, so the handler
                // runs once per assignment made.
                m_intervalEditUserControl.SelectedIntervalChanged += IntervalEditUserControl_SelectedIntervalChanged;
                m_intervalEditUserControl.StringGroupMembership = groupMembership;

                m_labelGroupTitle.Text = Resources.UIGroupingGroupTitle;
                m_labelFrom.Text = Resources.UIGroupingFrom;
                m_labelTo.Text = Resources.UIGroupingTo;
            }
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="StringIntervalGroupMembershipUserControl"/> class.
        /// </summary>
        public StringIntervalGroupMembershipUserControl()
        {
            InitializeComponent();
            this.AutoSize = true;
            this.Dock = DockStyle.Fill;
        }

        /// <summary>
        /// Syncs the text boxes with the editor's selection: they are enabled only while an
        /// interval is selected and are cleared otherwise. The TextChanged handlers are attached
        /// only by this method, so the boxes ignore typing until the first selection change.
        /// </summary>
        private void IntervalEditUserControl_SelectedIntervalChanged(object sender, EventArgs e)
        {
            bool hasSelectedInterval = m_intervalEditUserControl.SelectedStringInterval != null;

            m_textBoxFrom.Enabled = hasSelectedInterval;
            m_textBoxTo.Enabled = hasSelectedInterval;
            m_textBoxGroupTitle.Enabled = hasSelectedInterval;
            m_buttonDelete.Enabled = hasSelectedInterval;

            // Filling the boxes below must not fire the TextChanged handlers, which would write
            // the same text back into the interval and call UpdateIntervals. Removing handlers
            // that were never attached has no effect, so the first call needs no special case.
            RemoveEvents();

            if (hasSelectedInterval)
            {
                m_textBoxFrom.Text = m_intervalEditUserControl.SelectedStringInterval.From;
                m_textBoxTo.Text = m_intervalEditUserControl.SelectedStringInterval.To;
                m_textBoxGroupTitle.Text = m_intervalEditUserControl.SelectedStringInterval.Title;
            }
            else
            {
                m_textBoxFrom.Text = string.Empty;
                m_textBoxTo.Text = string.Empty;
                m_textBoxGroupTitle.Text = string.Empty;
            }
            
            AttachEvents();
            
        }

        private void AttachEvents()
        {
            m_textBoxFrom.TextChanged += TextBoxFrom_TextChanged;
            m_textBoxTo.TextChanged += TextBoxTo_TextChanged;
            m_textBoxGroupTitle.TextChanged += TextBoxGroupTitle_TextChanged;
        }

        private void RemoveEvents()
        {
            m_textBoxFrom.TextChanged -= TextBoxFrom_TextChanged;
            m_textBoxTo.TextChanged -= TextBoxTo_TextChanged;
            m_textBoxGroupTitle.TextChanged -= TextBoxGroupTitle_TextChanged;
        }

        /// <summary>
        /// Writes the typed title into the selected interval and refreshes the editor's list;
        /// typing while nothing is selected changes nothing.
        /// </summary>
        private void TextBoxGroupTitle_TextChanged(object sender, EventArgs e)
        {
            var groupMembership = (StringDataField.IntervalGrouping)m_groupMembership;
            if (m_intervalEditUserControl.SelectedStringInterval != null)
            {
                m_intervalEditUserControl.SelectedStringInterval.Title = m_textBoxGroupTitle.Text;

                m_intervalEditUserControl.UpdateIntervals();
            }
        }

        /// <summary>
        /// Writes the typed lower bound into the selected interval and refreshes the editor's list.
        /// </summary>
        private void TextBoxFrom_TextChanged(object sender, EventArgs e)
        {
            var groupMembership = (StringDataField.IntervalGrouping)m_groupMembership;
            if (m_intervalEditUserControl.SelectedStringInterval != null)
            {
                m_intervalEditUserControl.SelectedStringInterval.From = m_textBoxFrom.Text;
                m_intervalEditUserControl.UpdateIntervals();

                // The title box is re-read because the interval may hold a different title after
                // UpdateIntervals. Detaching first keeps that write from re-entering
                // TextBoxGroupTitle_TextChanged.
                RemoveEvents();
                m_textBoxGroupTitle.Text = m_intervalEditUserControl.SelectedStringInterval.Title;
                AttachEvents();
            }
        }

        /// <summary>
        /// Mirrors TextBoxFrom_TextChanged for the upper bound, including the title refresh.
        /// </summary>
        private void TextBoxTo_TextChanged(object sender, EventArgs e)
        {
            var groupMembership = (StringDataField.IntervalGrouping)m_groupMembership;
            if (m_intervalEditUserControl.SelectedStringInterval != null)
            {
                m_intervalEditUserControl.SelectedStringInterval.To = m_textBoxTo.Text;
                m_intervalEditUserControl.UpdateIntervals();

                RemoveEvents();
                m_textBoxGroupTitle.Text = m_intervalEditUserControl.SelectedStringInterval.Title;
                AttachEvents();
            }
        }

        /// <summary>
        /// The button is enabled only while an interval is selected, through
        /// IntervalEditUserControl_SelectedIntervalChanged.
        /// </summary>
        private void ButtonDelete_Click(object sender, EventArgs e)
        {
            m_intervalEditUserControl.DeleteInterval();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The text boxes start disabled, and the "label" texts are placeholders replaced by the
        /// GroupMembership setter.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_textBoxGroupTitle = new TextBox();
            this.m_labelGroupTitle = new Label();
            this.m_textBoxFrom = new TextBox();
            this.m_labelFrom = new Label();
            this.m_textBoxTo = new TextBox();
            this.m_labelTo = new Label();
            this.m_buttonDelete = new Button();
            this.m_intervalEditUserControl = new IntervalEditUserControl<double, double>();
            this.SuspendLayout();
            // 
            // m_textBoxGroupTitle
            // 
            this.m_textBoxGroupTitle.Enabled = false;
            this.m_textBoxGroupTitle.Location = new System.Drawing.Point(106, 48);
            this.m_textBoxGroupTitle.Name = "m_textBoxGroupTitle";
            this.m_textBoxGroupTitle.Size = new System.Drawing.Size(160, 20);
            this.m_textBoxGroupTitle.TabIndex = 10;
            // 
            // m_labelGroupTitle
            // 
            this.m_labelGroupTitle.AutoSize = true;
            this.m_labelGroupTitle.Location = new System.Drawing.Point(7, 51);
            this.m_labelGroupTitle.Name = "m_labelGroupTitle";
            this.m_labelGroupTitle.Size = new System.Drawing.Size(29, 13);
            this.m_labelGroupTitle.TabIndex = 9;
            this.m_labelGroupTitle.Text = "label";
            // 
            // m_textBoxFrom
            // 
            this.m_textBoxFrom.Enabled = false;
            this.m_textBoxFrom.Location = new System.Drawing.Point(106, 72);
            this.m_textBoxFrom.Name = "m_textBoxFrom";
            this.m_textBoxFrom.Size = new System.Drawing.Size(160, 20);
            this.m_textBoxFrom.TabIndex = 19;
            // 
            // m_labelFrom
            // 
            this.m_labelFrom.AutoSize = true;
            this.m_labelFrom.Location = new System.Drawing.Point(7, 75);
            this.m_labelFrom.Name = "m_labelFrom";
            this.m_labelFrom.Size = new System.Drawing.Size(29, 13);
            this.m_labelFrom.TabIndex = 18;
            this.m_labelFrom.Text = "label";
            // 
            // m_textBoxTo
            // 
            this.m_textBoxTo.Enabled = false;
            this.m_textBoxTo.Location = new System.Drawing.Point(106, 96);
            this.m_textBoxTo.Name = "m_textBoxTo";
            this.m_textBoxTo.Size = new System.Drawing.Size(160, 20);
            this.m_textBoxTo.TabIndex = 21;
            // 
            // m_labelTo
            // 
            this.m_labelTo.AutoSize = true;
            this.m_labelTo.Location = new System.Drawing.Point(7, 96);
            this.m_labelTo.Name = "m_labelTo";
            this.m_labelTo.Size = new System.Drawing.Size(29, 13);
            this.m_labelTo.TabIndex = 20;
            this.m_labelTo.Text = "label";
            // 
            // m_intervalEditUserControl
            // 
            this.m_intervalEditUserControl.Location = new System.Drawing.Point(7, 3);
            this.m_intervalEditUserControl.Margin = new Padding(0);
            this.m_intervalEditUserControl.Name = "m_intervalEditUserControl";
            this.m_intervalEditUserControl.Size = new System.Drawing.Size(259, 40);
            this.m_intervalEditUserControl.TabIndex = 8;
            // 
            // m_buttonDelete
            // 
            this.m_buttonDelete.Location = new System.Drawing.Point(106, 122);
            this.m_buttonDelete.Name = "m_buttonDelete";
            this.m_buttonDelete.Size = new System.Drawing.Size(160, 23);
            this.m_buttonDelete.TabIndex = 22;
            this.m_buttonDelete.Text = "Delete interval";
            this.m_buttonDelete.UseVisualStyleBackColor = true;
            this.m_buttonDelete.Click += new EventHandler(this.ButtonDelete_Click);
            // 
            // StringIntervalGroupMembershipUserControl
            // 
            this.Controls.Add(this.m_textBoxTo);
            this.Controls.Add(this.m_labelTo);
            this.Controls.Add(this.m_textBoxFrom);
            this.Controls.Add(this.m_labelFrom);
            this.Controls.Add(this.m_textBoxGroupTitle);
            this.Controls.Add(this.m_labelGroupTitle);
            this.Controls.Add(this.m_intervalEditUserControl);
            this.Controls.Add(this.m_buttonDelete);
            this.Name = "StringIntervalGroupMembershipUserControl";
            this.Size = new System.Drawing.Size(1276, 643);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }


    /// <summary>
    /// This class handles the user interface for the string list of values grouping setting.
    /// </summary>
    internal class StringListOfValuesGroupMembershipUserControl : UserControl
    {
        /// <summary>
        /// Must be a StringDataField.ListOfValuesGrouping; BindGroups and every edit handler cast
        /// it to that type.
        /// </summary>
        private DataField.IGroupMembership m_groupMembership;
        private System.ComponentModel.IContainer components;
        private Label m_labelGroupTitle;
        private Label m_labelGroupValues;
        private EditableCheckedListBox m_editableCheckedListBoxGroups;
        private EditableCheckedListBox m_editableCheckedListBoxGroupValues;

        /// <summary>
        /// Gets or sets the group membership
        /// </summary>
        public DataField.IGroupMembership GroupMembership
        {
            get
            {
                return m_groupMembership;
            }
            set
            {
                m_groupMembership = value;

                // Binding casts the value, so a grouping of another type throws here.
                BindGroups();

                m_labelGroupTitle.Text = Resources.UIGroupingGroupTitle;
                m_labelGroupValues.Text = Resources.UIGroupingGroupValues;
 
            }
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="StringListOfValuesGroupMembershipUserControl"/> class.
        /// </summary>
        public StringListOfValuesGroupMembershipUserControl()
        {
            InitializeComponent();
            this.AutoSize = true;
            this.Dock = DockStyle.Fill;
        }

        /// <summary>
        /// Binds the groups, followed by an entry for adding a new group, to the groups list
        /// </summary>
        private void BindGroups()
        {
            var grouping = (StringDataField.ListOfValuesGrouping)m_groupMembership;
            // The copy keeps the add-new placeholder out of grouping.List. The last row is
            // therefore always the placeholder, and the handlers test for it with Items.Count - 1.
            // With two groups, rows 0 and 1 map to grouping.List[0] and [1], and row 2 is add-new.
            var data = new List<StringDataField.ListOfValuesItem>(grouping.List);
            data.Add(new StringDataField.ListOfValuesItem(Resources.ListOfValuesAddNew, new string[0]));
            m_editableCheckedListBoxGroups.DataSource = data;
        }

        /// <summary>
        /// Binds the values of the selected group, followed by an entry for adding a new value, to the values list
        /// </summary>
        private void BindValues()
        {
            // Precondition: a real group row is selected, so SelectedItem is a ListOfValuesItem
            // from grouping.List.
            var group = (StringDataField.ListOfValuesItem)m_editableCheckedListBoxGroups.SelectedItem;
            var data = new List<string>(group.Values);
            data.Add(Resources.ListOfValuesAddNew);
            m_editableCheckedListBoxGroupValues.DataSource = data;
        }

        private void EditableCheckedListBoxGroups_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The add-new row has no values of its own, so selecting it empties the values list
            // instead of binding.
            if (m_editableCheckedListBoxGroups.SelectedIndex != m_editableCheckedListBoxGroups.Items.Count - 1)
            {
                BindValues();
            }
            else
            {
                m_editableCheckedListBoxGroupValues.DataSource = null;
            }
        }

        private void EditableCheckedListBoxGroups_ItemTextChanged(object sender, EventArgs e)
        {
            var tb = (TextBox)sender;

            // Text equal to the placeholder is ignored, so the add-new row's own caption never
            // becomes a group.
            if (tb.Text.Equals(Resources.ListOfValuesAddNew)) return;

            var grouping = (StringDataField.ListOfValuesGrouping)GroupMembership;

            // An edit on the add-new row appends a new group with no values; an edit on any other
            // row renames the matching entry in grouping.List.
            if (m_editableCheckedListBoxGroups.SelectedIndex == m_editableCheckedListBoxGroups.Items.Count - 1)
            {
                grouping.List.Add(new StringDataField.ListOfValuesItem(tb.Text, new string[0]));
            }
            else
            {
                grouping.List[m_editableCheckedListBoxGroups.SelectedIndex].Title = tb.Text;
                grouping.InvalidateData();
            }
            // Rebinding resets the selection, so the index is restored afterwards. With three
            // groups, adding from row 3 appends the new group at index 3, so row 3 stays selected
            // on the new group and add-new moves to row 4.
            var currSelection = m_editableCheckedListBoxGroups.SelectedIndex;
            BindGroups();
            m_editableCheckedListBoxGroups.SelectedIndex = currSelection;
        }

        private void EditableCheckedListBoxGroups_ItemRemoved(object sender, EventArgs e)
        {
            // Removing the add-new row does nothing.
            if (m_editableCheckedListBoxGroups.SelectedIndex == m_editableCheckedListBoxGroups.Items.Count - 1) return;

            var grouping = (StringDataField.ListOfValuesGrouping)GroupMembership;

            grouping.List.RemoveAt(m_editableCheckedListBoxGroups.SelectedIndex);

            BindGroups();
        }

        private void EditableCheckedListBoxGroupValues_ItemTextChanged(object sender, EventArgs e)
        {
            var tb = (TextBox)sender;

            if (tb.Text.Equals(Resources.ListOfValuesAddNew)) return;

            var grouping = (StringDataField.ListOfValuesGrouping)GroupMembership;
            // Group rows map one-to-one onto grouping.List, so the selected group's Values
            // collection is changed in place.
            var tmp = grouping.List[m_editableCheckedListBoxGroups.SelectedIndex].Values;

            if (m_editableCheckedListBoxGroupValues.SelectedIndex == m_editableCheckedListBoxGroupValues.Items.Count - 1)
            {
                tmp.Add(tb.Text);
            }
            else
            {
                tmp[m_editableCheckedListBoxGroupValues.SelectedIndex] = tb.Text;
            }

            grouping.InvalidateData();

            // Selection moves one row down after rebinding. With two values, adding at row 2 puts
            // the new value there and selects row 3, the new add-new row, ready for the next
            // entry; editing row 0 selects row 1.
            var currSelection = m_editableCheckedListBoxGroupValues.SelectedIndex + 1;
            BindValues();
            m_editableCheckedListBoxGroupValues.SelectedIndex = currSelection;
        }

        private void EditableCheckedListBoxGroupValues_ItemRemoved(object sender, EventArgs e)
        {
            if (m_editableCheckedListBoxGroupValues.SelectedIndex == m_editableCheckedListBoxGroupValues.Items.Count - 1) return;
            var grouping = (StringDataField.ListOfValuesGrouping)GroupMembership;
            // Uses both selections: the group row picks the entry in grouping.List and the value
            // row picks the value to remove.
            grouping.List[m_editableCheckedListBoxGroups.SelectedIndex].Values.RemoveAt(m_editableCheckedListBoxGroupValues.SelectedIndex);

            grouping.InvalidateData();

            BindValues();
        }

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
            this.m_labelGroupTitle = new Label();
            this.m_labelGroupValues = new Label();
            this.m_editableCheckedListBoxGroupValues = new EditableCheckedListBox();
            this.m_editableCheckedListBoxGroups = new EditableCheckedListBox();
            this.SuspendLayout();
            // 
            // m_labelGroupTitle
            // 
            this.m_labelGroupTitle.AutoSize = true;
            this.m_labelGroupTitle.Location = new System.Drawing.Point(5, 6);
            this.m_labelGroupTitle.Name = "m_labelGroupTitle";
            this.m_labelGroupTitle.Size = new System.Drawing.Size(29, 13);
            this.m_labelGroupTitle.TabIndex = 9;
            this.m_labelGroupTitle.Text = "label";
            // 
            // m_labelGroupValues
            // 
            this.m_labelGroupValues.AutoSize = true;
            this.m_labelGroupValues.Location = new System.Drawing.Point(138, 6);
            this.m_labelGroupValues.Name = "m_labelGroupValues";
            this.m_labelGroupValues.Size = new System.Drawing.Size(29, 13);
            this.m_labelGroupValues.TabIndex = 18;
            this.m_labelGroupValues.Text = "label";
            // 
            // m_editableCheckedListBoxGroupValues
            // 
            this.m_editableCheckedListBoxGroupValues.DrawMode = DrawMode.OwnerDrawVariable;
            this.m_editableCheckedListBoxGroupValues.EnableEdit = true;
            this.m_editableCheckedListBoxGroupValues.FormattingEnabled = true;
            this.m_editableCheckedListBoxGroupValues.HorizontalScrollbar = true;
            this.m_editableCheckedListBoxGroupValues.ItemHeight = 19;
            this.m_editableCheckedListBoxGroupValues.Location = new System.Drawing.Point(141, 22);
            this.m_editableCheckedListBoxGroupValues.Name = "m_editableCheckedListBoxGroupValues";
            this.m_editableCheckedListBoxGroupValues.ShowCheckBox = false;
            this.m_editableCheckedListBoxGroupValues.ShowRemoveButton = true;
            this.m_editableCheckedListBoxGroupValues.Size = new System.Drawing.Size(127, 115);
            this.m_editableCheckedListBoxGroupValues.TabIndex = 20;
            this.m_editableCheckedListBoxGroupValues.ItemTextChanged += new EventHandler(this.EditableCheckedListBoxGroupValues_ItemTextChanged);
            this.m_editableCheckedListBoxGroupValues.ItemRemoved += new EventHandler(this.EditableCheckedListBoxGroupValues_ItemRemoved);
            // 
            // m_editableCheckedListBoxGroups
            // 
            this.m_editableCheckedListBoxGroups.DrawMode = DrawMode.OwnerDrawVariable;
            this.m_editableCheckedListBoxGroups.EnableEdit = true;
            this.m_editableCheckedListBoxGroups.FormattingEnabled = true;
            this.m_editableCheckedListBoxGroups.HorizontalScrollbar = true;
            this.m_editableCheckedListBoxGroups.ItemHeight = 19;
            this.m_editableCheckedListBoxGroups.Location = new System.Drawing.Point(8, 22);
            this.m_editableCheckedListBoxGroups.Name = "m_editableCheckedListBoxGroups";
            this.m_editableCheckedListBoxGroups.ShowCheckBox = false;
            this.m_editableCheckedListBoxGroups.ShowRemoveButton = true;
            this.m_editableCheckedListBoxGroups.Size = new System.Drawing.Size(127, 115);
            this.m_editableCheckedListBoxGroups.TabIndex = 19;
            this.m_editableCheckedListBoxGroups.ItemTextChanged += new EventHandler(this.EditableCheckedListBoxGroups_ItemTextChanged);
            this.m_editableCheckedListBoxGroups.ItemRemoved += new EventHandler(this.EditableCheckedListBoxGroups_ItemRemoved);
            this.m_editableCheckedListBoxGroups.SelectedIndexChanged += new EventHandler(this.EditableCheckedListBoxGroups_SelectedIndexChanged);
            // 
            // StringListOfValuesGroupMembershipUserControl
            // 
            this.Controls.Add(this.m_editableCheckedListBoxGroupValues);
            this.Controls.Add(this.m_editableCheckedListBoxGroups);
            this.Controls.Add(this.m_labelGroupValues);
            this.Controls.Add(this.m_labelGroupTitle);
            this.Name = "StringListOfValuesGroupMembershipUserControl";
            this.Size = new System.Drawing.Size(1276, 643);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }


    /// <summary>
    /// Stores the membership through the GroupMembershipUserControl base class and binds a
    /// fixed-size time span grouping to two TimeSpan editors.
    /// </summary>
    internal class TimeSpanFixedSizeIntervalGroupMembershipUserControl : GroupMembershipUserControl
    {
        private System.ComponentModel.IContainer components;
        private Label m_labelOrigin;
        private Label m_labelSize;
        private TimeSpanEditUserControl m_timeSpanEditUserControlSize;
        private TimeSpanEditUserControl m_timeSpanEditUserControlOrigin;

        public override DataField.IGroupMembership GroupMembership
        {
            get
            {
                return base.GroupMembership;
            }
            set
            {
                // The base class stores the value first; the cast then throws if it is not a
                // FixedSizeIntervalGrouping.
                base.GroupMembership = value;
                var groupMembership = (TimeSpanDataField.FixedSizeIntervalGrouping)value;

                m_labelOrigin.Text = Resources.UIGroupingOrigin;
                // The initial value is assigned before the handler is attached, so any
                // ValueChanged raised by loading is not written back.
                m_timeSpanEditUserControlOrigin.Value = groupMembership.Origin;
                // The lambda captures this grouping instance, and every assignment of
                // GroupMembership adds another handler.
                m_timeSpanEditUserControlOrigin.ValueChanged += (sender, args) => groupMembership.Origin = m_timeSpanEditUserControlOrigin.Value;

                m_labelSize.Text = Resources.UIGroupingSize;
                m_timeSpanEditUserControlSize.Value = groupMembership.Size;
                m_timeSpanEditUserControlSize.ValueChanged += (sender, args) => groupMembership.Size = m_timeSpanEditUserControlSize.Value;

                // A non-empty DisplayFormat replaces the designer format on both editors;
                // otherwise "d 'days' h:m:s l 'ms'" stays.
                if (!string.IsNullOrEmpty(groupMembership.DisplayFormat))
                {
                    m_timeSpanEditUserControlOrigin.Format = groupMembership.DisplayFormat;
                    m_timeSpanEditUserControlSize.Format = groupMembership.DisplayFormat;
                }
            }
        }

        public TimeSpanFixedSizeIntervalGroupMembershipUserControl()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Size is limited to 1 ms or more and origin to zero or more, both up to
        /// TimeSpan.MaxValue. SetChildIndex brings the new controls in front of those of the base
        /// control.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_labelOrigin = new Label();
            this.m_labelSize = new Label();
            this.m_timeSpanEditUserControlSize = new TimeSpanEditUserControl();
            this.m_timeSpanEditUserControlOrigin = new TimeSpanEditUserControl();
            this.SuspendLayout();
            // 
            // m_labelOrigin
            // 
            this.m_labelOrigin.AutoSize = true;
            this.m_labelOrigin.Location = new System.Drawing.Point(4, 34);
            this.m_labelOrigin.Name = "m_labelOrigin";
            this.m_labelOrigin.Size = new System.Drawing.Size(35, 13);
            this.m_labelOrigin.TabIndex = 2;
            this.m_labelOrigin.Text = "label1";
            // 
            // m_labelSize
            // 
            this.m_labelSize.AutoSize = true;
            this.m_labelSize.Location = new System.Drawing.Point(4, 66);
            this.m_labelSize.Name = "m_labelSize";
            this.m_labelSize.Size = new System.Drawing.Size(35, 13);
            this.m_labelSize.TabIndex = 3;
            this.m_labelSize.Text = "label1";
            // 
            // m_timeSpanEditUserControlSize
            // 
            this.m_timeSpanEditUserControlSize.Format = "d 'days' h:m:s l 'ms'";
            this.m_timeSpanEditUserControlSize.Location = new System.Drawing.Point(106, 62);
            this.m_timeSpanEditUserControlSize.MaxValue = TimeSpan.Parse("10675199.02:48:05.4775807");
            this.m_timeSpanEditUserControlSize.MinValue = TimeSpan.Parse("00:00:00.0010000");
            this.m_timeSpanEditUserControlSize.Name = "m_timeSpanEditUserControlSize";
            this.m_timeSpanEditUserControlSize.Size = new System.Drawing.Size(160, 26);
            this.m_timeSpanEditUserControlSize.TabIndex = 11;
            this.m_timeSpanEditUserControlSize.Value = TimeSpan.Parse("00:00:00.0010000");
            // 
            // m_timeSpanEditUserControlOrigin
            // 
            this.m_timeSpanEditUserControlOrigin.Format = "d 'days' h:m:s l 'ms'";
            this.m_timeSpanEditUserControlOrigin.Location = new System.Drawing.Point(106, 30);
            this.m_timeSpanEditUserControlOrigin.MaxValue = TimeSpan.Parse("10675199.02:48:05.4775807");
            this.m_timeSpanEditUserControlOrigin.MinValue = TimeSpan.Parse("00:00:00");
            this.m_timeSpanEditUserControlOrigin.Name = "m_timeSpanEditUserControlOrigin";
            this.m_timeSpanEditUserControlOrigin.Size = new System.Drawing.Size(160, 26);
            this.m_timeSpanEditUserControlOrigin.TabIndex = 12;
            this.m_timeSpanEditUserControlOrigin.Value = TimeSpan.Parse("00:00:00");
            // 
            // TimeSpanFixedSizeIntervalGroupMembershipUserControl
            // 
            this.Controls.Add(this.m_timeSpanEditUserControlOrigin);
            this.Controls.Add(this.m_timeSpanEditUserControlSize);
            this.Controls.Add(this.m_labelOrigin);
            this.Controls.Add(this.m_labelSize);
            this.Name = "TimeSpanFixedSizeIntervalGroupMembershipUserControl";
            this.Size = new System.Drawing.Size(1342, 598);
            this.Controls.SetChildIndex(this.m_labelSize, 0);
            this.Controls.SetChildIndex(this.m_labelOrigin, 0);
            this.Controls.SetChildIndex(this.m_timeSpanEditUserControlSize, 0);
            this.Controls.SetChildIndex(this.m_timeSpanEditUserControlOrigin, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
