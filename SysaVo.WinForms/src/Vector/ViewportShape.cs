/*
 * Draws a single child shape scaled so that its view area fills the target rectangle. The view
 * area is the explicit ViewWidth and ViewHeight when a view width was parsed, otherwise the
 * child's own bounds, in either case enlarged by the child's margins. Draw builds a temporary
 * transform for the child and restores the previous one afterwards; with a null graphics only the
 * child layout runs.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace SysaVo.WinForms.Internal.Vector
{
    /// <summary>
    /// Scales the rendering of its content to fit the target bounds, using an optional view size.
    /// </summary>
    internal class ViewportShape : Shape
    {
        Shape m_data;
        /// <summary>
        /// A zero width means no explicit view; the height alone does not enable it.
        /// </summary>
        SizeF m_viewSize;

        public ViewportShape() : base(Flags.None) { }

        public override bool AddChild(object child)
        {
            m_data = (Shape)child;
            return true;
        }
        
        public override bool ParseValue(string name, string value)
        {
            switch (name)
            {
                case "VW":
                case "ViewWidth":
                    m_viewSize.Width = VectorUtils.ParseFloat(value);
                    return true;
                case "VH":
                case "ViewHeight":
                    m_viewSize.Height = VectorUtils.ParseFloat(value);
                    return true;
            }

            return base.ParseValue(name, value);
        }

        /// <summary>
        /// Names other than this shape's go to the child when one exists, with no fallback to the
        /// base lookup.
        /// </summary>
        public override object FindChild(string name)
        {
            if (m_name == name || m_data == null)
                return base.FindChild(name);
            return m_data.FindChild(name);
        }

        public override void Draw(IGraphicsEx graphics, ref RectangleF bounds, ref RectangleF target, float factor, ShapePaintInfo info)
        {
            if (m_data == null)
                return;

            RectangleF v_size;
            if (m_viewSize.Width != 0)
            {
                v_size = new RectangleF(0, 0, m_viewSize.Width, m_viewSize.Height);
            }
            else
            {
                v_size = m_data.Bounds(ref target);
            }

            var v_margin = m_data.m_margins;
            v_size.Width += v_margin.Left + v_margin.Width;
            v_size.Height += v_margin.Top + v_margin.Height;

            // Without graphics only the layout runs: the content is arranged in the view as when painted.
            if (graphics == null)
            {
                m_data.Draw(null, ref v_size, ref v_size, factor, info);
                return;
            }

            var v_previousTransformation = graphics.Transform;

            // The two axes scale independently, so the aspect ratio is not kept: a 100x50 view in
            // a 200x200 target gives scales of 2 and 4.
            var v_xScale = target.Width / v_size.Width;
            var v_yScale = target.Height / v_size.Height;

            // Appended, so the margin offset applies after the existing transform and after the
            // target offset and scale prepended below, in already scaled units.
            if (v_margin.Left != 0 || v_margin.Top != 0)
                graphics.TranslateTransform(v_margin.Left * v_xScale, v_margin.Top * v_yScale, MatrixOrder.Append);

            // Prepending the translation and then the scale means a view point is scaled first and
            // then shifted to the target origin: with scale 2 and the target at (10,20), view
            // point (5,5) lands at (20,30).
            graphics.TranslateTransform(target.Left, target.Top, MatrixOrder.Prepend);

            graphics.ScaleTransform(v_xScale, v_yScale, MatrixOrder.Prepend);

            var v_viewBounds = v_size;
            m_data.Draw(graphics, ref v_viewBounds, ref v_viewBounds, factor, info);

            // Restored so later shapes are not drawn with this view's transform.
            graphics.Transform = v_previousTransformation;
        }
    }
}
