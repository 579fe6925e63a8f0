/*
 * Shows a colour on a drop-down button and lets the user pick another from a honeycomb of hexagon
 * markers. DrawInnerImage paints the face from SelectedColor, falling back to DefaultColor when
 * that is empty. Each FillPanel builds a new HexagonPanel from the markers HexagonMarker builds
 * for Palette and DefaultColor. A release over a marker stores its colour and raises ColorPicked;
 * the button then sets SelectedColor, which raises SelectedColorChanged only when the colour
 * differs, and closes the panel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using SysaVo.WinForms.Internal;
using SysaVo.WinForms.Internal.UI;

namespace ChartFX.WinForms.Internal.UI
{
    /// <summary>
    /// A drop-down button showing a colour. Its panel is the honeycomb of standard colours, the
    /// default colour, transparent and the series colours of Palette (HexagonMarker); choosing one
    /// sets SelectedColor.
    /// </summary>
    [ToolboxItem(false)]
    public class ColorPickerButton : DropdownButton
    {
        private Color selectedColor;
        private Color defaultColor;
        private string palette;

        public event EventHandler SelectedColorChanged;

        public Color SelectedColor
        {
            get { return selectedColor; }
            set
            {
                // Setting the same colour again does nothing: no repaint and no
                // SelectedColorChanged.
                if (selectedColor == value)
                    return;

                selectedColor = value;
                Invalidate();

                if (SelectedColorChanged != null)
                    SelectedColorChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The colour of the large swatch (the "automatic" colour).
        /// </summary>
        public Color DefaultColor
        {
            get { return defaultColor; }
            set { defaultColor = value; }
        }

        /// <summary>
        /// Name of the chart palette whose series colours the panel offers.
        /// </summary>
        public string Palette
        {
            get { return palette; }
            set { palette = value; }
        }

        protected override void DrawInnerImage(Graphics g, Rectangle drawingRect, Rectangle clipRectangle)
        {
            // Color.Empty stands for "not chosen", so the face shows DefaultColor.
            Color color = selectedColor.IsEmpty ? defaultColor : selectedColor;

            // A colour with alpha 0 would not show up, so it is drawn as a red hatch to mark it as
            // transparent.
            if (color.A == 0)
            {
                using (Brush hatch = new HatchBrush(HatchStyle.BackwardDiagonal, Color.Red, Color.White))
                    g.FillRectangle(hatch, drawingRect);
            }
            else
            {
                using (Brush brush = new SolidBrush(color))
                    g.FillRectangle(brush, drawingRect);
            }

            g.DrawRectangle(Enabled ? SystemPens.ControlDark : SystemPens.GrayText, drawingRect);
        }

        protected override void FillPanel()
        {
            // The panel is rebuilt on every fill, so changes to Palette or DefaultColor appear the
            // next time it opens.
            HexagonPanel panel = new HexagonPanel(HexagonMarker.BuildLegendMarkers(true, palette, defaultColor));

            panel.ColorPicked += delegate(object sender, EventArgs e)
            {
                SelectedColor = panel.PickedColor;
                Panel.Close();
            };

            // Earlier content is removed before the new panel goes in, and the drop-down is sized
            // to fit it exactly.
            Panel.Controls.Clear();
            Panel.Controls.Add(panel);
            Panel.ClientSize = panel.Size;
        }

        /// <summary>
        /// Paints the markers and reports the one clicked.
        /// </summary>
        private sealed class HexagonPanel : Control
        {
            private readonly List<HexagonMarker> markers;
            private HexagonMarker hover;
            private Color picked;

            public event EventHandler ColorPicked;

            public HexagonPanel(List<HexagonMarker> markers)
            {
                this.markers = markers;

                SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);

                // The size comes from the largest vertex coordinates plus a 4-pixel margin; the
                // panel's origin is always 0, 0.
                int right = 0;
                int bottom = 0;

                foreach (HexagonMarker marker in markers)
                {
                    foreach (Point p in marker.GetVertices())
                    {
                        right = Math.Max(right, p.X);
                        bottom = Math.Max(bottom, p.Y);
                    }
                }

                Size = new Size(right + 4, bottom + 4);
            }

            public Color PickedColor
            {
                get { return picked; }
            }

            private HexagonMarker MarkerAt(Point point)
            {
                foreach (HexagonMarker marker in markers)
                {
                    if (marker.ContainsPoint(point))
                        return marker;
                }

                return null;
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                // The wrapper is disposed in finally so it is released even if painting a marker
                // throws.
                IGraphicsEx gx = new GraphicsEx(e.Graphics, false);

                try
                {
                    HexagonMarker.PaintMarkers(gx, markers);

                    if (hover != null)
                    {
                        // The hovered hexagon gets a 2-pixel outline drawn over the markers.
                        using (Pen pen = new Pen(MenuColors.MenuBorderHighlighted, 2))
                            e.Graphics.DrawPolygon(pen, hover.GetVertices());
                    }
                }
                finally
                {
                    gx.Dispose();
                }
            }

            protected override void OnMouseMove(MouseEventArgs e)
            {
                HexagonMarker marker = MarkerAt(e.Location);

                // The panel is repainted only when the hovered marker changes, not on every mouse
                // move.
                if (marker != hover)
                {
                    hover = marker;
                    Invalidate();
                }

                base.OnMouseMove(e);
            }

            protected override void OnMouseUp(MouseEventArgs e)
            {
                HexagonMarker marker = MarkerAt(e.Location);

                // A release outside every marker, or with no listener, leaves the picked colour as
                // it was.
                if (marker != null && ColorPicked != null)
                {
                    // The colour is stored before the event so the handler can read PickedColor.
                    picked = marker.GetColor();
                    ColorPicked(this, EventArgs.Empty);
                }

                base.OnMouseUp(e);
            }
        }
    }
}
