/*
 * Edits point-label settings for a chart, picking the target labels anew from base.ObjectState on
 * every read of SelectedLabels. LoadState detaches the handlers, lets the base take the new state,
 * fills the controls from the chart and reattaches the handlers. Any control event then runs
 * OnControlChange, which reads every control, turns an unticked background or border box into
 * Color.Empty and passes it all to ApplyPointLabelSettings. It then reloads the controls, so their
 * enabled and ticked states follow the chart. Any code that writes to the controls must first
 * detach the nine handlers, or it feeds its own writes back to the chart.
 */
using ChartFX.WinForms;
using SysaVo.WinForms.Internal;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace ChartFX.WinForms.Internal.UI
{
	/// <summary>
	/// Drop-down panel that edits the point labels of one series or of all series; every control
	/// change is written straight to the chart and then read back.
	/// </summary>
	internal class PointLabelsForm : DropDownMenuForm
	{
		private IContainer components;
		private Label separator3;
		/// <summary>
		/// Header label over the font picker; its text comes from the "PointLabelText" table entry.
		/// </summary>
		private Label m_commandsColor;
		private Label m_separator4;
		/// <summary>
		/// Shows the selector's AlignmentString once LoadLabels runs; m_labelAlignment beside it is
		/// the fixed caption.
		/// </summary>
		private Label m_alignmentText;
		private Label m_labelAlignment;
		private CheckBox m_showBorder;
		private CheckBox m_showBackground;
		private CheckBox m_preventCollisions;
		private Label separator2;
		private Label separator1;
		private CheckBox m_showPointLabels;
		private FontPicker m_fontPicker;
		private ColorPickerButton m_pointLabelBackgroundColorpicker;
		private ColorPickerButton m_pointLabelBorderColorpicker;
		private LabelAlignSelector m_alignmentControl;
		/// <summary>
		/// Resolves which labels to edit: a hit on a point with a series index of zero or more
		/// picks that series, a hit element whose context holds an in-range series index does the
		/// same, and anything else, including a null context or an out-of-range index, falls back
		/// to AllSeries.
		/// </summary>
		private PointLabelAttributes SelectedLabels
		{
			get
			{
				// The result depends only on this object, so SelectedLabels gives the same labels
				// on every read until the state changes.
				object o = base.ObjectState;
				PointHitElement hitElement = o as PointHitElement;
				// A point hit whose series index is negative skips this branch and goes on to the
				// checks below.
				if (hitElement != null && hitElement.GetSeriesIndex() >= 0)
				{
					return base.Chart.Series[hitElement.GetSeriesIndex()].PointLabels;
				}
				if (o is IHitTestElement)
				{
					// spi is null if Context is not a SeriesPointIndex.
					SeriesPointIndex spi = ((IHitTestElement)o).Context as SeriesPointIndex;
					// Example: with three series, spi.series of 3 fails the Count test and the
					// panel edits AllSeries.
					if (spi != null && spi.series < base.Chart.Series.Count && spi.series >= 0)
					{
						return base.Chart.Series[spi.series].PointLabels;
					}
					return base.Chart.AllSeries.PointLabels;
				}
				return base.Chart.AllSeries.PointLabels;
			}
		}
		/// <summary>
		/// Copies the chart's label settings into the controls; callers must have detached the
		/// change handlers first, or each assignment would write back to the chart.
		/// </summary>
		private void LoadLabels()
		{
			// SelectedLabels runs its lookup again on each of the reads below, and each read
			// resolves to the same labels.
			this.m_showPointLabels.Checked = this.SelectedLabels.Visible;
			this.m_showBackground.Enabled = this.SelectedLabels.Visible;
			this.m_showBorder.Enabled = this.SelectedLabels.Visible;
			this.m_preventCollisions.Enabled = this.SelectedLabels.Visible;
			// The font picker also needs the chart to allow font changes; the other controls
			// depend only on Visible.
			this.m_fontPicker.Enabled = (this.SelectedLabels.Visible && base.Chart.IsChangeAllowed(AllowChanges.Fonts));
			this.m_alignmentControl.Enabled = this.SelectedLabels.Visible;
			this.m_alignmentText.Enabled = this.SelectedLabels.Visible;
			this.m_labelAlignment.Enabled = this.SelectedLabels.Visible;
			// The picker's default colour is the chart's ambient colour for point labels, not the
			// stored TextColor.
			this.m_fontPicker.DefaultColor = ((IDisplayAmbient)base.Chart).GetElementColor(ElementColor.PointLabels);
			// The background stays shown if its picker is already enabled, even when the stored
			// colour is Empty; so a ticked box with no colour chosen yet is not cleared on reload.
			// Otherwise it counts as shown only when the colour is neither Empty nor Transparent.
			bool showBackground = (this.SelectedLabels.Visible && (this.m_pointLabelBackgroundColorpicker.Enabled || (this.SelectedLabels.BackColor != Color.Empty && this.SelectedLabels.BackColor != Color.Transparent)));
			this.m_pointLabelBackgroundColorpicker.Enabled = showBackground;
			this.m_showBackground.Checked = showBackground;
			// Same rule as the background. Example: labels visible, picker disabled, BorderColor
			// Transparent gives false, so the box is unticked and the picker stays disabled.
			bool showBorder = (this.SelectedLabels.Visible && (this.m_pointLabelBorderColorpicker.Enabled || (this.SelectedLabels.BorderColor != Color.Empty && this.SelectedLabels.BorderColor != Color.Transparent)));
			this.m_pointLabelBorderColorpicker.Enabled = showBorder;
			this.m_showBorder.Checked = showBorder;
			// Collision avoidance is read from AllSeries, not from the selected series, because
			// the organizer is shared by the whole chart.
			this.m_preventCollisions.Checked = base.Chart.AllSeries.PointLabelOrganizer.AutoArrange;
			// The colours are loaded even into disabled pickers, so an unticked box still shows
			// the stored colour, which may be Empty.
			this.m_pointLabelBackgroundColorpicker.SelectedColor = this.SelectedLabels.BackColor;
			this.m_pointLabelBorderColorpicker.SelectedColor = this.SelectedLabels.BorderColor;
			// A clone is handed to the picker so that edits in the picker never touch the Font
			// object the chart holds.
			this.m_fontPicker.SelectedFont = (Font)this.SelectedLabels.Font.Clone();
			this.m_fontPicker.SelectedColor = this.SelectedLabels.TextColor;
			this.m_alignmentControl.Alignment = this.SelectedLabels.Alignment;
			this.m_alignmentControl.LineAlignment = this.SelectedLabels.LineAlignment;
			// This replaces the "Alignment" text that LoadStrings put in this label, so the label
			// shows the current alignment once loaded.
			this.m_alignmentText.Text = this.m_alignmentControl.AlignmentString;
		}
		/// <summary>
		/// Each text is looked up by key in the ambient's string table; the alignment caption
		/// reuses the "Alignment" entry with a colon added.
		/// </summary>
		protected override void LoadStrings(IAmbient ambient)
		{
			this.m_commandsColor.Text = ((IStringAmbient)ambient).GetStringFromTable("PointLabelText");
			this.m_preventCollisions.Text = ((IStringAmbient)ambient).GetStringFromTable("PreventCollisions");
			this.m_alignmentText.Text = ((IStringAmbient)ambient).GetStringFromTable("Alignment");
			this.m_labelAlignment.Text = ((IStringAmbient)ambient).GetStringFromTable("Alignment") + ":";
			this.m_showBorder.Text = ((IStringAmbient)ambient).GetStringFromTable("PointLabelBorder");
			this.m_showPointLabels.Text = ((IStringAmbient)ambient).GetStringFromTable("ShowPointLabels");
			this.m_showBackground.Text = ((IStringAmbient)ambient).GetStringFromTable("PointLabelBackground");
		}
		public PointLabelsForm()
		{
			this.InitializeComponent();
		}
		/// <summary>
		/// Handlers are removed before loading and added back afterwards so that filling the
		/// controls does not fire OnControlChange; removing first also keeps repeated calls from
		/// subscribing twice.
		/// </summary>
		public override void LoadState(object state)
		{
			// Removing a delegate that is not subscribed does nothing, so this is harmless on the
			// first call.
			this.RemoveEventHandlers();
			// The base handles the new state before LoadLabels reads ObjectState through
			// SelectedLabels.
			base.LoadState(state);
			this.LoadLabels();
			this.AddEventHandlers();
		}
		/// <summary>
		/// Must name the same nine events as AddEventHandlers; a mismatch leaves a control firing
		/// during loads or subscribed twice.
		/// </summary>
		private void RemoveEventHandlers()
		{
			this.m_showPointLabels.CheckedChanged -= new EventHandler(this.OnControlChange);
			this.m_showBackground.CheckedChanged -= new EventHandler(this.OnControlChange);
			this.m_showBorder.CheckedChanged -= new EventHandler(this.OnControlChange);
			this.m_pointLabelBackgroundColorpicker.SelectedColorChanged -= new EventHandler(this.OnControlChange);
			this.m_pointLabelBorderColorpicker.SelectedColorChanged -= new EventHandler(this.OnControlChange);
			this.m_preventCollisions.CheckedChanged -= new EventHandler(this.OnControlChange);
			this.m_alignmentControl.ValueChanged -= new EventHandler(this.OnControlChange);
			this.m_fontPicker.SelectedColorChanged -= new EventHandler(this.OnControlChange);
			this.m_fontPicker.SelectedFontChanged -= new EventHandler(this.OnControlChange);
		}
		/// <summary>
		/// All nine events share one handler, which reads every control, so it makes no difference
		/// which event fired.
		/// </summary>
		private void AddEventHandlers()
		{
			this.m_showPointLabels.CheckedChanged += new EventHandler(this.OnControlChange);
			this.m_showBackground.CheckedChanged += new EventHandler(this.OnControlChange);
			this.m_showBorder.CheckedChanged += new EventHandler(this.OnControlChange);
			this.m_pointLabelBackgroundColorpicker.SelectedColorChanged += new EventHandler(this.OnControlChange);
			this.m_pointLabelBorderColorpicker.SelectedColorChanged += new EventHandler(this.OnControlChange);
			this.m_preventCollisions.CheckedChanged += new EventHandler(this.OnControlChange);
			this.m_alignmentControl.ValueChanged += new EventHandler(this.OnControlChange);
			this.m_fontPicker.SelectedColorChanged += new EventHandler(this.OnControlChange);
			this.m_fontPicker.SelectedFontChanged += new EventHandler(this.OnControlChange);
		}
		/// <summary>
		/// Handlers are detached for the whole method because LoadLabels rewrites the controls,
		/// which would otherwise re-enter this method.
		/// </summary>
		private void OnControlChange(object sender, EventArgs e)
		{
			this.RemoveEventHandlers();
			Color backColor;
			if (this.m_showBackground.Checked)
			{
				backColor = this.m_pointLabelBackgroundColorpicker.SelectedColor;
			}
			else
			{
				// An unticked box sends Color.Empty, which LoadLabels then reads as no background.
				backColor = Color.Empty;
			}
			Color borderColor;
			if (this.m_showBorder.Checked)
			{
				borderColor = this.m_pointLabelBorderColorpicker.SelectedColor;
			}
			else
			{
				borderColor = Color.Empty;
			}
			// The pickers are enabled before LoadLabels runs, because LoadLabels keeps a box
			// ticked while its picker is enabled.
			this.m_pointLabelBackgroundColorpicker.Enabled = this.m_showBackground.Checked;
			this.m_pointLabelBorderColorpicker.Enabled = this.m_showBorder.Checked;
			// Every setting is sent each time, even when only one control changed;
			// ApplyPointLabelSettings skips the ones already equal.
			ApplyPointLabelSettings(base.Chart, this.SelectedLabels, this.m_showPointLabels.Checked, this.m_fontPicker.SelectedFont, this.m_fontPicker.SelectedColor, backColor, borderColor, this.m_alignmentControl.Alignment, this.m_alignmentControl.LineAlignment, this.m_preventCollisions.Checked);
			// Example: unticking Show point labels sets Visible to false. The reload then untick
			// and disable the background and border boxes and their pickers, but the colours just
			// written stay on the labels.
			this.LoadLabels();
			this.AddEventHandlers();
		}
		/// <summary>
		/// Writes each property only when it differs, so unchanged values cause no property set on
		/// the chart. The organizer settings always go to AllSeries, whichever labels ls refers to.
		/// </summary>
		internal static void ApplyPointLabelSettings(Chart chart, PointLabelAttributes ls, bool visible, Font font, Color textCol, Color backgroundCol, Color borderCol, StringAlignment halign, StringAlignment valign, bool autoArrange)
		{
			// ls may be one series' labels or AllSeries' labels, as chosen by SelectedLabels.
			if (ls.Visible != visible)
			{
				ls.Visible = visible;
			}
			// Font.Equals compares by value, so a picker font equal to the stored one is not
			// written again.
			if (!ls.Font.Equals(font))
			{
				// The font is cloned so the chart never shares a Font instance with the picker.
				ls.Font = (Font)font.Clone();
			}
			if (ls.TextColor != textCol)
			{
				ls.TextColor = textCol;
			}
			if (ls.BackColor != backgroundCol)
			{
				ls.BackColor = backgroundCol;
			}
			if (ls.BorderColor != borderCol)
			{
				ls.BorderColor = borderCol;
			}
			if (ls.Alignment != halign)
			{
				ls.Alignment = halign;
			}
			if (ls.LineAlignment != valign)
			{
				ls.LineAlignment = valign;
			}
			// One checkbox drives both Enabled and AutoArrange, so both end up equal to
			// autoArrange.
			if (chart.AllSeries.PointLabelOrganizer.Enabled != autoArrange)
			{
				// Enabled and AutoArrange are compared separately, so a chart where only one of
				// them differs still has both set.
				chart.AllSeries.PointLabelOrganizer.Enabled = autoArrange;
			}
			if (chart.AllSeries.PointLabelOrganizer.AutoArrange != autoArrange)
			{
				chart.AllSeries.PointLabelOrganizer.AutoArrange = autoArrange;
			}
		}
		public override Size DefaultSize
		{
			get
			{
				// Matches the size set in InitializeComponent.
				return new Size(270, 295);
			}
		}
		/// <summary>
		/// With disposing false, as when called from a finalizer, only the base runs and the
		/// container is left alone.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// Controls sit at fixed pixel positions within the 270 by 295 panel. Both colour pickers
		/// start disabled, so on the first load a box is ticked only when its stored colour is
		/// neither Empty nor Transparent. Each SetChildIndex call moves its control to index 0, so
		/// the alignment selector ends at the front of the z-order.
		/// </summary>
		private void InitializeComponent()
		{
			this.separator3 = new System.Windows.Forms.Label();
			this.m_commandsColor = new System.Windows.Forms.Label();
			this.m_separator4 = new System.Windows.Forms.Label();
			this.m_preventCollisions = new System.Windows.Forms.CheckBox();
			this.m_alignmentText = new System.Windows.Forms.Label();
			this.m_labelAlignment = new System.Windows.Forms.Label();
			this.m_showBorder = new System.Windows.Forms.CheckBox();
			this.m_showBackground = new System.Windows.Forms.CheckBox();
			this.separator2 = new System.Windows.Forms.Label();
			this.separator1 = new System.Windows.Forms.Label();
			this.m_showPointLabels = new System.Windows.Forms.CheckBox();
			this.m_pointLabelBorderColorpicker = new ChartFX.WinForms.Internal.UI.ColorPickerButton();
			this.m_pointLabelBackgroundColorpicker = new ChartFX.WinForms.Internal.UI.ColorPickerButton();
			this.m_fontPicker = new ChartFX.WinForms.Internal.UI.FontPicker();
			this.m_alignmentControl = new ChartFX.WinForms.Internal.UI.LabelAlignSelector();
			base.SuspendLayout();
			this.separator3.BackColor = System.Drawing.SystemColors.ControlDark;
			this.separator3.Location = new System.Drawing.Point(2, 183);
			this.separator3.Margin = new Padding(3, 1, 3, 3);
			this.separator3.Name = "label2";
			this.separator3.Size = new System.Drawing.Size(266, 1);
			this.separator3.TabIndex = 21;
			this.m_commandsColor.AutoSize = true;
			this.m_commandsColor.BackColor = System.Drawing.Color.Transparent;
			this.m_commandsColor.Location = new System.Drawing.Point(5, 38);
			this.m_commandsColor.Name = "m_commandsColor";
			this.m_commandsColor.Size = new System.Drawing.Size(84, 13);
			this.m_commandsColor.TabIndex = 17;
			this.m_separator4.BackColor = System.Drawing.SystemColors.ControlDark;
			this.m_separator4.Location = new System.Drawing.Point(2, 125);
			this.m_separator4.Name = "separator4";
			this.m_separator4.Size = new System.Drawing.Size(266, 1);
			this.m_separator4.TabIndex = 18;
			this.m_preventCollisions.AutoSize = true;
			this.m_preventCollisions.BackColor = System.Drawing.Color.Transparent;
			this.m_preventCollisions.Location = new System.Drawing.Point(12, 270);
			this.m_preventCollisions.Name = "m_preventCollisions";
			this.m_preventCollisions.Size = new System.Drawing.Size(109, 17);
			this.m_preventCollisions.TabIndex = 25;
			this.m_preventCollisions.UseVisualStyleBackColor = false;
			this.m_alignmentText.AutoSize = true;
			this.m_alignmentText.BackColor = System.Drawing.Color.Transparent;
			this.m_alignmentText.Location = new System.Drawing.Point(71, 191);
			this.m_alignmentText.Margin = new Padding(0,3,3,3);
			this.m_alignmentText.Name = "m_alignmentText";
			this.m_alignmentText.Size = new System.Drawing.Size(52, 13);
			this.m_alignmentText.TabIndex = 23;
			this.m_labelAlignment.AutoSize = true;
			this.m_labelAlignment.BackColor = System.Drawing.Color.Transparent;
			this.m_labelAlignment.Location = new System.Drawing.Point(12, 191);
			this.m_labelAlignment.Margin = new Padding(3,3,1,3);
			this.m_labelAlignment.Name = "m_labelAlignment";
			this.m_labelAlignment.Size = new System.Drawing.Size(56, 13);
			this.m_labelAlignment.TabIndex = 22;
			this.m_showBorder.AutoSize = true;
			this.m_showBorder.BackColor = System.Drawing.Color.Transparent;
			this.m_showBorder.Location = new System.Drawing.Point(12, 158);
			this.m_showBorder.Name = "m_showBorder";
			this.m_showBorder.Size = new System.Drawing.Size(113, 17);
			this.m_showBorder.TabIndex = 20;
			this.m_showBorder.UseVisualStyleBackColor = false;
			this.m_showBackground.AutoSize = true;
			this.m_showBackground.BackColor = System.Drawing.Color.Transparent;
			this.m_showBackground.Location = new System.Drawing.Point(12, 134);
			this.m_showBackground.Name = "m_showBackground";
			this.m_showBackground.Size = new System.Drawing.Size(140, 17);
			this.m_showBackground.TabIndex = 19;
			this.m_showBackground.UseVisualStyleBackColor = false;
			this.separator2.BackColor = System.Drawing.SystemColors.ControlDark;
			this.separator2.Location = new System.Drawing.Point(3, 261);
			this.separator2.Name = "separator2";
			this.separator2.Size = new System.Drawing.Size(266, 1);
			this.separator2.TabIndex = 24;
			this.separator1.BackColor = System.Drawing.SystemColors.ControlDark;
			this.separator1.Location = new System.Drawing.Point(2, 30);
			this.separator1.Name = "separator1";
			this.separator1.Size = new System.Drawing.Size(266, 1);
			this.separator1.TabIndex = 16;
			this.m_showPointLabels.AutoSize = true;
			this.m_showPointLabels.BackColor = System.Drawing.Color.Transparent;
			this.m_showPointLabels.Location = new System.Drawing.Point(5, 7);
			this.m_showPointLabels.Name = "m_showPointLabels";
			this.m_showPointLabels.Size = new System.Drawing.Size(114, 17);
			this.m_showPointLabels.TabIndex = 15;
			this.m_showPointLabels.UseVisualStyleBackColor = false;
			this.m_pointLabelBorderColorpicker.AlwaysPaintBorderAndArrow = true;
			this.m_pointLabelBorderColorpicker.BackColor = System.Drawing.SystemColors.Control;
			this.m_pointLabelBorderColorpicker.DefaultColor = System.Drawing.Color.Empty;
			this.m_pointLabelBorderColorpicker.Enabled = false;
			this.m_pointLabelBorderColorpicker.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(180, 180, 180);
			this.m_pointLabelBorderColorpicker.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(203, 217, 240);
			this.m_pointLabelBorderColorpicker.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(203, 217, 240);
			this.m_pointLabelBorderColorpicker.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.Control;
			this.m_pointLabelBorderColorpicker.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.m_pointLabelBorderColorpicker.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f);
			this.m_pointLabelBorderColorpicker.Location = new System.Drawing.Point(200, 154);
			this.m_pointLabelBorderColorpicker.Name = "m_pointLabelBorderColorpicker";
			this.m_pointLabelBorderColorpicker.Palette = null;
			this.m_pointLabelBorderColorpicker.SelectedColor = System.Drawing.Color.Empty;
			this.m_pointLabelBorderColorpicker.Size = new System.Drawing.Size(60, 23);
			this.m_pointLabelBorderColorpicker.TabIndex = 28;
			this.m_pointLabelBorderColorpicker.UseVisualStyleBackColor = false;
			this.m_pointLabelBackgroundColorpicker.AlwaysPaintBorderAndArrow = true;
			this.m_pointLabelBackgroundColorpicker.BackColor = System.Drawing.SystemColors.Control;
			this.m_pointLabelBackgroundColorpicker.DefaultColor = System.Drawing.Color.Empty;
			this.m_pointLabelBackgroundColorpicker.Enabled = false;
			this.m_pointLabelBackgroundColorpicker.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(180, 180, 180);
			this.m_pointLabelBackgroundColorpicker.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(203, 217, 240);
			this.m_pointLabelBackgroundColorpicker.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(203, 217, 240);
			this.m_pointLabelBackgroundColorpicker.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.Control;
			this.m_pointLabelBackgroundColorpicker.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.m_pointLabelBackgroundColorpicker.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f);
			this.m_pointLabelBackgroundColorpicker.Location = new System.Drawing.Point(200, 130);
			this.m_pointLabelBackgroundColorpicker.Name = "m_pointLabelBackgroundColorpicker";
			this.m_pointLabelBackgroundColorpicker.Palette = null;
			this.m_pointLabelBackgroundColorpicker.SelectedColor = System.Drawing.Color.Empty;
			this.m_pointLabelBackgroundColorpicker.Size = new System.Drawing.Size(60, 23);
			this.m_pointLabelBackgroundColorpicker.TabIndex = 27;
			this.m_pointLabelBackgroundColorpicker.UseVisualStyleBackColor = false;
			this.m_fontPicker.BackColor = System.Drawing.Color.Transparent;
			this.m_fontPicker.DisplayCompact = false;
			this.m_fontPicker.Location = new System.Drawing.Point(11, 57);
			this.m_fontPicker.Name = "m_fontPicker";
			this.m_fontPicker.ShowGradientBackground = false;
			this.m_fontPicker.Size = new System.Drawing.Size(252, 56);
			this.m_fontPicker.TabIndex = 26;
			this.m_alignmentControl.BackColor = System.Drawing.Color.Transparent;
			this.m_alignmentControl.Location = new System.Drawing.Point(198, 189);
			this.m_alignmentControl.Name = "m_alignmentControl";
			this.m_alignmentControl.Size = new System.Drawing.Size(62, 67);
			this.m_alignmentControl.TabIndex = 29;
			this.m_alignmentControl.Text = "labelAlignSelector1";
			base.Controls.Add(this.m_alignmentControl);
			base.Controls.Add(this.m_pointLabelBorderColorpicker);
			base.Controls.Add(this.m_pointLabelBackgroundColorpicker);
			base.Controls.Add(this.m_fontPicker);
			base.Controls.Add(this.separator3);
			base.Controls.Add(this.m_commandsColor);
			base.Controls.Add(this.m_separator4);
			base.Controls.Add(this.m_preventCollisions);
			base.Controls.Add(this.m_alignmentText);
			base.Controls.Add(this.m_labelAlignment);
			base.Controls.Add(this.m_showBorder);
			base.Controls.Add(this.m_showBackground);
			base.Controls.Add(this.separator2);
			base.Controls.Add(this.separator1);
			base.Controls.Add(this.m_showPointLabels);
			base.Name = "PointLabelsForm";
			base.Size = new System.Drawing.Size(270, 295);
			base.Controls.SetChildIndex(this.m_showPointLabels, 0);
			base.Controls.SetChildIndex(this.separator1, 0);
			base.Controls.SetChildIndex(this.separator2, 0);
			base.Controls.SetChildIndex(this.m_showBackground, 0);
			base.Controls.SetChildIndex(this.m_showBorder, 0);
			base.Controls.SetChildIndex(this.m_labelAlignment, 0);
			base.Controls.SetChildIndex(this.m_alignmentText, 0);
			base.Controls.SetChildIndex(this.m_preventCollisions, 0);
			base.Controls.SetChildIndex(this.m_separator4, 0);
			base.Controls.SetChildIndex(this.m_commandsColor, 0);
			base.Controls.SetChildIndex(this.separator3, 0);
			base.Controls.SetChildIndex(this.m_fontPicker, 0);
			base.Controls.SetChildIndex(this.m_pointLabelBackgroundColorpicker, 0);
			base.Controls.SetChildIndex(this.m_pointLabelBorderColorpicker, 0);
			base.Controls.SetChildIndex(this.m_alignmentControl, 0);
			base.ResumeLayout(false);
			base.PerformLayout();
		}
	}
}
