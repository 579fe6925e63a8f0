/*
 * Holds a drop-down panel that edits the visibility, dock area, content layout, border, font and
 * text colour of a chart's legend box or data grid. InitializeForm builds the controls, and
 * LoadStrings, InitializeAspect and the event methods all use those fields, so it has to run
 * first. LoadState then has InitializeAspect copy the bar's current settings into the controls and
 * attach one shared handler. Any change runs OnSelectionChanged, which detaches the handler,
 * collects every control's value, passes them to ApplyChanges and reloads the panel from the
 * chart.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ChartFX.WinForms.Internal.UI
{
    using ToolForm = LegendBoxForm;
    using ToolFormContainer = LegendBoxCtrl;

    /// <summary>
    /// Through the file's aliases this container is a MenuContainer of LegendBoxForm; it adds no
    /// members of its own.
    /// </summary>
    internal class LegendBoxCtrl : MenuContainer<ToolForm>
    {
        public LegendBoxCtrl()
        {
        }
    }

    /// <summary>
    /// The panel keeps no copy of the settings: the controls hold the edited values, and the bar is
    /// found again from ObjectState each time it is needed.
    /// </summary>
    internal class LegendBoxForm : DropDownMenuForm
    {
        private System.ComponentModel.IContainer components = null;
        private Label m_labelBorder;
        private Label m_labelLegendAlignment;
        private Label m_dockLabel;
        private Label m_labelPosition;
        private Label m_separator3;
        private Label m_separator2;
        private Label m_separator1;
        private CheckBox m_checkShowLegendBox;
        private RadioButton m_radioSpread;
        private RadioButton m_radioCenter;
        private RadioButton m_radioFar;
        private RadioButton m_radioNear;
        private DockAreaSelector m_dockSelector;
        private BorderStyleListBox m_listBorderStyle;
        private Label m_separatorFont;
        private FontPicker m_fontPicker;

        /// <summary>
        /// The context is either the bar itself or a hit element on it; any other context type
        /// fails the cast.
        /// </summary>
        private DockableBar Bar
        {
            get
            {
                if (ObjectState is DockableBar)
                {
                    return (DockableBar)ObjectState;
                }
                // A hit element is mapped to its bar through GetBar, so a click on part of the bar
                // edits the whole bar.
                return ((DockableBarHitElement)ObjectState).GetBar();
            }
        }

        /// <summary>
        /// Swaps resources so that this form will be displayed
        /// in the current language.
        /// </summary>
        protected override void LoadStrings(ChartFX.WinForms.Internal.IAmbient parentAmbient)
        {
            // Border and Position get a trailing colon; the alignment and radio labels do not.
            m_labelBorder.Text = parentAmbient.GetStringFromTable("Border") + ":";
            m_labelLegendAlignment.Text = parentAmbient.GetStringFromTable("Alignment");
            m_labelPosition.Text = parentAmbient.GetStringFromTable("Position") + ":";
            m_radioSpread.Text = parentAmbient.GetStringFromTable("Spread");
            m_radioCenter.Text = parentAmbient.GetStringFromTable("Center");
            m_radioFar.Text = parentAmbient.GetStringFromTable("Far");
            m_radioNear.Text = parentAmbient.GetStringFromTable("Near");
        }

        /// <summary>
        /// The base call comes first; InitializeAspect then reads the bar through ObjectState and
        /// ends by attaching the change handlers.
        /// </summary>
        public override void LoadState(object context)
        {
            base.LoadState(context);
            InitializeAspect();
        }

        /// <summary>
        /// Runs on every load and again after each applied change, so the controls always end up
        /// showing what the chart holds.
        /// </summary>
        private void InitializeAspect()
        {
            // When the bar is hidden, every setting except the show check box is disabled, so the
            // check box is the only way back.
            bool enabled = Bar.Visible;
            m_dockSelector.Enabled = enabled;
            m_listBorderStyle.Enabled = enabled;
            m_radioCenter.Enabled = enabled;
            m_radioFar.Enabled = enabled;
            m_radioNear.Enabled = enabled;
            m_radioSpread.Enabled = enabled;
            m_fontPicker.Enabled = enabled;
            // Only the controls of a LegendBox or DataGrid are filled in; for any other bar the
            // radios, font and checkbox text keep earlier values.
            m_fontPicker.Enabled = enabled;
            m_dockLabel.Enabled = enabled;
            // The check box mirrors the bar's visibility, so unchecking it and applying hides the
            // bar.
            m_checkShowLegendBox.Checked = enabled;
            m_dockSelector.SelectedArea = Bar.Dock;
            // The label shows the enum name of the area the selector ended up holding, not
            // Bar.Dock directly.
            m_dockLabel.Text = m_dockSelector.SelectedArea.ToString();
            m_listBorderStyle.SelectedItem = Bar.Border;
            if (Bar is LegendBox)
            {
                m_checkShowLegendBox.Text = Ambient.GetStringFromTable("ShowLegendBox");
                // Exactly one radio is checked when the layout is one of these four values; any
                // other value leaves all four unchecked, and OnSelectionChanged would then read
                // the layout as Spread.
                m_radioCenter.Checked = Chart.LegendBox.ContentLayout == ContentLayout.Center;
                m_radioFar.Checked = Chart.LegendBox.ContentLayout == ContentLayout.Far;
                m_radioNear.Checked = Chart.LegendBox.ContentLayout == ContentLayout.Near;
                m_radioSpread.Checked = Chart.LegendBox.ContentLayout == ContentLayout.Spread;
                // The font is cloned so the picker never holds the chart's own Font instance.
                m_fontPicker.SelectedFont = (Font)Chart.LegendBox.Font.Clone();
                // The legend box colour is read from TextColor; ApplyChanges writes it back to the
                // same property.
                m_fontPicker.SelectedColor = Chart.LegendBox.TextColor;
            }
            else if (Bar is DataGrid)
            {
                m_checkShowLegendBox.Text = Ambient.GetStringFromTable("ShowDataGrid");
                m_radioCenter.Checked = Chart.DataGrid.ContentLayout == ContentLayout.Center;
                m_radioFar.Checked = Chart.DataGrid.ContentLayout == ContentLayout.Far;
                m_radioNear.Checked = Chart.DataGrid.ContentLayout == ContentLayout.Near;
                m_radioSpread.Checked = Chart.DataGrid.ContentLayout == ContentLayout.Spread;
                m_fontPicker.SelectedFont = (Font)Chart.DataGrid.Font.Clone();
                // The data grid's colour setting is TextColorData, not TextColor as on the legend
                // box.
                m_fontPicker.SelectedColor = Chart.DataGrid.TextColorData;
            }
            // Handlers are attached only after every control is filled in, so loading values does
            // not feed back into the chart.
            ResumeEvents();
        }

        /// <summary>
        /// Writes the panel's values to the legend box or data grid; each property is assigned only
        /// when it differs, so unchanged settings are not set again.
        /// </summary>
        internal static void ApplyChanges(
            Chart chart, object barCandicate,
            bool show, DockArea dock, ContentLayout layout,
            DockBorder border, Font font, Color color)
        {
            // Resolves the bar the same way as the Bar property: a DockableBar is used as it is,
            // and any other object must be a hit element.
            DockableBar bar = barCandicate as DockableBar;
            if (bar == null)
            {
                bar = ((DockableBarHitElement)barCandicate).GetBar();
            }
            // A bar that is neither a LegendBox nor a DataGrid falls through both branches, and
            // the chart is left unchanged.
            if (bar is LegendBox)
            {
                if (chart.LegendBox.Visible != show)
                {
                    chart.LegendBox.Visible = show;
                }
                if (chart.LegendBox.Dock != dock)
                {
                    chart.LegendBox.Dock = dock;
                }
                if (chart.LegendBox.ContentLayout != layout)
                {
                    chart.LegendBox.ContentLayout = layout;
                }
                if (chart.LegendBox.Border != border)
                {
                    chart.LegendBox.Border = border;
                }
                // Fonts are compared by value and a clone is stored, so the chart never shares the
                // picker's Font.
                if (!chart.LegendBox.Font.Equals(font))
                {
                    chart.LegendBox.Font = (Font)font.Clone();
                }
                if (chart.LegendBox.TextColor != color)
                {
                    chart.LegendBox.TextColor = color;
                }
            }
            else if (bar is DataGrid)
            {
                // Mirrors the legend box branch property for property, except for the colour.
                if (chart.DataGrid.Visible != show)
                {
                    chart.DataGrid.Visible = show;
                }
                if (chart.DataGrid.Dock != dock)
                {
                    chart.DataGrid.Dock = dock;
                }
                if (chart.DataGrid.ContentLayout != layout)
                {
                    chart.DataGrid.ContentLayout = layout;
                }
                if (chart.DataGrid.Border != border)
                {
                    chart.DataGrid.Border = border;
                }
                if (!chart.DataGrid.Font.Equals(font))
                {
                    chart.DataGrid.Font = (Font)font.Clone();
                }
                if (chart.DataGrid.TextColorData != color)
                {
                    chart.DataGrid.TextColorData = color;
                }
            }
        }

        /// <summary>
        /// The constructor does no work; the controls only exist once InitializeForm has called
        /// InitializeComponent.
        /// </summary>
        public LegendBoxForm()
        {
        }

        private void InitializeComponent()
        {
            // dynamic labels
            m_labelBorder = new Label();
            m_labelLegendAlignment = new Label();
            m_dockLabel = new Label();
            m_labelPosition = new Label();
            m_separator3 = new Label();
            m_separator2 = new Label();
            m_separator1 = new Label();
            // dynamic controls
            m_checkShowLegendBox = new CheckBox();
            m_radioSpread = new RadioButton();
            m_radioCenter = new RadioButton();
            m_radioFar = new RadioButton();
            m_radioNear = new RadioButton();
            m_dockSelector = new DockAreaSelector();
            m_listBorderStyle = new BorderStyleListBox();
            m_separatorFont = new Label();
            m_fontPicker = new FontPicker();
            SuspendLayout();
            // dynamic labels
            m_labelBorder.AutoSize = true;
            m_labelBorder.BackColor = System.Drawing.Color.Transparent;
            m_labelBorder.Location = new System.Drawing.Point(7, 184);
            m_labelBorder.Name = "m_labelBorder";
            m_labelBorder.Size = new System.Drawing.Size(41, 13);
            m_labelBorder.TabIndex = 24;
            m_labelLegendAlignment.AutoSize = true;
            m_labelLegendAlignment.BackColor = System.Drawing.Color.Transparent;
            m_labelLegendAlignment.Location = new System.Drawing.Point(7, 126);
            m_labelLegendAlignment.Name = "m_labelAlignment";
            m_labelLegendAlignment.Size = new System.Drawing.Size(53, 13);
            m_labelLegendAlignment.TabIndex = 18;
            m_dockLabel.AutoSize = true;
            m_dockLabel.BackColor = System.Drawing.Color.Transparent;
            m_dockLabel.Location = new System.Drawing.Point(62, 38);
            m_dockLabel.Name = "m_position";
            m_dockLabel.Size = new System.Drawing.Size(43, 13);
            m_dockLabel.TabIndex = 16;
            m_labelPosition.AutoSize = true;
            m_labelPosition.BackColor = System.Drawing.Color.Transparent;
            m_labelPosition.Location = new System.Drawing.Point(7, 38);
            m_labelPosition.Name = "m_labelPosition";
            m_labelPosition.Size = new System.Drawing.Size(47, 13);
            m_labelPosition.TabIndex = 15;
            // separators
            m_separator3.BackColor = System.Drawing.SystemColors.ControlDark;
            m_separator3.Location = new System.Drawing.Point(4, 172);
            m_separator3.Name = "separator3";
            m_separator3.Size = new System.Drawing.Size(266, 1);
            m_separator3.TabIndex = 23;
            m_separator2.BackColor = System.Drawing.SystemColors.ControlDark;
            m_separator2.Location = new System.Drawing.Point(4, 116);
            m_separator2.Name = "separator2";
            m_separator2.Size = new System.Drawing.Size(266, 1);
            m_separator2.TabIndex = 17;
            m_separator1.BackColor = System.Drawing.SystemColors.ControlDark;
            m_separator1.Location = new System.Drawing.Point(4, 30);
            m_separator1.Name = "separator1";
            m_separator1.Size = new System.Drawing.Size(266, 1);
            m_separator1.TabIndex = 14;
            // 
            // m_checkShowLegendBox
            // 
            m_checkShowLegendBox.AutoSize = true;
            m_checkShowLegendBox.BackColor = System.Drawing.Color.Transparent;
            m_checkShowLegendBox.Location = new System.Drawing.Point(7, 7);
            m_checkShowLegendBox.Name = "m_checkShowLegendBox";
            m_checkShowLegendBox.Size = new System.Drawing.Size(113, 17);
            m_checkShowLegendBox.TabIndex = 13;
            m_checkShowLegendBox.UseVisualStyleBackColor = false;
            // 
            // m_radioSpread
            // 
            m_radioSpread.AutoSize = true;
            m_radioSpread.BackColor = System.Drawing.Color.Transparent;
            m_radioSpread.Location = new System.Drawing.Point(187, 145);
            m_radioSpread.Margin = new System.Windows.Forms.Padding(3, 1, 3, 3);
            m_radioSpread.Name = "m_radioSpread";
            m_radioSpread.Size = new System.Drawing.Size(59, 17);
            m_radioSpread.TabIndex = 22;
            m_radioSpread.UseVisualStyleBackColor = false;
            // 
            // m_radioCenter
            // 
            m_radioCenter.AutoSize = true;
            m_radioCenter.BackColor = System.Drawing.Color.Transparent;
            m_radioCenter.Location = new System.Drawing.Point(120, 145);
            m_radioCenter.Name = "m_radioCenter";
            m_radioCenter.Size = new System.Drawing.Size(56, 17);
            m_radioCenter.TabIndex = 20;
            m_radioCenter.UseVisualStyleBackColor = false;
            // 
            // m_radioFar
            // 
            m_radioFar.AutoSize = true;
            m_radioFar.BackColor = System.Drawing.Color.Transparent;
            m_radioFar.Location = new System.Drawing.Point(70, 145);
            m_radioFar.Name = "m_radioFar";
            m_radioFar.Size = new System.Drawing.Size(40, 17);
            m_radioFar.TabIndex = 21;
            m_radioFar.UseVisualStyleBackColor = false;
            // 
            // m_radioNear
            // 
            m_radioNear.AutoSize = true;
            m_radioNear.BackColor = System.Drawing.Color.Transparent;
            m_radioNear.Location = new System.Drawing.Point(12, 145);
            m_radioNear.Name = "m_radioNear";
            m_radioNear.Size = new System.Drawing.Size(48, 17);
            m_radioNear.TabIndex = 19;
            m_radioNear.UseVisualStyleBackColor = false;
            // 
            // m_dockSelector
            // 
            m_dockSelector.Location = new System.Drawing.Point(195, 41);
            m_dockSelector.Name = "m_dockSelector";
            m_dockSelector.ColumnCount = 1;
            m_dockSelector.Size = new System.Drawing.Size(70, 70);
            m_dockSelector.TabIndex = 25;
            m_dockSelector.Text = "dockedSelector1";
            m_dockSelector.AllowedAnchors = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            // m_listBorderStyle
            // 
            m_listBorderStyle.BackColor = System.Drawing.SystemColors.Control;
            m_listBorderStyle.BorderStyle = System.Windows.Forms.BorderStyle.None;
            m_listBorderStyle.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            m_listBorderStyle.FormattingEnabled = true;
            m_listBorderStyle.Location = new System.Drawing.Point(10, 204);
            m_listBorderStyle.MultiColumn = true;
            m_listBorderStyle.Name = "m_listBorderStyle";
            m_listBorderStyle.Size = new System.Drawing.Size(255, 13);
            m_listBorderStyle.TabIndex = 26;
            // m_separatorFont
            // 
            m_separatorFont.BackColor = System.Drawing.SystemColors.ControlDark;
            m_separatorFont.Location = new System.Drawing.Point(4, 234);
            m_separatorFont.Name = "label1";
            m_separatorFont.Size = new System.Drawing.Size(266, 1);
            m_separatorFont.TabIndex = 27;
            // m_fontPicker
            // 
            m_fontPicker.BackColor = System.Drawing.Color.Transparent;
            m_fontPicker.DisplayCompact = false;
            m_fontPicker.Location = new System.Drawing.Point(8, 244);
            m_fontPicker.Name = "m_legendFont";
            m_fontPicker.ShowGradientBackground = false;
            m_fontPicker.Size = new System.Drawing.Size(252, 56);
            m_fontPicker.TabIndex = 28;
            // Add Controls
            Controls.Add(m_fontPicker);
            Controls.Add(m_separatorFont);
            Controls.Add(m_listBorderStyle);
            Controls.Add(m_dockSelector);
            Controls.Add(m_labelBorder);
            Controls.Add(m_labelLegendAlignment);
            Controls.Add(m_dockLabel);
            Controls.Add(m_labelPosition);
            Controls.Add(m_separator3);
            Controls.Add(m_separator2);
            Controls.Add(m_separator1);
            Controls.Add(m_checkShowLegendBox);
            Controls.Add(m_radioSpread);
            Controls.Add(m_radioCenter);
            Controls.Add(m_radioFar);
            Controls.Add(m_radioNear);
            // 
            // LegendBoxForm
            // 
            Name = "LegendBoxForm";
            Size = new System.Drawing.Size(274, 310);
            Controls.SetChildIndex(m_radioNear, 0);
            Controls.SetChildIndex(m_radioFar, 0);
            Controls.SetChildIndex(m_radioCenter, 0);
            Controls.SetChildIndex(m_radioSpread, 0);
            Controls.SetChildIndex(m_checkShowLegendBox, 0);
            Controls.SetChildIndex(m_separator1, 0);
            Controls.SetChildIndex(m_separator2, 0);
            Controls.SetChildIndex(m_separator3, 0);
            Controls.SetChildIndex(m_labelPosition, 0);
            Controls.SetChildIndex(m_dockLabel, 0);
            Controls.SetChildIndex(m_labelLegendAlignment, 0);
            Controls.SetChildIndex(m_labelBorder, 0);
            Controls.SetChildIndex(m_dockSelector, 0);
            Controls.SetChildIndex(m_listBorderStyle, 0);
            Controls.SetChildIndex(m_separatorFont, 0);
            Controls.SetChildIndex(m_fontPicker, 0);
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Only components is disposed here; the child controls are left to the base class.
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
        /// Called last in InitializeAspect, so the handlers go on only after every control has been
        /// filled in.
        /// </summary>
        private void ResumeEvents()
        {
            WireUpEvents();
        }

        private void WireUpEvents()
        {
            // All nine change events share one handler, which always re-reads every control rather
            // than just the one that changed.
            m_checkShowLegendBox.CheckedChanged += OnSelectionChanged;
            m_dockSelector.SelectionChanged += OnSelectionChanged;
            m_listBorderStyle.SelectedIndexChanged += OnSelectionChanged;
            m_radioCenter.CheckedChanged += OnSelectionChanged;
            m_radioFar.CheckedChanged += OnSelectionChanged;
            m_radioNear.CheckedChanged += OnSelectionChanged;
            m_radioSpread.CheckedChanged += OnSelectionChanged;
            m_fontPicker.SelectedColorChanged += OnSelectionChanged;
            m_fontPicker.SelectedFontChanged += OnSelectionChanged;
        }

        /// <summary>
        /// Has to remove exactly the set WireUpEvents adds; any handler left attached would fire
        /// while InitializeAspect rewrites the controls.
        /// </summary>
        private void UnwireEvents()
        {
            m_checkShowLegendBox.CheckedChanged -= OnSelectionChanged;
            m_dockSelector.SelectionChanged -= OnSelectionChanged;
            m_listBorderStyle.SelectedIndexChanged -= OnSelectionChanged;
            m_radioCenter.CheckedChanged -= OnSelectionChanged;
            m_radioFar.CheckedChanged -= OnSelectionChanged;
            m_radioNear.CheckedChanged -= OnSelectionChanged;
            m_radioSpread.CheckedChanged -= OnSelectionChanged;
            m_fontPicker.SelectedColorChanged -= OnSelectionChanged;
            m_fontPicker.SelectedFontChanged -= OnSelectionChanged;
        }

        private void OnSelectionChanged(object sender, EventArgs e)
        {
            // Handlers are removed first because InitializeAspect below rewrites the controls and
            // wires them again; without this each change would stack another set of handlers and
            // re-enter this method.
            UnwireEvents();
            DockArea dock = m_dockSelector.SelectedArea;
            ContentLayout layout;
            // The radios are tested in the order Center, Far, Near, with Spread as the fallback;
            // for example, with none checked the layout becomes Spread.
            if (m_radioCenter.Checked)
            {
                layout = ContentLayout.Center;
            }
            else if (m_radioFar.Checked)
            {
                layout = ContentLayout.Far;
            }
            else if (m_radioNear.Checked)
            {
                layout = ContentLayout.Near;
            }
            else
            {
                layout = ContentLayout.Spread;
            }
            // Assumes the list always has a selection; a null item fails the unboxing cast.
            DockBorder border = (DockBorder)m_listBorderStyle.SelectedItem;
            Font font = m_fontPicker.SelectedFont;
            Color color = m_fontPicker.SelectedColor;
            bool show = m_checkShowLegendBox.Checked;
            // Repaints the owner-drawn border list so its tiles show the new selection.
            m_listBorderStyle.Invalidate();
            // Chart and Bar are read at this point, so the change goes to whatever bar the current
            // context resolves to.
            ApplyChanges(Chart, Bar, show, dock, layout, border, font, color);
            // Reloading from the chart shows the values it accepted and reattaches the handlers.
            InitializeAspect();
        }

        /// <summary>
        /// Matches the 274 by 310 size set in InitializeComponent.
        /// </summary>
        public override Size DefaultSize
        {
            get
            {
                return new Size(274, 310);
            }
        }

        public override void InitializeForm()
        {
            InitializeComponent();
            // Two tiles share the list width less a 2-dot gap.
            m_listBorderStyle.ColumnWidth = (m_listBorderStyle.Width - BorderColors.DotsToTwips(2)) / 2;
            m_listBorderStyle.ItemHeight = BorderColors.DotsToTwips(23);
            m_listBorderStyle.SelectionMode = SelectionMode.One;
            // SetTileSize comes after the column width and item height are set, and before the
            // items are added.
            m_listBorderStyle.SetTileSize(4);
            // Only these two borders are offered.
            m_listBorderStyle.Items.Add(DockBorder.None);
            m_listBorderStyle.Items.Add(DockBorder.Frame);
        }
    }
}
