/*
 * Provides a drop-down panel for editing the marker, line or border, and fill settings of one
 * chart series or of all series at once. LoadState clears the change handlers and runs
 * initControls, which rebuilds the preview lists (reloadDropDownList), sets picker palettes and
 * defaults, and copies the series values into the controls (loadProperties); then it re-attaches
 * the handlers. A change to any control runs applyChanges, which passes every control value to
 * ApplyAttributes and then reloads the whole panel. The Series property is resolved again from
 * ObjectState on each access. The static helpers build the bitmap strips that the lists cut into
 * preview images.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using SysaVo.WinForms.Internal;
using SysaVo.WinForms.Internal.UI;
using ChartFX.WinForms;
using ChartFX.WinForms.Galleries;
using ChartFX.WinForms.Internal.UI;

namespace ChartFX.WinForms.Internal.UI
{
    /// <summary>
    /// The layout is two top-docked panels: an 80-pixel marker strip, and a 145-pixel panel below
    /// it split into a 120-pixel line panel on the left and a 130-pixel fill panel on the right.
    /// Together they fill the 250x225 client area that DefaultSize reports.
    /// </summary>
    internal class SeriesColorAndStyleOption : DropDownMenuForm
    {
        #region Constants
        /// <summary>
        /// Half of one 16-pixel marker cell; DrawMarker centres each shape this far into its cell.
        /// </summary>
        const int	c_markerMinSize = 8;
        /// <summary>
        /// Width of one hatch preview cell in CreateHatchStrip; it must equal the 32-pixel
        /// ImageSize width that reloadDropDownList gives the pattern ImageList.
        /// </summary>
        const int	c_patternWidth	= 32;
        /// <summary>
        /// Width of one marker cell in the strip bitmap. The drawing loop steps by
        /// c_markerMinSize*2 instead, so both must stay 16 and match the 16x12 marker ImageList.
        /// </summary>
        const int	c_markerStep	= 2*8;
        #endregion

        #region Fields
        private IContainer components;
        private Panel m_informationPanel;
        private CheckBox m_useBorderCheckbox;
        private Label m_lineBorderLabel;
        private Label label2;
        private Label label3;
        private Panel m_markerPropertiesPanel;
        private Panel m_linePropertiesPanel;
        private Panel m_fillPropertiesPanel;
        private LineThicknessButton m_lineWidthDropdown;
        private ColorPickerButton m_lineColorpicker;
        private LineStyleButton m_lineStyleDropdown;
        private DropDownImageButton m_shapeDropdown;
        private Label label4;
        private DropDownImageButton m_lineEffectDropdown;
        private Label label5;
        private Label label6;
        private Label label7;
        private NumericUpDown m_markerSizeNumericUpDown;
        private DropDownImageButton m_fillPatternDropdown;
        private Label label13;
        private Label label12;
        private ColorPickerButton m_fillAlternateColorpicker;
        private DropDownImageButton m_fillSchemeDropdown;
        private Label label10;
        private Label label11;
        private ColorPickerButton m_fillColorpicker;
        private Label label9;
        private Label label8;
        #endregion

        #region Properties
        /// <summary>
        /// Resolves the series the panel edits from the hit element: an in-range series index from
        /// a hit-test context, or the series of a hit point; anything else falls back to all
        /// series.
        /// </summary>
        SeriesAttributes Series
        {
            // Computed on every read rather than cached, so it follows whatever ObjectState
            // currently holds; loading and applying read it many times.
            get
            {
                SeriesPointIndex	seriesPointIndex;
                PointHitElement		pointHitElement;

                if (ObjectState is IHitTestElement)
                {
                    // The hit element's Context is taken as a series/point index. A null context,
                    // or an index outside 0..Count-1, selects all series; with 3 series, index 3
                    // gives AllSeries.
                    seriesPointIndex = (SeriesPointIndex)((IHitTestElement) ObjectState).Context;
                    if (seriesPointIndex != null && seriesPointIndex.series < Chart.Series.Count && seriesPointIndex.series >= 0)
                        return Chart.Series[seriesPointIndex.series];
                    return Chart.AllSeries;
                }
                else if (null != (pointHitElement = ObjectState as PointHitElement))
                    return this.Chart.Series[pointHitElement.GetSeriesIndex()];
                return Chart.AllSeries;
            }
        }

        public override Size DefaultSize
        {
            get
            {
                // 80 pixels for the marker panel plus 145 for the properties panel give the
                // 225-pixel height.
                return new System.Drawing.Size(250, 225);
            }
        }
        #endregion

        #region Methods

        #region Construction/destruction
        /// <summary>
        /// Controls are not built here; the fields stay null until InitializeForm runs.
        /// </summary>
        public SeriesColorAndStyleOption()
        {
        }

        /// <summary>
        /// Builds every control. LoadStrings and LoadState dereference these fields, so this has to
        /// run before them.
        /// </summary>
        public override void InitializeForm()
        {
            this.InitializeComponent();
        }
        #region Window Component Designer initialization
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the components container is released here; the child controls are disposed by
            // the base form through its control collection.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary> 
        /// Required method for Designer support – do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            // Components
            m_informationPanel		= new Panel();
            m_markerSizeNumericUpDown = new NumericUpDown();
            m_shapeDropdown			= new DropDownImageButton();
            m_useBorderCheckbox		= new CheckBox();
            m_lineBorderLabel		= new Label();
            label2					= new Label();
            label3					= new Label();
            m_markerPropertiesPanel	= new Panel();
            m_fillPropertiesPanel	= new Panel();
            m_fillPatternDropdown	= new DropDownImageButton();
            label13					= new Label();
            label12					= new Label();
            m_fillAlternateColorpicker = new ColorPickerButton();
            m_fillSchemeDropdown	= new DropDownImageButton();
            label10					= new Label();
            label11					= new Label();
            m_fillColorpicker		= new ColorPickerButton();
            label9					= new Label();
            m_linePropertiesPanel	= new Panel();
            label8					= new Label();
            m_lineEffectDropdown	= new DropDownImageButton();
            label4					= new Label();
            label5					= new Label();
            label6					= new Label();
            label7					= new Label();
            m_lineWidthDropdown		= new LineThicknessButton();
            m_lineColorpicker		= new ColorPickerButton();
            m_lineStyleDropdown		= new LineStyleButton();
            m_informationPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize) (this.m_markerSizeNumericUpDown)).BeginInit();
            m_markerPropertiesPanel.SuspendLayout();
            m_fillPropertiesPanel.SuspendLayout();
            m_linePropertiesPanel.SuspendLayout();
            this.SuspendLayout();
            // m_informationPanel
            m_informationPanel.Controls.Add(this.m_markerSizeNumericUpDown);
            m_informationPanel.Controls.Add(this.m_shapeDropdown);
            m_informationPanel.Controls.Add(this.m_useBorderCheckbox);
            m_informationPanel.Controls.Add(this.m_lineBorderLabel);
            m_informationPanel.Controls.Add(this.label2);
            m_informationPanel.Controls.Add(this.label3);
            m_informationPanel.Dock = System.Windows.Forms.DockStyle.Top;
            m_informationPanel.Location = new System.Drawing.Point(0, 0);
            m_informationPanel.Name = "panel1";
            m_informationPanel.Size = new System.Drawing.Size(250, 80);
            m_informationPanel.TabIndex = 0;
            // m_markerSizeNumericUpDown
            this.m_markerSizeNumericUpDown.Location = new System.Drawing.Point(155, 28);
            this.m_markerSizeNumericUpDown.Maximum = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.m_markerSizeNumericUpDown.Name = "m_markerSizeNumericUpDown";
            this.m_markerSizeNumericUpDown.Size = new System.Drawing.Size(42, 20);
            this.m_markerSizeNumericUpDown.TabIndex = 25;
            // m_shapeDropdown
            this.m_shapeDropdown.BackColor = System.Drawing.SystemColors.Control;
            this.m_shapeDropdown.ButtonImage = null;
            this.m_shapeDropdown.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.m_shapeDropdown.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(203)))), ((int)(((byte)(217)))), ((int)(((byte)(240)))));
            this.m_shapeDropdown.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(203)))), ((int)(((byte)(217)))), ((int)(((byte)(240)))));
            this.m_shapeDropdown.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.Control;
            this.m_shapeDropdown.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_shapeDropdown.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.m_shapeDropdown.ItemsPerRow = 1;
            this.m_shapeDropdown.Location = new System.Drawing.Point(49, 25);
            this.m_shapeDropdown.Name = "m_shapeDropdown";
            this.m_shapeDropdown.RespectImageSize = false;
            this.m_shapeDropdown.SelectedIndex = -1;
            this.m_shapeDropdown.SelectedValue = null;
            this.m_shapeDropdown.Size = new System.Drawing.Size(67, 23);
            this.m_shapeDropdown.TabIndex = 24;
            this.m_shapeDropdown.UseVisualStyleBackColor = false;

            // m_useBorderCheckbox
            this.m_useBorderCheckbox.AutoSize = true;
            this.m_useBorderCheckbox.Location = new System.Drawing.Point(10, 57);
            this.m_useBorderCheckbox.Name = "m_useBorderCheckbox";
            this.m_useBorderCheckbox.Size = new System.Drawing.Size(117, 17);
            this.m_useBorderCheckbox.TabIndex = 3;
            this.m_useBorderCheckbox.UseVisualStyleBackColor = true;
            // m_lineBorderLabel
            this.m_lineBorderLabel.AutoSize = true;
            this.m_lineBorderLabel.Location = new System.Drawing.Point(122, 30);
            this.m_lineBorderLabel.Name = "label3";
            this.m_lineBorderLabel.Size = new System.Drawing.Size(27, 13);
            this.m_lineBorderLabel.TabIndex = 2;
            // label2
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(7, 30);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(41, 13);
            this.label2.TabIndex = 1;
            // label3
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(7, 7);
            this.label3.Name = "label1";
            this.label3.Size = new System.Drawing.Size(40, 13);
            this.label3.TabIndex = 0;
            // m_markerPropertiesPanel
            this.m_markerPropertiesPanel.Controls.Add(this.m_fillPropertiesPanel);
            this.m_markerPropertiesPanel.Controls.Add(this.m_linePropertiesPanel);
            this.m_markerPropertiesPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_markerPropertiesPanel.Location = new System.Drawing.Point(0, 80);
            this.m_markerPropertiesPanel.Name = "panel2";
            this.m_markerPropertiesPanel.Size = new System.Drawing.Size(250, 145);
            this.m_markerPropertiesPanel.TabIndex = 1;
            // m_fillPropertiesPanel
            this.m_fillPropertiesPanel.Controls.Add(this.m_fillPatternDropdown);
            this.m_fillPropertiesPanel.Controls.Add(this.label13);
            this.m_fillPropertiesPanel.Controls.Add(this.label12);
            this.m_fillPropertiesPanel.Controls.Add(this.m_fillAlternateColorpicker);
            this.m_fillPropertiesPanel.Controls.Add(this.m_fillSchemeDropdown);
            this.m_fillPropertiesPanel.Controls.Add(this.label10);
            this.m_fillPropertiesPanel.Controls.Add(this.label11);
            this.m_fillPropertiesPanel.Controls.Add(this.m_fillColorpicker);
            this.m_fillPropertiesPanel.Controls.Add(this.label9);
            this.m_fillPropertiesPanel.Dock = System.Windows.Forms.DockStyle.Right;
            this.m_fillPropertiesPanel.Location = new System.Drawing.Point(120, 0);
            this.m_fillPropertiesPanel.Name = "panel4";
            this.m_fillPropertiesPanel.Size = new System.Drawing.Size(130, 145);
            this.m_fillPropertiesPanel.TabIndex = 1;
            // m_fillPatternDropdown
            this.m_fillPatternDropdown.BackColor = System.Drawing.SystemColors.Control;
            this.m_fillPatternDropdown.ButtonImage = null;
            this.m_fillPatternDropdown.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.m_fillPatternDropdown.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(203)))), ((int)(((byte)(217)))), ((int)(((byte)(240)))));
            this.m_fillPatternDropdown.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(203)))), ((int)(((byte)(217)))), ((int)(((byte)(240)))));
            this.m_fillPatternDropdown.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.Control;
            this.m_fillPatternDropdown.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_fillPatternDropdown.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.m_fillPatternDropdown.ItemsPerRow = 1;
            this.m_fillPatternDropdown.Location = new System.Drawing.Point(60, 112);
            this.m_fillPatternDropdown.Name = "m_fillPatternDropdown";
            this.m_fillPatternDropdown.RespectImageSize = false;
            this.m_fillPatternDropdown.SelectedIndex = -1;
            this.m_fillPatternDropdown.SelectedValue = null;
            this.m_fillPatternDropdown.Size = new System.Drawing.Size(67, 23);
            this.m_fillPatternDropdown.TabIndex = 34;
            this.m_fillPatternDropdown.UseVisualStyleBackColor = false;
            // label13
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(7, 117);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(44, 13);
            this.label13.TabIndex = 33;
            // label12
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(7, 88);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(52, 13);
            this.label12.TabIndex = 32;
            // m_fillAlternateColorpicker
            this.m_fillAlternateColorpicker.BackColor = System.Drawing.SystemColors.Control;
            this.m_fillAlternateColorpicker.DefaultColor = System.Drawing.Color.Empty;
            this.m_fillAlternateColorpicker.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(180)))), ((int)(((byte)(180)))), ((int)(((byte)(180)))));
            this.m_fillAlternateColorpicker.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(203)))), ((int)(((byte)(217)))), ((int)(((byte)(240)))));
            this.m_fillAlternateColorpicker.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(203)))), ((int)(((byte)(217)))), ((int)(((byte)(240)))));
            this.m_fillAlternateColorpicker.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.Control;
            this.m_fillAlternateColorpicker.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_fillAlternateColorpicker.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.m_fillAlternateColorpicker.Location = new System.Drawing.Point(60, 83);
            this.m_fillAlternateColorpicker.Name = "m_fillAlternateColorpicker";
            this.m_fillAlternateColorpicker.SelectedColor = System.Drawing.Color.Empty;
            this.m_fillAlternateColorpicker.Size = new System.Drawing.Size(67, 23);
            this.m_fillAlternateColorpicker.TabIndex = 31;
            this.m_fillAlternateColorpicker.UseVisualStyleBackColor = true;
            // m_fillSchemeDropdown
            this.m_fillSchemeDropdown.BackColor = System.Drawing.SystemColors.Control;
            this.m_fillSchemeDropdown.ButtonImage = null;
            this.m_fillSchemeDropdown.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.m_fillSchemeDropdown.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(203)))), ((int)(((byte)(217)))), ((int)(((byte)(240)))));
            this.m_fillSchemeDropdown.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(203)))), ((int)(((byte)(217)))), ((int)(((byte)(240)))));
            this.m_fillSchemeDropdown.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.Control;
            this.m_fillSchemeDropdown.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_fillSchemeDropdown.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.m_fillSchemeDropdown.ItemsPerRow = 1;
            this.m_fillSchemeDropdown.Location = new System.Drawing.Point(60, 25);
            this.m_fillSchemeDropdown.Name = "m_fillSchemeDropdown";
            this.m_fillSchemeDropdown.RespectImageSize = false;
            this.m_fillSchemeDropdown.SelectedIndex = -1;
            this.m_fillSchemeDropdown.SelectedValue = null;
            this.m_fillSchemeDropdown.Size = new System.Drawing.Size(67, 23);
            this.m_fillSchemeDropdown.TabIndex = 30;
            this.m_fillSchemeDropdown.UseVisualStyleBackColor = false;
            // label10
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(7, 59);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(34, 13);
            this.label10.TabIndex = 29;
            // label11
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(7, 30);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(49, 13);
            this.label11.TabIndex = 28;
            // m_fillColorpicker
            this.m_fillColorpicker.BackColor = System.Drawing.SystemColors.Control;
            this.m_fillColorpicker.DefaultColor = System.Drawing.Color.Empty;
            this.m_fillColorpicker.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(180)))), ((int)(((byte)(180)))), ((int)(((byte)(180)))));
            this.m_fillColorpicker.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(203)))), ((int)(((byte)(217)))), ((int)(((byte)(240)))));
            this.m_fillColorpicker.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(203)))), ((int)(((byte)(217)))), ((int)(((byte)(240)))));
            this.m_fillColorpicker.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.Control;
            this.m_fillColorpicker.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_fillColorpicker.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.m_fillColorpicker.Location = new System.Drawing.Point(60, 54);
            this.m_fillColorpicker.Name = "m_fillColorpicker";
            this.m_fillColorpicker.SelectedColor = System.Drawing.Color.Empty;
            this.m_fillColorpicker.Size = new System.Drawing.Size(67, 23);
            this.m_fillColorpicker.TabIndex = 27;
            this.m_fillColorpicker.UseVisualStyleBackColor = true;
            // label9
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(7, 7);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(19, 13);
            this.label9.TabIndex = 23;
            // m_linePropertiesPanel
            this.m_linePropertiesPanel.Controls.Add(this.label8);
            this.m_linePropertiesPanel.Controls.Add(this.m_lineEffectDropdown);
            this.m_linePropertiesPanel.Controls.Add(this.label4);
            this.m_linePropertiesPanel.Controls.Add(this.label5);
            this.m_linePropertiesPanel.Controls.Add(this.label6);
            this.m_linePropertiesPanel.Controls.Add(this.label7);
            this.m_linePropertiesPanel.Controls.Add(this.m_lineWidthDropdown);
            this.m_linePropertiesPanel.Controls.Add(this.m_lineColorpicker);
            this.m_linePropertiesPanel.Controls.Add(this.m_lineStyleDropdown);
            this.m_linePropertiesPanel.Dock = System.Windows.Forms.DockStyle.Left;
            this.m_linePropertiesPanel.Location = new System.Drawing.Point(0, 0);
            this.m_linePropertiesPanel.Name = "panel3";
            this.m_linePropertiesPanel.Size = new System.Drawing.Size(120, 145);
            this.m_linePropertiesPanel.TabIndex = 0;
            // label8
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(7, 117);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(44, 13);
            this.label8.TabIndex = 27;
            // m_lineEffectDropdown
            this.m_lineEffectDropdown.BackColor = System.Drawing.SystemColors.Control;
            this.m_lineEffectDropdown.ButtonImage = null;
            this.m_lineEffectDropdown.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.m_lineEffectDropdown.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(203)))), ((int)(((byte)(217)))), ((int)(((byte)(240)))));
            this.m_lineEffectDropdown.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(203)))), ((int)(((byte)(217)))), ((int)(((byte)(240)))));
            this.m_lineEffectDropdown.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.Control;
            this.m_lineEffectDropdown.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_lineEffectDropdown.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.m_lineEffectDropdown.ItemsPerRow = 1;
            this.m_lineEffectDropdown.Location = new System.Drawing.Point(51, 25);
            this.m_lineEffectDropdown.Name = "m_lineEffectDropdown";
            this.m_lineEffectDropdown.RespectImageSize = false;
            this.m_lineEffectDropdown.SelectedIndex = -1;
            this.m_lineEffectDropdown.SelectedValue = null;
            this.m_lineEffectDropdown.Size = new System.Drawing.Size(67, 23);
            this.m_lineEffectDropdown.TabIndex = 26;
            this.m_lineEffectDropdown.UseVisualStyleBackColor = false;
            // label4
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(7, 88);
            this.label4.Name = "label7";
            this.label4.Size = new System.Drawing.Size(33, 13);
            this.label4.TabIndex = 25;
            // label5
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(7, 59);
            this.label5.Name = "label6";
            this.label5.Size = new System.Drawing.Size(34, 13);
            this.label5.TabIndex = 24;
            // label6
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(7, 30);
            this.label6.Name = "label5";
            this.label6.Size = new System.Drawing.Size(38, 13);
            this.label6.TabIndex = 23;
            // label7
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(7, 7);
            this.label7.Name = "m_lineBorderLabel";
            this.label7.Size = new System.Drawing.Size(32, 13);
            this.label7.TabIndex = 22;
            // m_lineWidthDropdown
            this.m_lineWidthDropdown.BackColor = System.Drawing.SystemColors.Control;
            this.m_lineWidthDropdown.ButtonImage = null;
            this.m_lineWidthDropdown.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(180)))), ((int)(((byte)(180)))), ((int)(((byte)(180)))));
            this.m_lineWidthDropdown.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(203)))), ((int)(((byte)(217)))), ((int)(((byte)(240)))));
            this.m_lineWidthDropdown.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(203)))), ((int)(((byte)(217)))), ((int)(((byte)(240)))));
            this.m_lineWidthDropdown.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.Control;
            this.m_lineWidthDropdown.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_lineWidthDropdown.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.m_lineWidthDropdown.ItemsPerRow = 1;
            this.m_lineWidthDropdown.Location = new System.Drawing.Point(51, 112);
            this.m_lineWidthDropdown.Name = "m_lineWidthDropdown";
            this.m_lineWidthDropdown.RespectImageSize = false;
            this.m_lineWidthDropdown.SelectedIndex = -1;
            this.m_lineWidthDropdown.SelectedValue = null;
            this.m_lineWidthDropdown.Size = new System.Drawing.Size(67, 23);
            this.m_lineWidthDropdown.TabIndex = 21;
            this.m_lineWidthDropdown.UseVisualStyleBackColor = true;
            // m_lineColorpicker
            this.m_lineColorpicker.BackColor = System.Drawing.SystemColors.Control;
            this.m_lineColorpicker.DefaultColor = System.Drawing.Color.Empty;
            this.m_lineColorpicker.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(180)))), ((int)(((byte)(180)))), ((int)(((byte)(180)))));
            this.m_lineColorpicker.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(203)))), ((int)(((byte)(217)))), ((int)(((byte)(240)))));
            this.m_lineColorpicker.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(203)))), ((int)(((byte)(217)))), ((int)(((byte)(240)))));
            this.m_lineColorpicker.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.Control;
            this.m_lineColorpicker.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_lineColorpicker.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.m_lineColorpicker.Location = new System.Drawing.Point(51, 54);
            this.m_lineColorpicker.Name = "m_lineColorpicker";
            this.m_lineColorpicker.SelectedColor = System.Drawing.Color.Empty;
            this.m_lineColorpicker.Size = new System.Drawing.Size(67, 23);
            this.m_lineColorpicker.TabIndex = 19;
            this.m_lineColorpicker.UseVisualStyleBackColor = true;
            // m_lineStyleDropdown
            this.m_lineStyleDropdown.BackColor = System.Drawing.SystemColors.Control;
            this.m_lineStyleDropdown.ButtonImage = null;
            this.m_lineStyleDropdown.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(180)))), ((int)(((byte)(180)))), ((int)(((byte)(180)))));
            this.m_lineStyleDropdown.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(203)))), ((int)(((byte)(217)))), ((int)(((byte)(240)))));
            this.m_lineStyleDropdown.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(203)))), ((int)(((byte)(217)))), ((int)(((byte)(240)))));
            this.m_lineStyleDropdown.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.Control;
            this.m_lineStyleDropdown.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_lineStyleDropdown.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.m_lineStyleDropdown.ItemsPerRow = 1;
            this.m_lineStyleDropdown.Location = new System.Drawing.Point(51, 83);
            this.m_lineStyleDropdown.Name = "m_lineStyleDropdown";
            this.m_lineStyleDropdown.RespectImageSize = false;
            this.m_lineStyleDropdown.SelectedIndex = -1;
            this.m_lineStyleDropdown.SelectedValue = null;
            this.m_lineStyleDropdown.Size = new System.Drawing.Size(67, 23);
            this.m_lineStyleDropdown.TabIndex = 20;
            this.m_lineStyleDropdown.UseVisualStyleBackColor = true;
            // SeriesColorAndStyleOption
            this.Controls.Add(this.m_markerPropertiesPanel);
            this.Controls.Add(m_informationPanel);
            this.Name = "SeriesColorAndStyleOption";
            this.Size = new System.Drawing.Size(250, 225);
            this.Controls.SetChildIndex(m_informationPanel, 0);
            this.Controls.SetChildIndex(this.m_markerPropertiesPanel, 0);
            m_informationPanel.ResumeLayout(false);
            m_informationPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize) (this.m_markerSizeNumericUpDown)).EndInit();
            m_markerPropertiesPanel.ResumeLayout(false);
            m_fillPropertiesPanel.ResumeLayout(false);
            m_fillPropertiesPanel.PerformLayout();
            m_linePropertiesPanel.ResumeLayout(false);
            m_linePropertiesPanel.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
        #endregion

        #region Setup dropdown buttons

        #region Methods of Form derived
        /// <summary>
        /// The order of this array sets both the option order in the shape list and the cell order
        /// in the rendered strip. With a picture, the list gains Picture as a 12th entry, and
        /// RenderMarkerStrip recognises that list by its length alone, so adding or removing a
        /// shape changes that test.
        /// </summary>
        internal static MarkerShape[] BuildMarkerShapes(bool picture)
        {
            if (!picture)
                return new MarkerShape[] {
                                             MarkerShape.None,
                                             MarkerShape.Rect,
                                             MarkerShape.Triangle,
                                             MarkerShape.VerticalLine,
                                             MarkerShape.X,
                                             MarkerShape.Circle,
                                             MarkerShape.Cross,
                                             MarkerShape.Diamond,
                                             MarkerShape.HorizontalLine,
							                 MarkerShape.InvertedTriangle,
											 MarkerShape.Marble
                                         };
            else
                return new MarkerShape[] 
                                         {
                                             MarkerShape.None,
                                             MarkerShape.Rect,
                                             MarkerShape.Triangle,
                                             MarkerShape.VerticalLine,
                                             MarkerShape.X,
                                             MarkerShape.Circle,
                                             MarkerShape.Cross,
                                             MarkerShape.Diamond,
                                             MarkerShape.HorizontalLine,
							                 MarkerShape.InvertedTriangle,
											 MarkerShape.Marble,
                                             MarkerShape.Picture
                                         };
        }
        /// <summary>
        /// Draws one preview cell for each shape, left to right, on a transparent 12-pixel-high
        /// bitmap. It fills with shapeColor and outlines with a pen built by getPen. The caller
        /// owns the returned bitmap; reloadDropDownList hands it to ImageList.AddStrip.
        /// </summary>
        static internal Bitmap RenderMarkerStrip(Color shapeColor, BorderEffect borderEffect, System.Drawing.Color borderColor, MarkerShape[] markerShapes, Image img)
        {
            int			i;
			int			offset;
			Bitmap		bitmap;
		    Graphics	g;
		    Brush		markerBrush;
		    Pen			markerPen;
		    GraphicsEx	cwfgr;
			int			numShapes;
			int			col;

			numShapes=markerShapes.Length;

			// A 12-entry list is the one from BuildMarkerShapes(true), whose last entry is
			// Picture; col reserves one extra 16-pixel cell for it, drawn from an image instead of
			// by DrawMarker.
			col = (numShapes == 12) ? 1 : 0;

            // Each shape gets a 16-pixel cell (c_markerStep), 12 pixels high, matching the 16x12
            // ImageList that AddStrip cuts this strip into. Example: 12 shapes, col 1, give a
            // width of 16*13 = 208.
            bitmap = new Bitmap(c_markerStep*(numShapes+col), 12);

            // Drop the Picture entry from the count so the loop below draws only the vector
            // shapes; with 12 entries it draws 11 and the image fills cell 11.
            numShapes  -=col;

            g = Graphics.FromImage(bitmap);
            g.Clear(Color.Transparent);
            markerBrush = new SolidBrush(shapeColor);
            // A one-pixel solid pen. With BorderEffect.None it takes borderColor; otherwise its
            // color is derived from shapeColor.
            markerPen = getPen(1, DashStyle.Solid, shapeColor, borderEffect, borderColor);
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            // SeriesPainter.DrawMarker draws through this wrapper around the bitmap's Graphics
            // rather than through g itself.
            cwfgr = new GraphicsEx(g);

            for (i = 0; i < numShapes; i ++)
            {
                // Cell i starts at i*16; for i = 3 the cell starts at 48 and the marker centre is
                // at x 56.
                offset = i*c_markerMinSize*2;
                // Centre x is the cell start plus 8, centre y is 8*75/100 = 6 (integer math), the
                // middle of the 12-pixel height.
                SeriesPainter.DrawMarker(cwfgr, offset + c_markerMinSize, c_markerMinSize*75/100, 4,
                    markerShapes[i], markerBrush, markerPen, markerPen, false, null, null, shapeColor);
            }

			if (col != 0)	// Add Image at last
			{
				// numShapes already excludes Picture, so for 12 entries this is 11*16 = 176, the
				// start of the last cell.
				offset	= numShapes*c_markerMinSize*2;
				// Copies the 16x16 source tile at x 96 of the resource image, scaled into a 12x12
				// box 3 pixels into the last cell.
				cwfgr.DrawImage(img, new Rectangle(offset+3,0,12,12),96,0,16,16,GraphicsUnit.Pixel, null);
			}

            // The Graphics and pen are released here; the bitmap is returned to the caller, who
            // keeps it.
            g.Dispose();
            markerPen.Dispose();
            return bitmap;
        }
        /// <summary>
        /// Builds the outline pen for marker previews. An empty color falls back to black before
        /// any effect is applied. Example: effect None with borderColor gray gives a gray pen
        /// whatever color is; any other effect passes color, or black, to
        /// SeriesPainter.GetBorderColor.
        /// </summary>
        static private Pen getPen(int width, DashStyle dashStyle, Color color, BorderEffect borderEffect, System.Drawing.Color borderColor)
        {
            System.Drawing.Color colorResult;
            Pen pen;

            if (!color.IsEmpty)
                colorResult = color;
            else
                colorResult = System.Drawing.Color.Black;

            // With no border effect the pen takes the given border color as is, so the fallback to
            // black above only matters when an effect derives the color from the shape color.
            if (borderEffect == BorderEffect.None)
                colorResult = borderColor;
            else
                colorResult = SeriesPainter.GetBorderColor(borderEffect, colorResult);
            // Width and dash style pass through unchanged; RenderMarkerStrip asks for width 1 and
            // a solid line.
            pen = new Pen(colorResult, width);
            pen.DashStyle = dashStyle;
            return pen;
        }
        /// <summary>
        /// color1 is the hatch foreground and color2 the background, the argument order of
        /// HatchBrush. The strip is 53*32 = 1696 pixels wide. Each cell gets a dark control-colored
        /// frame, and the caller owns the bitmap.
        /// </summary>
        static internal Bitmap CreateHatchStrip(Color color1, Color color2)
        {
            Bitmap	bitmap;
            Graphics	g;
            int		i;
            Brush	brush;

            // One 32x16 cell for each hatch style value 0..52; the ImageList in reloadDropDownList
            // uses the same 32x16 size, so cell i becomes image i and option (HatchStyle) i.
            bitmap = new Bitmap(53 * c_patternWidth, 16);
            g = Graphics.FromImage(bitmap);

            for (i = 0; i < 53; i ++)
            {
                // Each integer from 0 to 52 is cast to a HatchStyle, so cell i previews the style
                // whose value is i.
                brush = new HatchBrush((HatchStyle) i, color1, color2);
                Rectangle rect = new System.Drawing.Rectangle(i*c_patternWidth, 0, c_patternWidth, 16);
                g.FillRectangle(brush, rect);
                g.DrawRectangle(System.Drawing.SystemPens.ControlDarkDark, rect);
                brush.Dispose();
            }

            g.Dispose();
            return bitmap;
        }
        #endregion

        #region Initializers
        /// <summary>
        /// Sets the fixed captions from the ambient string table by key. The caption of label7 and
        /// the checkbox text depend on the series, so loadProperties sets those on each load.
        /// </summary>
        protected override void LoadStrings(IAmbient ambient)
        {
            // Information panel
            m_lineBorderLabel.Text	= ((IStringAmbient) ambient).GetStringFromTable("Size");
            label2.Text				= ((IStringAmbient) ambient).GetStringFromTable("Shape");
            label3.Text				= ((IStringAmbient) ambient).GetStringFromTable("Marker");
            // Fill properties
            label13.Text			= ((IStringAmbient) ambient).GetStringFromTable("Pattern") + ":";
            label12.Text			= ((IStringAmbient) ambient).GetStringFromTable("Alternate");
            label10.Text			= ((IStringAmbient) ambient).GetStringFromTable("Color");
            label11.Text			= ((IStringAmbient) ambient).GetStringFromTable("Scheme");
            label9.Text				= ((IStringAmbient) ambient).GetStringFromTable("Fill");
            // Line Properties
            label8.Text				= ((IStringAmbient) ambient).GetStringFromTable("Weight");
            label4.Text				= ((IStringAmbient) ambient).GetStringFromTable("Style");
            label5.Text				= ((IStringAmbient) ambient).GetStringFromTable("Color");
            label6.Text				= ((IStringAmbient) ambient).GetStringFromTable("Effect");
            label7.Text				= ((IStringAmbient) ambient).GetStringFromTable("Lines");
        }

        /// <summary>
        /// Handlers are detached while controls are filled so that loading values does not fire
        /// applyChanges and write them back to the chart.
        /// </summary>
        public override void LoadState(object state)
        {
            base.LoadState(state);
            // Removing a handler that was never added does nothing in C#, so the first load can
            // detach safely. Detaching before attaching also keeps each event at one handler
            // across repeated loads.
            this.detachControls();
            this.initControls();
            this.attachControls();
        }

        // Initializes the colorpickers, the dropdown lists and the current properties
        private void initControls()
        {
            // The lists are rebuilt first, so loadProperties selects among items whose previews
            // use the current series colors and effect.
            this.reloadDropDownList();
            // All three pickers share the chart palette and, below, the same default color: the
            // chart ambient's default color for Series.Series.
            m_fillColorpicker.Palette			= this.Chart.Palette;
            m_lineColorpicker.Palette			= this.Chart.Palette;
            m_fillAlternateColorpicker.Palette	= this.Chart.Palette;
            m_fillColorpicker.DefaultColor			= ((IAmbient) this.Chart).GetDefaultSeriesColor(Series.Series);
            m_lineColorpicker.DefaultColor			= ((IAmbient) this.Chart).GetDefaultSeriesColor(Series.Series);
            m_fillAlternateColorpicker.DefaultColor	= ((IAmbient) this.Chart).GetDefaultSeriesColor(Series.Series);
            this.loadProperties();
        }

        // This method loads the current properties from chart to controls
        private void loadProperties()
        {
            // Read once into a local so every flag below comes from the same attributes object.
            SeriesAttributes	series = Series;
            bool				showMarkers, connected, hasAxis, isGlobal;

            // Bars carry no Marker flag, so their marker state comes from the Bar gallery's
            // ShowMarkers switch.
            if ((series.TypeProp & GalleryProp.Marker) != 0)
                showMarkers = true;
            else if (series.Gallery == Gallery.Bar)
                showMarkers = ((ChartFX.WinForms.Galleries.Bar) series.GalleryType).ShowMarkers;
            else
                showMarkers = false;

            // connected needs both the NeedPen and the Connected flags; it decides whether the
            // line controls show Line or Border values.
            connected	= (series.TypeProp & GalleryProp.NeedPen) != 0 && (series.TypeProp & GalleryProp.Connected) != 0;
            // hasAxis gates every fill control below; without it the fill pickers and pattern list
            // stay disabled.
            hasAxis		= (series.TypeProp & GalleryProp.Axis) != 0;
            isGlobal	= series is GlobalAttributes;

            // Marker
            m_shapeDropdown.SelectedValue = showMarkers ? series.MarkerShape : MarkerShape.None;
            // NumericUpDown rejects values outside its Minimum..Maximum range, which is 0..100
            // here, so MarkerSize has to fall in that range.
            m_markerSizeNumericUpDown.Value = series.MarkerSize;
            // For galleries that draw with a pen, the checkbox means "border used for lines", so
            // it counts as checked only when both Visible and UseForLines are set.
            m_useBorderCheckbox.Checked = ((series.TypeProp & GalleryProp.NeedPen) == 0) ? series.Border.Visible : series.Border.Visible && series.Border.UseForLines;
            // Size and shape are enabled together, only when markers are shown.
            m_markerSizeNumericUpDown.Enabled = m_shapeDropdown.Enabled = showMarkers;

            // Line
            label7.Text = ((IStringAmbient) Ambient).GetStringFromTable(connected && !series.Border.UseForLines ? "Line" : "Border");
            m_useBorderCheckbox.Text = ((IStringAmbient) Ambient).GetStringFromTable(connected ? "UseBorderForLines" : "ShowBorder");
            // The line panel is enabled when the series is connected or its border is visible.
            this.enablePanelMarkers(connected || series.Border.Visible);

            // The effect list is usable when a border is in use, or for a pen-drawn series without
            // markers, where the effect applies to the line itself.
            m_lineEffectDropdown.Enabled = m_useBorderCheckbox.Checked || ((series.TypeProp & GalleryProp.NeedPen) != 0 && series.MarkerShape == MarkerShape.None);
            // The line color can be picked only with no effect, because an effect derives the
            // border color, and never for all series, which share no single color.
            m_lineColorpicker.Enabled = m_lineEffectDropdown.Enabled && series.Border.Effect == BorderEffect.None && !isGlobal;
            m_lineEffectDropdown.SelectedValue = series.Border.Effect;
            // With the checkbox on, the picker shows the border color; otherwise it shows the
            // series color.
            m_lineColorpicker.SelectedColor = m_useBorderCheckbox.Checked ? series.Border.Color : series.Color;
            m_lineStyleDropdown.SelectedValue = connected ? series.Line.Style : series.Border.Style;
            // Boxed as int because applyChanges unboxes the width selection as int before
            // narrowing it to short.
            m_lineWidthDropdown.SelectedValue = (int) (connected ? series.Line.Width : series.Border.Width);

            // Fill
            m_fillAlternateColorpicker.Enabled = hasAxis && (series.FillMode == FillMode.Pattern || series.FillMode == FillMode.Gradient) && !isGlobal;
            m_fillPatternDropdown.Enabled = hasAxis && (series.FillMode == FillMode.Monochrome || series.FillMode == FillMode.Pattern) && !isGlobal;
            m_fillColorpicker.Enabled = hasAxis && !isGlobal && series.FillMode != FillMode.Monochrome;
            m_fillSchemeDropdown.SelectedValue = series.FillMode;
            m_fillColorpicker.SelectedColor = series.Color;
            m_fillAlternateColorpicker.SelectedColor = series.AlternateColor;
            m_fillPatternDropdown.SelectedValue = series.Pattern;
        }

        // This method fills the dropdown lists and their pictures
        private void reloadDropDownList()
        {
            // This runs on every load and after every change, so each list is cleared and given a
            // fresh ImageList before it is refilled.
            Color			colorFill, section, color;
            MarkerShape[]	shapes;
            int				i;

            // Shape
            m_shapeDropdown.Items.Clear();
            this.m_shapeDropdown.RespectImageSize = true;
            this.m_shapeDropdown.ImageList = new ImageList();
            this.m_shapeDropdown.ImageList.ImageSize = new System.Drawing.Size(16, 12);
            DropDownButtonOption b;

            // Used only for the preview colors when editing all series.
            Palette palette = new Palette(this.Chart.Palette);

            // For all series there is no single series color, so palette entry 0 previews the
            // fill, and a half-scaled version of it previews border and alternate colors.
            colorFill	= (Series is GlobalAttributes) ? palette.GetSeriesColor(0) : Series.Color;
            section		= (Series is GlobalAttributes) ? BorderColors.ScaleColor(palette.GetSeriesColor(0), 0.5f) : Series.Border.Color;
            color		= (Series is GlobalAttributes) ? BorderColors.ScaleColor(palette.GetSeriesColor(0), 0.5f) : Series.AlternateColor;

            // The Picture shape is offered only when the series has a picture; the strip renderer
            // relies on that list having 12 entries in that case.
            shapes		= BuildMarkerShapes(Series.Picture != null);
            // AddStrip cuts the bitmap into 16x12 images and needs the strip height to match 12
            // and its width to be a multiple of 16, which RenderMarkerStrip meets.
            this.m_shapeDropdown.ImageList.Images.AddStrip(RenderMarkerStrip(colorFill, Series.Border.Effect, section, shapes, ChartFX.WinForms.Properties.ImageResources.DataFieldTypeBitmap));

            for (i = 0; i < shapes.Length; i ++)
            {
                b = new DropDownButtonOption();
                // Image i is strip cell i, so option i shows shape i; with a picture, the 12th
                // option shows the picture cell.
                b.Image = this.m_shapeDropdown.ImageList.Images[i];
                b.Value = shapes[i];
                m_shapeDropdown.Items.Add(b);
            }

            // Effects
            this.m_lineEffectDropdown.Items.Clear();

            // Enum.GetValues returns every BorderEffect member in ascending value order. Each
            // option's text is looked up in the string table by the member name.
            Array effects = Enum.GetValues(Series.Border.Effect.GetType());

            foreach (BorderEffect effect in effects)
            {
                this.m_lineEffectDropdown.Items.Add(
                    new DropDownButtonOption() { Text = ((IStringAmbient) Ambient).GetStringFromTable(effect.ToString()), Value = effect }
                );
            }

            // Fill text
            m_fillSchemeDropdown.Items.Clear();
            // Same scheme for FillMode: one text option per enum member, captioned from the string
            // table by the member name.
            Array fillModes = Enum.GetValues(Series.FillMode.GetType());

            foreach (FillMode mode in fillModes)
            {
                m_fillSchemeDropdown.Items.Add(
                    new DropDownButtonOption() { Text = ((IStringAmbient) Ambient).GetStringFromTable(mode.ToString()), Value = mode }
                );
            }

            this.m_fillPatternDropdown.Items.Clear();
            this.m_fillPatternDropdown.RespectImageSize = true;
            this.m_fillPatternDropdown.ImageList = new ImageList();
            // Matches the 32x16 cells of CreateHatchStrip, so AddStrip yields 53 images.
            this.m_fillPatternDropdown.ImageList.ImageSize = new System.Drawing.Size(32, 16);
            // Monochrome previews hatches in white on black, the same pair ApplyAttributes forces
            // for that mode.
            this.m_fillPatternDropdown.ImageList.Images.AddStrip(CreateHatchStrip(Series.FillMode == ChartFX.WinForms.FillMode.Monochrome ? System.Drawing.Color.White : color, Series.FillMode == ChartFX.WinForms.FillMode.Monochrome ? System.Drawing.Color.Black : colorFill));

            // The bound 52 must stay in step with the 53 cells drawn by CreateHatchStrip, or
            // Images[i] runs past the strip.
            for (i = 0; i <= 52; i ++)
            {
                DropDownButtonOption option = new DropDownButtonOption();
                option.Image = this.m_fillPatternDropdown.ImageList.Images[i];
                option.Value = (HatchStyle) i;
                this.m_fillPatternDropdown.Items.Add(option);
            }
        }

        // Enables or disables panels for markers
        private void enablePanelMarkers(bool enabled)
        {
            // Disables the whole panel that holds the line controls, not just this label.
            label7.Parent.Enabled = enabled;
        }

        // Hooks the change events of the controls
        private void attachControls()
        {
            // All eleven controls share one handler, so any single change reapplies every
            // attribute from the current control values.
            m_fillAlternateColorpicker.SelectedColorChanged += new EventHandler(applyChanges);
            m_fillColorpicker.SelectedColorChanged += new EventHandler(applyChanges);
            m_fillPatternDropdown.SelectedValueChanged += new EventHandler(applyChanges);
            m_fillSchemeDropdown.SelectedValueChanged += new EventHandler(applyChanges);
            m_lineColorpicker.SelectedColorChanged += new EventHandler(applyChanges);
            m_lineEffectDropdown.SelectedValueChanged += new EventHandler(applyChanges);
            m_lineStyleDropdown.SelectedValueChanged += new EventHandler(applyChanges);
            m_lineWidthDropdown.SelectedValueChanged += new EventHandler(applyChanges);
            m_markerSizeNumericUpDown.ValueChanged += new EventHandler(applyChanges);
            m_shapeDropdown.SelectedValueChanged += new EventHandler(applyChanges);
            m_useBorderCheckbox.CheckedChanged +=new EventHandler(applyChanges);
        }

        private void detachControls()
        {
            // A new delegate for the same target and method compares equal to the one added, so
            // these removals undo attachControls.
            m_fillAlternateColorpicker.SelectedColorChanged -= new EventHandler(applyChanges);
            m_fillColorpicker.SelectedColorChanged -= new EventHandler(applyChanges);
            m_fillPatternDropdown.SelectedValueChanged -= new EventHandler(applyChanges);
            m_fillSchemeDropdown.SelectedValueChanged -= new EventHandler(applyChanges);
            m_lineColorpicker.SelectedColorChanged -= new EventHandler(applyChanges);
            m_lineEffectDropdown.SelectedValueChanged -= new EventHandler(applyChanges);
            m_lineStyleDropdown.SelectedValueChanged -= new EventHandler(applyChanges);
            m_lineWidthDropdown.SelectedValueChanged -= new EventHandler(applyChanges);
            m_markerSizeNumericUpDown.ValueChanged -= new EventHandler(applyChanges);
            m_shapeDropdown.SelectedValueChanged -= new EventHandler(applyChanges);
            m_useBorderCheckbox.CheckedChanged -= new EventHandler(applyChanges);
        }

        /// <summary>
        /// Handlers stay off while the chart is updated and controls are reloaded, since
        /// initControls sets every control and would otherwise re-enter this method repeatedly.
        /// </summary>
        private void applyChanges(object sender, EventArgs e)
        {
            short?	useLineWidth;
            this.detachControls();

            // The width list holds boxed ints. The value is unboxed as int and then narrowed,
            // because casting the object straight to short would throw; with no selection the
            // width is null.
            if (m_lineWidthDropdown.SelectedValue != null)
                useLineWidth = (short)(int)m_lineWidthDropdown.SelectedValue;
            else
                useLineWidth = null;

            // The nullable casts let an empty effect, style, fill mode or pattern selection pass
            // as null instead of throwing.
            ApplyAttributes(this.Chart, this.Series, (MarkerShape) m_shapeDropdown.SelectedValue,
                this.m_useBorderCheckbox.Checked, (short)m_markerSizeNumericUpDown.Value, (BorderEffect?)this.m_lineEffectDropdown.SelectedValue,
                this.m_lineColorpicker.SelectedColor, (DashStyle?)this.m_lineStyleDropdown.SelectedValue, useLineWidth, (FillMode?)this.m_fillSchemeDropdown.SelectedValue,
                this.m_fillColorpicker.SelectedColor, this.m_fillAlternateColorpicker.SelectedColor, (HatchStyle?)this.m_fillPatternDropdown.SelectedValue);
            // Reloading after each change refreshes the previews and the enabled states, which
            // depend on the new effect, fill mode and border settings.
            this.initControls();
            // Handlers come back only after initControls has set every control, so the reload does
            // not fire this method again.
            this.attachControls();
        }

        /// <summary>
        /// Writes each value only when it differs from the current one, so unchanged properties are
        /// not set again. lineStyle, lineWidth and fillMode must have values; .Value throws
        /// otherwise.
        /// </summary>
        static internal void ApplyAttributes(Chart chart, SeriesAttributes series, MarkerShape markerShape, bool useBorder, short markerSize,
            BorderEffect? borderEffect, Color lineColor, DashStyle? lineStyle, short? lineWidth, FillMode? fillMode,
            Color fillColor, Color alternateColor, HatchStyle? pattern)
        {
            Color			color;
            BorderEffect	effect;

            if (series.MarkerShape != markerShape)
                series.MarkerShape = markerShape;

            if (series.MarkerSize != markerSize)
                series.MarkerSize = markerSize;

            // With no effect selected, None is stored.
            effect	= borderEffect.HasValue ? borderEffect.Value : BorderEffect.None;

            if (series.Border.Effect != effect)
                series.Border.Effect = effect;

            // Border style and width are always written from the line controls, whichever of Line
            // or Border those controls showed.
            if (series.Border.Style != lineStyle.Value)
                series.Border.Style	= lineStyle.Value;

            if (series.Border.Width != lineWidth.Value)
                series.Border.Width	= lineWidth.Value;

            // fillMode.Value is used again below to choose the pattern and color rules, so it is
            // the new mode, not the series' old one.
            if (series.FillMode != fillMode.Value)
                series.FillMode = fillMode.Value;

            // A pattern is kept only for the fill modes that draw hatches; a new pattern also
            // resets the border color.
            if (pattern.HasValue && (fillMode.Value == FillMode.Monochrome || fillMode.Value == FillMode.Pattern))
            {
                // Comparing first means the border color is reset only when the pattern really
                // changes.
                if (series.Pattern != pattern.Value)
                {
                    series.Pattern		= pattern.Value;
                    series.Border.ResetColor();
                }
            }

            // Colors are left alone for all series, which would otherwise repaint every series
            // with one color.
            if (!(series is GlobalAttributes))
            {
                // Example: Monochrome with a red fill picker stores Color black and AlternateColor
                // white, while the border takes the line picker color.
                if (series.Border.Color != lineColor)
                    series.Border.Color	= lineColor;

                // Monochrome always stores black on white, whatever the pickers hold.
                color	= (fillMode.Value == FillMode.Monochrome) ? Color.Black : fillColor;
                if (series.Color != color)
                    series.Color	= color;

                color	= (fillMode.Value == FillMode.Monochrome) ? Color.White : alternateColor;
                // A solid fill never uses the alternate color, so it is left as is.
                if (fillMode.Value != FillMode.Solid && series.AlternateColor != color)
                    series.AlternateColor = color;
            }

            // Bars keep markers and borders apart: the checkbox sets only Border.Visible here,
            // while other galleries set UseForLines and Visible together.
            if (series.Gallery == Gallery.Bar)
            {
                if (series.Border.Visible != useBorder)
                    series.Border.Visible = useBorder;

                // Clearing the attribute, not storing None, lets the bar fall back to its default
                // marker setting.
                if (markerShape == MarkerShape.None)
                    series.SetAttribute(AttributeCode.MarkerShape, null);

                // For all series the bar gallery's ShowMarkers switch, which loadProperties reads
                // for bars, is turned off by None and on by any other shape.
                if (series is GlobalAttributes)
                    ((ChartFX.WinForms.Galleries.Bar) series.GalleryType).ShowMarkers = !(markerShape == MarkerShape.None);
            }
            else
            {
                // UseForLines is written before the NeedPen-or-UseForLines test below, so checking
                // the box also makes that test copy style and width into Line.
                if (series.Border.UseForLines != useBorder)
                    series.Border.UseForLines = useBorder;

                if (series.Border.Visible != useBorder)
                    series.Border.Visible = useBorder;
            }

            // Line style and width follow the border values whenever the series draws lines or
            // uses its border for lines.
            if ((series.TypeProp & GalleryProp.NeedPen) != 0 || series.Border.UseForLines)
            {
                // Line gets the same style and width as the border, keeping the two in step for
                // pen-drawn series.
                if (series.Line.Style != lineStyle.Value)
                    series.Line.Style	= lineStyle.Value;

                if (series.Line.Width != lineWidth.Value)
                    series.Line.Width	= lineWidth.Value;
            }
        }
        #endregion
        #endregion
        #endregion
    }
}
