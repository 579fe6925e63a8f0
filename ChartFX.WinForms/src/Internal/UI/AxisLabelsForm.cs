/*
 * Edits an axis's label font, text color and label angle from a drop-down panel and writes each
 * edit to the axis right away. LoadState stores the state and fills the controls from the axis,
 * and only then attaches the change handlers. After that, every font, color or rotation change
 * goes through OnSettingsChanged to ApplyLabelSettings.
 */
namespace ChartFX.WinForms.Internal.UI
{
    using ChartFX.WinForms;
    using ChartFX.WinForms.Adornments;
    using SysaVo.WinForms.Internal;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Drop-down panel that edits the labels of the axis behind the AxisScale in ObjectState and applies
    /// each change at once.
    /// </summary>
    internal class AxisLabelsForm : DropDownMenuForm
    {
        private IContainer components;
        private Label rotationLabel;
        private TextRotationButton rotationButton;
        private FontPicker fontPicker;

        /// <summary>
        /// The cast runs on every read, so it always follows whatever state LoadState last stored,
        /// and it throws InvalidCastException if ObjectState is not an AxisScale.
        /// </summary>
        private Axis CurrentAxis => 
            ((AxisScale) this.ObjectState).Axis;

        private void LoadSettings()
        {
            // The picker is disabled when the chart does not allow font changes, but it still
            // shows the axis's current font and color.
            this.fontPicker.Enabled = this.Chart.IsChangeAllowed(AllowChanges.Fonts);
            this.fontPicker.SelectedFont = this.CurrentAxis.Font;
            this.fontPicker.SelectedColor = this.CurrentAxis.TextColor;
            this.rotationButton.SelectedValue = this.CurrentAxis.LabelAngle;
        }

        protected override void LoadStrings(IAmbient ambient)
        {
            // The ambient must implement IStringAmbient or this cast throws; the rotation label is
            // the only control given localized text here.
            this.rotationLabel.Text = ((IStringAmbient) ambient).GetStringFromTable("Rotation");
        }

        /// <summary>
        /// Equals is called on font, so font must not be null; a null axis.Font simply counts as
        /// different and gets replaced.
        /// </summary>
        internal static void ApplyLabelSettings(Axis axis, Font font, Color color, short angle)
        {
            // Each property is assigned only when its value differs, so an unchanged font, color
            // or angle never triggers that property's setter.
            if (!font.Equals(axis.Font))
            {
                axis.Font = font;
            }
            // Color equality also compares name and known-color state, so a named color and an
            // unnamed color with the same ARGB value count as different and are assigned.
            if (axis.TextColor != color)
            {
                axis.TextColor = color;
            }
            if (axis.LabelAngle != angle)
            {
                axis.LabelAngle = angle;
            }
        }

        public AxisLabelsForm()
        {
        }

        public override void InitializeForm()
        {
            this.InitializeComponent();
        }

        private void OnSettingsChanged(object sender, EventArgs e)
        {
            short labelAngle;
            // An empty selection (null) keeps the axis's current angle; a non-null value is cast
            // straight to short.
            if (this.rotationButton.SelectedValue != null)
            {
                labelAngle = (short) this.rotationButton.SelectedValue;
            }
            else
            {
                labelAngle = this.CurrentAxis.LabelAngle;
            }
            // All three values are sent on every change, even when only one control changed; the
            // comparisons in ApplyLabelSettings skip the untouched ones.
            ApplyLabelSettings(this.CurrentAxis, this.fontPicker.SelectedFont, this.fontPicker.SelectedColor, labelAngle);
        }

        public override void LoadState(object state)
        {
            base.LoadState(state);
            // Settings are loaded before the handlers are attached, so filling the controls here
            // does not write the same values back to the axis.
            this.LoadSettings();
            this.SubscribeEvents();
        }

        protected void SubscribeEvents()
        {
            this.fontPicker.SelectedColorChanged += new EventHandler(this.OnSettingsChanged);
            this.fontPicker.SelectedFontChanged += new EventHandler(this.OnSettingsChanged);
            this.rotationButton.SelectedValueChanged += new EventHandler(this.OnSettingsChanged);
        }

        protected void UnsubscribeEvents()
        {
            // Removing a new delegate over the same instance method detaches the one added in
            // SubscribeEvents.
            this.fontPicker.SelectedColorChanged -= new EventHandler(this.OnSettingsChanged);
            this.fontPicker.SelectedFontChanged -= new EventHandler(this.OnSettingsChanged);
            this.rotationButton.SelectedValueChanged -= new EventHandler(this.OnSettingsChanged);
        }

        /// <summary>
        /// Matches the size set in InitializeComponent.
        /// </summary>
        public override System.Drawing.Size DefaultSize => 
            new System.Drawing.Size(0xcc, 0xe7);

        protected override void Dispose(bool disposing)
        {
            // Components are released only on explicit disposal; the base call then disposes the
            // child controls.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout stays suspended while controls are configured. Each SetChildIndex call moves its
        /// control to the front, so fontPicker, called last, ends frontmost, followed by
        /// rotationButton and then rotationLabel.
        /// </summary>
        private void InitializeComponent()
        {
            this.rotationLabel = new Label();
            this.rotationButton = new TextRotationButton();
            this.fontPicker = new FontPicker();
            base.SuspendLayout();
            this.rotationLabel.AutoSize = true;
            this.rotationLabel.Location = new System.Drawing.Point(9, 0x6b);
            this.rotationLabel.Name = "label3";
            this.rotationLabel.Size = new System.Drawing.Size(50, 13);
            this.rotationLabel.TabIndex = 8;
            this.rotationButton.BackColor = SystemColors.Control;
            this.rotationButton.ButtonImage = null;
            this.rotationButton.FlatAppearance.BorderColor = Color.FromArgb(180, 180, 180);
            this.rotationButton.FlatAppearance.CheckedBackColor = Color.FromArgb(0xcb, 0xd9, 240);
            this.rotationButton.FlatAppearance.MouseDownBackColor = Color.FromArgb(0xcb, 0xd9, 240);
            this.rotationButton.FlatAppearance.MouseOverBackColor = SystemColors.Control;
            this.rotationButton.FlatStyle = FlatStyle.Flat;
            this.rotationButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f);
            this.rotationButton.ItemsPerRow = 2;
            this.rotationButton.Location = new System.Drawing.Point(0x38, 0x66);
            this.rotationButton.Name = "m_fontAlignmentButton";
            this.rotationButton.RespectImageSize = true;
            this.rotationButton.SelectedIndex = -1;
            this.rotationButton.SelectedValue = null;
            this.rotationButton.Size = new System.Drawing.Size(0x23, 0x17);
            this.rotationButton.TabIndex = 0x11;
            this.rotationButton.UseVisualStyleBackColor = true;
            this.fontPicker.BackColor = Color.Transparent;
            this.fontPicker.DisplayCompact = true;
            this.fontPicker.Location = new System.Drawing.Point(9, 13);
            this.fontPicker.Name = "m_labelsFontPicker";
            this.fontPicker.ShowGradientBackground = false;
            this.fontPicker.Size = new System.Drawing.Size(0xc0, 80);
            this.fontPicker.TabIndex = 0x12;
            base.Controls.Add(this.fontPicker);
            base.Controls.Add(this.rotationButton);
            base.Controls.Add(this.rotationLabel);
            base.Name = "AxisLabels";
            base.Size = new System.Drawing.Size(0xcc, 0xe7);
            base.Controls.SetChildIndex(this.rotationLabel, 0);
            base.Controls.SetChildIndex(this.rotationButton, 0);
            base.Controls.SetChildIndex(this.fontPicker, 0);
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
