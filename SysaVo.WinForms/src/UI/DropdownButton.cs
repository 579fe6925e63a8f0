using System;
using System.Drawing;
using System.Windows.Forms;

namespace SysaVo.WinForms.Internal.UI
{
    /// <summary>
    /// A base class for buttons that opens a drop-down menu with panel.
    /// </summary>
    public abstract class DropdownButton : Button
    {
        /// <summary>
        /// _forced keeps the hover look while the drop-down is open, so leaving the button with the
        /// mouse does not clear it until the panel closes.
        /// </summary>
        bool _forced, _hover;

        Color _borderColor;
        DropDownForm _panel;
        FormClosedEventHandler _onFormClosed;
        bool _paintArrow, _autoBorder;

        /// <summary>
        /// Gets the interal panel that is being displayed when the button is pressed
        /// </summary>
        protected DropDownForm Panel { get { return _panel; } }

        /// <summary>
        /// Gets or sets a value that indicates wether the arrow should be painted.
        /// </summary>
        protected bool PaintArrow
        {
            get { return _paintArrow; }
            set { _paintArrow = value; }
        }

        /// <summary>
        /// Returns an instance of <see cref="DropdownButton"/>
        /// </summary>
        public DropdownButton()
        {
            // Basic stuff
            Text = string.Empty;

            // Apply some styles
            ControlStyleUtils.ApplyButtonStyles(this, ButtonStyles.Standard);

            // Set width
            Width = 44;

            // Set up values
            PaintArrow = true;
            // Setting this after PaintArrow also sets the flat border size to 1, because the
            // property setter applies the border immediately.
            AlwaysPaintBorderAndArrow = true;
        }

        /// <summary>
        /// Paints the arrow indicating a drop-down.
        /// </summary>
        /// <param name="pevent"></param>
        protected override void OnPaint(PaintEventArgs pevent)
        {
            base.OnPaint(pevent);
            Graphics gr = pevent.Graphics;

            // Draw the arrow
            if (PaintArrow && (AlwaysPaintBorderAndArrow || _hover))
            {
                // The arrow is a small triangle anchored to the right edge, so it follows the
                // width; with the fixed height of 23 it sits near the vertical middle.
                Point[] pos = new Point[]
                {
                    new Point(this.Width - 11, 10),
                    new Point(this.Width - 5, 10),
                    new Point(this.Width - 9, 13),
                };

                // Fill the arrows
                if (this.Enabled)
                    gr.FillPolygon(SystemBrushes.ControlText, pos);
                else
                    gr.FillPolygon(SystemBrushes.GrayText, pos);

                // Draw the border
                if (_hover)
                    using (Pen p = new Pen(_borderColor))
                        gr.DrawRectangle(p, new Rectangle(this.Width - 13, 4, 9, 14));
            }

            // Draw the image
            DrawInnerImage(gr, new Rectangle(5, 4, this.Width - 23, 15), pevent.ClipRectangle);
        }

        /// <summary>
        /// Draws the inner part of the button.
        /// </summary>
        /// <param name="g"></param>
        /// <param name="drawingRect"></param>
        /// <param name="clipRectangle"></param>
        protected abstract void DrawInnerImage(Graphics g, Rectangle drawingRect, Rectangle clipRectangle);

        /// <summary>
        /// Sets the mouse hover state to true.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseEnter(EventArgs e)
        {
            // Set the new state
            _hover = true;

            // Draw the border
            _borderColor = ControlStyleUtils.BorderHoverColor;
            FlatAppearance.BorderSize = 1;

            // Invoke the base
            base.OnMouseEnter(e);
        }

        /// <summary>
        /// Sets the mouse hover state to false.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseLeave(EventArgs e)
        {
            // Reset the new state
            _hover = _forced;

            // Hide the border
            if (!AlwaysPaintBorderAndArrow)
                FlatAppearance.BorderSize = 0;

            // Invoke the base
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// Sets the position and size of the button.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="specified"></param>
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            // The requested height is ignored and the button is always 23 pixels tall, which the
            // fixed arrow and image coordinates in OnPaint depend on.
            base.SetBoundsCore(x, y, width, 23, specified);
        }

        /// <summary>
        /// Shows the drop down on click.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            // Marking the state as forced keeps the highlighted border drawn while the panel is
            // open, even after the mouse leaves.
            _forced = true;
            _hover = true;
            _borderColor = ControlStyleUtils.BorderHighlightColor;
            ControlStyleUtils.ApplyButtonStyles(this, ButtonStyles.Checked);

            // Locate the drop down
            var f = this.FindForm() as DropDownForm;

            // Clear the previous panel and its attached event
            if (_panel != null)
            {
                // The handler is removed before disposing so the old panel's close does not reset
                // the state of the newly opened one.
                this._panel.FormClosed -= OnFormClosed;
                this._panel.Dispose();
                this._panel = null;
            }

            // Create a new panel
            _panel = new DropDownForm();

            // Fill its contents
            FillPanel();

            // Do we have a drop down ?
            if (f != null)
                f.InnerForm = this._panel;

            // Reposition the panel
            this._panel.Location = this.PointToScreen(new Point(0, this.Height));

            // Attach an event
            this._panel.FormClosed += OnFormClosed;

            // Show it
            this._panel.Visible = true;
            // Focus is given to the panel so that losing focus elsewhere can close it and raise
            // FormClosed.
            this._panel.Focus();
        }

        /// <summary>
        /// Fills the contents of the drop-down menu.
        /// </summary>
        protected abstract void FillPanel();

        /// <summary>
        /// Gets or sets a value indicating wether the border and arrow are always drawn.
        /// </summary>
        public bool AlwaysPaintBorderAndArrow
        {
            get { return _autoBorder; }
            set
            {
                _autoBorder = value;
                // The border stays visible while hovered even when the always-on setting is turned
                // off.
                FlatAppearance.BorderSize = _hover || value ? 1 : 0;
            }
        }

        /// <summary>
        /// Gets reference to the on-form-closed event handler
        /// </summary>
        private FormClosedEventHandler OnFormClosed
        {
            get
            {
                // The delegate is created once and cached so the same instance can be both
                // attached and detached; a fresh delegate would not match on removal.
                if (this._onFormClosed == null)
                    this._onFormClosed = new FormClosedEventHandler(PanelFormClosed);

                return this._onFormClosed;
            }
        }

        /// <summary>
        /// Invoked when the form closes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void PanelFormClosed(object sender, FormClosedEventArgs e)
        {
            // Closing the panel clears both the forced and hover state and restores the standard
            // look opened by OnClick.
            _forced = false;
            _hover = false;
            _borderColor = ControlStyleUtils.BorderHoverColor;
            ControlStyleUtils.ApplyButtonStyles(this, ButtonStyles.Standard);

            // Hide the border
            if (!AlwaysPaintBorderAndArrow)
                FlatAppearance.BorderSize = 0;
        }
    }
}
