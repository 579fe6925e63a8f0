/*
 * A panel showing a 16-pixel icon, an optional bold title and a wrapping text label. IconKind
 * picks the icon and sometimes the background, Title moves the text beside or under the icon, and
 * Text can grow the height. Construction, resizing and title changes all call UpdateLabel to
 * recompute how wide the text may wrap. OnPaint reads the stored kind to decide whether to draw a
 * frame.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ChartFX.WinForms.Internal.UI
{
    [ToolboxItem(false)]
    internal class InfoLabel : UserControl
    {
        private IContainer components;
        private Label label1;
        private PictureBox _labelIcon;
        /// <summary>
        /// Current kind, read by OnPaint to decide whether to draw the frame.
        /// </summary>
        private ListPart _m_infoLabelType;
        private Label _labelTitle;

        public InfoLabel()
        {
            this.InitializeComponent();

            // Runs after InitializeComponent because the setter writes to _labelIcon, which is
            // null until then.
            IconKind = ListPart.Header;

            // The bold title font is derived from whatever Font the control has at construction.
            _labelTitle.Font = new Font(Font, FontStyle.Bold);
            
            UpdateLabel();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Called after the base resize so UpdateLabel sees the new Size.
            UpdateLabel();
        }

        void UpdateLabel()
        {
            // Caps the text width so it wraps inside the control with a 4-pixel margin; with
            // AutoSize the height is capped only at 1000.
            label1.MaximumSize = new Size(
                Size.Width - label1.Left - 4, 
                AutoSize ? 1000 : Size.Height - label1.Top - 4);
        }

        /// <summary>
        /// Choosing a kind sets the icon; Header and Help also set the background, the others leave
        /// it unchanged.
        /// </summary>
        public ListPart IconKind
        {
            get
            {
                return _m_infoLabelType;
            }
            set
            {
                _m_infoLabelType = value;
                // A value matching none of the four cases changes neither the icon nor the
                // background.
                switch (_m_infoLabelType)
                {
                    case ListPart.Header:
                        _labelIcon.Image = IconStrip.GetIcon1();
                        Color foreColor = BorderColors.WithAlpha(SystemColors.ControlDark, 96);
                        // All three channels come from the ControlDark colour.
                        this.BackColor = Color.FromArgb(foreColor.R, foreColor.G, foreColor.B);
                        break;

                    case ListPart.Body:
                        _labelIcon.Image = IconStrip.GetIcon4();
                        break;

                    case ListPart.Scroll:
                        _labelIcon.Image = IconStrip.GetIcon5();
                        break;

                    case ListPart.Help:
                        _labelIcon.Image = IconStrip.GetIcon3();
                        this.BackColor = Color.Transparent;
                        break;
                }
            }
        }

        public override string Text
        {
            get
            {
                return label1.Text;
            }
            set
            {
                label1.Text = value;
                // With AutoSize the control grows to fit the wrapped text plus 3 pixels below it.
                if (AutoSize) Height = label1.Bottom + 3;
            }
        }

        public string Title
        {
            get { return _labelTitle.Text; }
            set
            {
                _labelTitle.Text = value;
                // Without a title the text sits beside the icon; with one, the title takes that
                // place and the text moves under the icon.
                if (string.IsNullOrEmpty(value))
                {
                    // No title
                    label1.Left = _labelIcon.Right + 3;
                    label1.Top = _labelIcon.Top;
                }
                else
                {
                    // A title
                    label1.Left = _labelIcon.Left;
                    label1.Top = _labelIcon.Bottom + 3;
                }
                _labelTitle.Visible = !string.IsNullOrEmpty(value);
                // Must follow the move because the wrap width depends on label1.Left: at width
                // 220, no title gives 220-23-4 = 193, a title gives 220-4-4 = 212.
                UpdateLabel();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Help labels have a transparent background and get no frame; every other kind gets a
            // one-pixel border inside the client area.
            if (_m_infoLabelType != ListPart.Help)
            {
                Rectangle bounds = this.ClientRectangle;
                // One is taken off width and height because a one-pixel pen at the full size would
                // put the right and bottom edges outside the client area.
                e.Graphics.DrawRectangle(SystemPens.InactiveBorder, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Title and text start at the same spot, (26,4), beside the icon at (4,4); the title stays
        /// hidden until Title gets a non-empty value.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this._labelIcon = new System.Windows.Forms.PictureBox();
            this._labelTitle = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this._labelIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Location = new System.Drawing.Point(26, 4);
            this.label1.Name = "m_label";
            this.label1.Size = new System.Drawing.Size(0, 13);
            this.label1.TabIndex = 0;
            // 
            // _labelIcon
            // 
            this._labelIcon.BackColor = System.Drawing.Color.Transparent;
            this._labelIcon.Location = new System.Drawing.Point(4, 4);
            this._labelIcon.Name = "m_pictureBox";
            this._labelIcon.Size = new System.Drawing.Size(16, 16);
            this._labelIcon.TabIndex = 1;
            this._labelIcon.TabStop = false;
            // 
            // _labelTitle
            // 
            this._labelTitle.AutoSize = true;
            this._labelTitle.BackColor = System.Drawing.Color.Transparent;
            this._labelTitle.Location = new System.Drawing.Point(26, 4);
            this._labelTitle.Name = "m_labelTitle";
            this._labelTitle.Size = new System.Drawing.Size(0, 13);
            this._labelTitle.TabIndex = 2;
            this._labelTitle.Visible = false;
            // 
            // InfoLabel
            // 
            this.Controls.Add(this._labelTitle);
            this.Controls.Add(this._labelIcon);
            this.Controls.Add(this.label1);
            this.Name = "InfoLabel";
            this.Size = new System.Drawing.Size(220, 62);
            ((System.ComponentModel.ISupportInitialize)(this._labelIcon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
