/*
 * Paints a rectangle with an optional fill and border, with each corner optionally rounded, and
 * lays out one child shape inside it. Corner sizes come from CornerRadius and are clamped in
 * GetPath to a fraction of the shorter side. Until a corner radius has been given, or when corners
 * are disabled, the plain rectangle routines are used instead of a path. Paint draws the frame
 * when a graphics object is supplied, then places the child in the area left after stroke and
 * margins; with a null graphics it only performs the child layout. Measure adds the same stroke
 * and margin allowance to the child's size.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using SmoothFlags = SysaVo.WinForms.Internal.SmoothFlags;

namespace SysaVo.WinForms.Internal.Vector
{
    /// <summary>
    /// A shape that allows you to add a background and border to an element and round
    /// the element's corners.
    /// </summary>
    internal sealed class RoundedRectangleShape2 : Shape
    {
        /// <summary>
        /// Four independent corner sizes packed into a rectangle: X is top-left, Y top-right, Width
        /// bottom-right and Height bottom-left, each being the side of the square its arc is drawn
        /// in.
        /// </summary>
        RectangleF m_cornerRadius;
        /// <summary>
        /// Set once a corner radius is parsed or assigned; until then Paint and GetPath treat the
        /// shape as a sharp rectangle.
        /// </summary>
        bool m_cornerCustom;
        Shape m_content;
        /// <summary>
        /// Upper limit for every corner size as a fraction of the shorter side, 0.2 by default.
        /// </summary>
        float m_cornerPercent;
        /// <summary>
        /// Set only through SetValue in this class; when true it overrides any custom radius and
        /// forces square corners.
        /// </summary>
        bool m_cornerDisable;

        public RoundedRectangleShape2() : base(Flags.None)
        {
            m_cornerRadius = RectangleF.Empty;
            m_cornerPercent = 0.2F;
        }

        /// <summary>
        /// Translates the border-style names into the base class's Fill, Stroke and StrokeThickness
        /// properties; corner names are stored locally and anything else falls through to the base
        /// parser.
        /// </summary>
        public override bool ParseValue(string name, string value)
        {
            switch (name)
            {
                case "Background":
                    return base.ParseValue("Fill", value);
                case "BorderBrush":
                    return base.ParseValue("Stroke", value);
                case "BorderThickness":
                    return base.ParseValue("StrokeThickness", value);
                case "DashStyle":
                    return base.ParseValue("DashStyle", value);
                case "CR":
                case "CornerRadius":
                    m_cornerRadius = VectorUtils.ParseRectangleF(value);
                    m_cornerCustom = true;
                    return true;
                case "CornerPercent":
                case "CP":
                    m_cornerPercent = VectorUtils.ParseFloat(value);
                    return true;
            }

            return base.ParseValue(name, value);
        }
        /// <summary>
        /// Object-valued counterpart of ParseValue; the casts throw if a corner value has the wrong
        /// boxed type, so CornerPercent must be a float, not a double.
        /// </summary>
        public override bool SetValue(string property, object value)
        {
            switch (property)
            {
                case "Background":
                    return base.SetValue("Fill", value);
                case "BorderBrush":
                    return base.SetValue("Stroke", value);
                case "BorderThickness":
                    return base.SetValue("StrokeThickness", value);
                case "CornerRadius":
                case "CR":
                    m_cornerRadius = (RectangleF)value;
                    m_cornerCustom = true;
                    return true;
                case "CornerPercent":
                case "CP":
                    m_cornerPercent = (float)value;
                    return true;
                case "CornerDisable":
                case "CD":
                    m_cornerDisable = (bool)value;
                    return true;
            }

            return base.SetValue(property, value);
        }

        /// <summary>
        /// Holds a single child: each call replaces the previous content, and a non-Shape argument
        /// throws on the cast.
        /// </summary>
        public override bool AddChild(object child)
        {
            m_content = (Shape)child;
            return true;
        }

        public override void Paint(IGraphicsEx graphics, ref RectangleF bounds, Brush brush, Pen pen, ShapePaintInfo info)
        {
            var v_width = bounds.Width;
            var v_height = bounds.Height;
            // Empty or negative-size bounds paint nothing and also skip the child layout.
            if (v_width <= 0 || v_height <= 0)
                return;

            var v_l = bounds.X;
            var v_t = bounds.Y;

            if (graphics != null)
            {
                // Rounded corners need a path, which is built on each call and disposed right
                // after painting.
                if (m_cornerCustom && !m_cornerDisable)
                {
                    GraphicsPath v_path;
                    v_path = GetPath(graphics, ref bounds);
                    graphics.PaintPath(brush, pen, v_path);
                    v_path.Dispose();
                }
                else
                {
                    if (brush != null)
                    {
                        if (pen == null)
                        {
                            // Fill alone is drawn with smoothing switched off, and the caller's
                            // smoothing setting is restored afterward.
                            var v_smooth = graphics.Smooth;
                            graphics.Smooth = SmoothFlags.None;
                            graphics.PaintRectangle(brush, null, v_l, v_t, v_width, v_height);
                            graphics.Smooth = v_smooth;
                        }
                        else if (v_width > 1 && v_height > 1)
                        {
                            // With both a brush and a pen, the rectangle is painted only when both
                            // sides exceed one unit.
                            graphics.PaintRectangle(brush, pen, v_l, v_t, v_width, v_height);
                        }
                    }
                    if (pen != null)
                    {
                        if (v_height == 0)
                        {
                            graphics.DrawLine(pen, v_l, v_t, v_l + v_width, v_t);
                        }
                        else if (v_width == 0)
                        {
                            graphics.DrawLine(pen, v_l, v_t, v_l, v_t + v_height);
                        }
                        else if (brush == null)
                        {
                            // Outline only, since the brush-plus-pen case was already handled
                            // above.
                            graphics.PaintRectangle(null, pen, v_l, v_t, v_width, v_height);
                        }
                    }
                }
            }

            if (m_content != null)
            {
                RectangleF v_bounds = bounds;

                var v_strokeThickness = m_strokeThickness;
                // During a layout pass with no stroke, one unit per side is still reserved,
                // matching the two units Measure adds.
                if (graphics == null && v_strokeThickness == 0)
                {
                    v_strokeThickness = 1;
                }
                // Shrinks by the stroke thickness on every side, so a 100x50 box at the origin
                // with stroke 2 leaves 96x46 starting at (2,2).
                v_bounds.Inflate(-v_strokeThickness, -v_strokeThickness);

                v_bounds = VectorUtils.ApplyMargin(v_bounds, m_content.Margin);

                // Percentage sizes resolve against the inner area left after stroke and margin.
                var v_contentSize = m_content.m_size.ResolveSize(v_bounds);
                var v_vAlign = m_content.VerticalAlignment;

                // Only Center and Right move the X position; any other alignment keeps the left
                // edge. Continuing the example, a child 40 wide and centred gets X = 2 + (96 - 40)
                // / 2 = 30.
                switch (m_content.HorizontalAlignment)
                {
                    case HorizontalAlignment.Center:
                        v_bounds.X += (v_bounds.Width - v_contentSize.Width) / 2;
                        break;
                    case HorizontalAlignment.Right:
                        v_bounds.X = v_bounds.Right - v_contentSize.Width;
                        break;
                }

                switch (v_vAlign)
                {
                    case VerticalAlignment.Center:
                        v_bounds.Y += (v_bounds.Height - v_contentSize.Height) / 2;
                        break;
                    case VerticalAlignment.Bottom:
                        v_bounds.Y = v_bounds.Bottom - v_contentSize.Height;
                        break;
                }

                v_bounds.Width = v_contentSize.Width;
                v_bounds.Height = v_contentSize.Height;

                // The child receives the outer bounds plus its computed target rectangle, at a
                // factor of 1.
                m_content.Draw(graphics, ref bounds, ref v_bounds, 1f, info);
            }
        }
        /// <summary>
        /// Returns a new path that the caller must dispose; without custom corners, or with them
        /// disabled, it is just the rectangle.
        /// </summary>
        public override GraphicsPath GetPath(IGraphicsEx graphics, ref RectangleF bounds)
        {
            float l = bounds.X;
            float t = bounds.Y;
            float width = bounds.Width;
            float height = bounds.Height;
            var v_path = new GraphicsPath();

            if (!m_cornerCustom || m_cornerDisable)
            {
                v_path.AddRectangle(bounds);
                return v_path;
            }

            RectangleF cr = m_cornerRadius;
            // Caps every corner at the percentage of the shorter side: for 100x50 at 0.2 the cap
            // is 10, so a radius of 16 becomes 10.
            float v_max = Math.Min(width * m_cornerPercent, height * m_cornerPercent);
            if (cr.X > v_max)
                cr.X = v_max;
            if (cr.Y > v_max)
                cr.Y = v_max;
            if (cr.Width > v_max)
                cr.Width = v_max;
            if (cr.Height > v_max)
                cr.Height = v_max;

            // The outline runs clockwise from the top-left corner; a zero corner skips its arc, so
            // the adjoining edges meet at the sharp corner point.
            float r = l + width;
            float b = t + height;
            var v_corner = new RectangleF(l, t, cr.X, cr.X);

            float crX = r - cr.Y;
            float crW = b - cr.Width;
            if (cr.X != 0)
            {
                v_path.AddArc(v_corner, 180, 90);
            }
            v_path.AddLine(l + cr.X, t, crX, t);

            if (cr.Y != 0)
            {
                v_corner.X = crX;
                v_corner.Size = new SizeF(cr.Y, cr.Y);
                v_path.AddArc(v_corner, 270, 90);
            }
            v_path.AddLine(r, t + cr.Y, r, crW);
            // Set whether or not the bottom-right arc is drawn, because the bottom edge starts
            // from this X.
            v_corner.X = r - cr.Width;

            if (cr.Width != 0)
            {
                v_corner.Y = crW;
                v_corner.Size = new SizeF(cr.Width, cr.Width);
                v_path.AddArc(v_corner, 0, 90);
            }
            v_path.AddLine(v_corner.X, b, l + cr.Height, b);

            if (cr.Height != 0)
            {
                v_corner.X = l;
                v_corner.Y = b - cr.Height;
                v_corner.Size = new SizeF(cr.Height, cr.Height);
                v_path.AddArc(v_corner, 90, 90);
            }

            // Closing the figure draws the left edge back to the start of the outline.
            v_path.CloseFigure();

            return v_path;
        }

        public override SizeF Measure(IGraphicsEx graphics, SizeF available)
        {
            // Without a child, only the stroke and margins are counted.
            var v_size = m_content != null ? m_content.Measure(graphics, available) : SizeF.Empty;
            // A zero stroke still counts two units, one per side, as reserved by Paint's layout
            // pass.
            float v_stroke = m_strokeThickness * 2;
            if (v_stroke == 0)
            {
                v_stroke = 2;
            }

            // The margins' Width and Height are added as the right and bottom amounts alongside
            // Left and Top.
            v_size.Width += v_stroke + m_margins.Left + m_margins.Width;
            v_size.Height += v_stroke + m_margins.Top + m_margins.Height;

            return v_size;
        }

        /// <summary>
        /// Disposes the child together with this shape.
        /// </summary>
        public override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (m_content != null)
            {
                m_content.Dispose(disposing);
            }
        }

        /// <summary>
        /// Matches this shape's own name first, then searches only the child, returning null when
        /// there is no child.
        /// </summary>
        public override object FindChild(string name)
        {
            if (m_name == name)
            {
                return this;
            }
            if (m_content != null)
            {
                return m_content.FindChild(name);
            }

            return null;
        }
    }
}
