/*
 * Builds and paints a legend of small colored hexagons, used as a clickable color picker.
 * BuildLegendMarkers lays out markers into one list: optionally a honeycomb of fixed colors plus
 * two larger swatches, then a block of colors taken from a Palette. Each marker computes its six
 * vertices once, in its constructor, from a scale factor and a top-left point. PaintMarkers clears
 * the surface and fills each polygon in list order, and ContainsPoint tests a point against those
 * vertices. Changing location or size afterwards does not move the stored polygon.
 */
using System.Collections.Generic;
using SysaVo.WinForms.Internal;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace ChartFX.WinForms.Internal.UI
{
    internal class HexagonMarker
    {
        /// <summary>
        /// These match the unscaled outline in ComputeVertices (7, 14, 4, 11, 15) and the grid's
        /// 5-pixel row shift and 9-pixel row step, which the methods spell out as literals.
        /// </summary>
        private const int HexMidX = 7;
        private const int HexWidth = 14;
        private const int HexTopY = 4;
        public const int HexMidY = 11;
        public const int HexBottom = 15;
        private const int HexHalfStep = 5;
        private const int RowHeight = 9;
        /// <summary>
        /// AddHexagonGrid reads this array strictly in order, row by row. A grid of 7 consumes 127
        /// entries: 7+8+…+13+12+…+7.
        /// </summary>
        private static Color[] StandardColors = new Color[]
        {
            Color.FromArgb(0, 51, 102), Color.FromArgb(51, 102, 153), Color.FromArgb(51, 102, 204), Color.FromArgb(0, 51, 153),
            Color.FromArgb(0, 0, 153), Color.FromArgb(0, 0, 204), Color.FromArgb(0, 0, 102),
            Color.FromArgb(0, 102, 102), Color.FromArgb(0, 102, 153), Color.FromArgb(0, 153, 204), Color.FromArgb(0, 102, 204),
            Color.FromArgb(0, 51, 204), Color.FromArgb(0, 0, 255), Color.FromArgb(51, 51, 255), Color.FromArgb(51, 51, 153),
            Color.FromArgb(0, 128, 128), Color.FromArgb(0, 153, 153), Color.FromArgb(51, 204, 204), Color.FromArgb(0, 204, 255),
            Color.FromArgb(0, 153, 255), Color.FromArgb(0, 102, 255), Color.FromArgb(51, 102, 255), Color.FromArgb(51, 51, 204),
            Color.FromArgb(102, 102, 153),
            Color.FromArgb(51, 153, 102), Color.FromArgb(0, 204, 153), Color.FromArgb(0, 255, 204), Color.FromArgb(0, 255, 255),
            Color.FromArgb(51, 204, 255), Color.FromArgb(51, 153, 255), Color.FromArgb(102, 153, 255), Color.FromArgb(102, 102, 255),
            Color.FromArgb(102, 0, 255), Color.FromArgb(102, 0, 204),
            Color.FromArgb(51, 153, 51), Color.FromArgb(0, 204, 102), Color.FromArgb(0, 255, 153), Color.FromArgb(102, 255, 204),
            Color.FromArgb(102, 255, 255), Color.FromArgb(102, 204, 255), Color.FromArgb(153, 204, 255), Color.FromArgb(153, 153, 255),
            Color.FromArgb(153, 102, 255), Color.FromArgb(153, 51, 255), Color.FromArgb(153, 0, 255),
            Color.FromArgb(0, 102, 0), Color.FromArgb(0, 204, 0), Color.FromArgb(0, 255, 0), Color.FromArgb(102, 255, 153),
            Color.FromArgb(153, 255, 204), Color.FromArgb(204, 255, 255), Color.FromArgb(204, 236, 255), Color.FromArgb(204, 204, 255),
            Color.FromArgb(204, 153, 255), Color.FromArgb(204, 102, 255), Color.FromArgb(204, 0, 255), Color.FromArgb(153, 0, 204),
            Color.FromArgb(0, 51, 0), Color.FromArgb(0, 128, 0), Color.FromArgb(51, 204, 51), Color.FromArgb(102, 255, 102),
            Color.FromArgb(153, 255, 153), Color.FromArgb(204, 255, 204), Color.FromArgb(255, 255, 255), Color.FromArgb(255, 204, 255),
            Color.FromArgb(255, 153, 255), Color.FromArgb(255, 102, 255), Color.FromArgb(254, 0, 255), Color.FromArgb(204, 0, 204),
            Color.FromArgb(102, 0, 102),
            Color.FromArgb(51, 102, 0), Color.FromArgb(0, 153, 0), Color.FromArgb(102, 255, 51), Color.FromArgb(153, 255, 102),
            Color.FromArgb(204, 255, 153), Color.FromArgb(255, 255, 204), Color.FromArgb(255, 204, 204), Color.FromArgb(255, 153, 204),
            Color.FromArgb(255, 102, 204), Color.FromArgb(255, 51, 204), Color.FromArgb(204, 0, 153), Color.FromArgb(128, 0, 128),
            Color.FromArgb(51, 51, 0), Color.FromArgb(102, 153, 0), Color.FromArgb(153, 255, 51), Color.FromArgb(204, 255, 102),
            Color.FromArgb(255, 255, 153), Color.FromArgb(255, 204, 153), Color.FromArgb(255, 153, 153), Color.FromArgb(255, 102, 153),
            Color.FromArgb(255, 51, 153), Color.FromArgb(204, 51, 153), Color.FromArgb(153, 0, 153),
            Color.FromArgb(102, 102, 51), Color.FromArgb(153, 204, 0), Color.FromArgb(204, 255, 51), Color.FromArgb(255, 255, 102),
            Color.FromArgb(255, 204, 102), Color.FromArgb(255, 153, 102), Color.FromArgb(255, 124, 128), Color.FromArgb(255, 0, 102),
            Color.FromArgb(214, 0, 147), Color.FromArgb(153, 51, 102),
            Color.FromArgb(128, 128, 0), Color.FromArgb(204, 204, 0), Color.FromArgb(255, 255, 0), Color.FromArgb(255, 204, 0),
            Color.FromArgb(255, 153, 51), Color.FromArgb(255, 102, 0), Color.FromArgb(255, 80, 80), Color.FromArgb(204, 0, 102),
            Color.FromArgb(102, 0, 51),
            Color.FromArgb(153, 102, 51), Color.FromArgb(204, 153, 0), Color.FromArgb(255, 153, 0), Color.FromArgb(204, 102, 0),
            Color.FromArgb(255, 51, 0), Color.FromArgb(255, 0, 0), Color.FromArgb(204, 0, 0), Color.FromArgb(153, 0, 51),
            Color.FromArgb(102, 51, 0), Color.FromArgb(153, 102, 0), Color.FromArgb(204, 51, 0), Color.FromArgb(153, 51, 0),
            Color.FromArgb(153, 0, 0), Color.FromArgb(128, 0, 0), Color.FromArgb(165, 0, 33)
        };
        /// <summary>
        /// Assigned only by the constructor. Later calls to SetLocation or SetSize leave it
        /// unchanged.
        /// </summary>
        private System.Drawing.Point[] vertices;
        private Color color;
        private System.Drawing.Point location;
        private bool highlighted;
        private bool filled;
        private float size;

        /// <summary>
        /// The polygon is built with gap 0, so the outline spans (int)(14*dim) by (int)(15*dim)
        /// pixels from p.
        /// </summary>
        public HexagonMarker(float dim, Color color, System.Drawing.Point p)
        {
            this.SetLocation(p);
            this.SetSize(dim);
            this.SetColor(color);
            this.SetVertices(this.ComputeVertices(dim, p, 0));
        }

        /// <summary>
        /// When value is true, the honeycomb of standard colors comes first. Its last row starts at
        /// y 2+12*9 = 110 and is (int)(15*0.85) = 12 tall, ending at 122. The two 1.7-scale
        /// swatches at y 123 are (int)(15*1.7) = 25 tall, so the palette block starts at 148, right
        /// below them. When false, only the palette block is added, at the origin.
        /// </summary>
        internal static List<HexagonMarker> BuildLegendMarkers(bool value, string str, Color color)
        {
            List<HexagonMarker> arrowList = new List<HexagonMarker>();
            if (value)
            {
                AddHexagonGrid(StandardColors, 7, new System.Drawing.Point(2, 2), arrowList);
                arrowList.Add(new HexagonMarker(1.7f, color, new System.Drawing.Point(18, 123)));
                // Color.Transparent has alpha 0, so PaintMarker draws this swatch with a red and
                // white hatch instead of a solid fill.
                arrowList.Add(new HexagonMarker(1.7f, Color.Transparent, new System.Drawing.Point(102, 123)));
                AddPaletteMarkers(new System.Drawing.Point(0, 148), str, arrowList);
            }
            else
                AddPaletteMarkers(new System.Drawing.Point(0, 0), str, arrowList);
            return arrowList;
        }

        /// <summary>
        /// Markers are painted in list order, so any overlap is covered by the later marker.
        /// </summary>
        internal static void PaintMarkers(IGraphicsEx gfx, List<HexagonMarker> arrowList)
        {
            gfx.Graphics.Clear(SystemColors.Control);
            foreach (HexagonMarker arrow in arrowList)
                HexagonMarker.PaintMarker(gfx, arrow);
        }

        private static void PaintMarker(IGraphicsEx gfx, HexagonMarker arrow)
        {
            Brush brush = null;
            Pen pen = null;
            Color color = arrow.GetColor();
            // Alpha 0 selects the hatch and the shared stock black pen. Any other color gets a new
            // solid brush and pen.
            if (color.A == 0)
            {
                brush = new HatchBrush(HatchStyle.BackwardDiagonal, Color.Red, Color.White);
                pen = Pens.Black;
            }
            else
            {
                brush = new SolidBrush(arrow.GetColor());
                pen = new Pen(arrow.GetColor());
            }
            gfx.PaintPolygon(brush, pen, arrow.GetVertices());
            brush.Dispose();
            // The stock Pens.Black instance is shared and must not be disposed, so only a pen
            // created above is disposed.
            Color color2 = arrow.GetColor();
            if (color2.A == 0)
            {
                return;
            }
            pen.Dispose();
        }

        /// <summary>
        /// Reads series colors 0 to 14 from a Palette built from str, splitting them into a row of
        /// 8 and a row of 7. With point (0,0), white sits at (5,1), row one at x 30..100 and y 4,
        /// row two at x 35..95 and y 13, and black at (113,1).
        /// </summary>
        private static void AddPaletteMarkers(System.Drawing.Point point, string str, List<HexagonMarker> arrowList)
        {
            int num = 10;
            int x = point.X;
            int y = point.Y;
            Palette palette = new Palette(str);
            Color[] color1 = new Color[8];
            Color[] color2 = new Color[7];
            for (int index = 0; index < color1.Length + color2.Length; ++index)
            {
                // Indexes 0 to 7 fill the first row and 8 to 14 the second.
                if (index >= 8)
                    color2[index - 8] = palette.GetSeriesColor(index);
                else
                    color1[index] = palette.GetSeriesColor(index);
            }
            HexagonMarker.AddMarker(new System.Drawing.Point(x + 5, y + 1), Color.White, 1.7f, arrowList);
            x += num * 3;
            int py1 = y + 4;
            HexagonMarker.AddMarkerRow(num, x, py1, color1, arrowList);
            int py2 = py1 + 9;
            // Shifting the second row by half a step (5) makes it nest between the hexagons above
            // it.
            int px = x + 5;
            HexagonMarker.AddMarkerRow(num, px, py2, color2, arrowList);
            // px is point.X+35 here, so the black marker lands at point.X+113, past the end of
            // both rows.
            int x1 = px + 78;
            int y1 = point.Y + 1;
            HexagonMarker.AddMarker(new System.Drawing.Point(x1, y1), Color.Black, 1.7f, arrowList);
        }

        /// <summary>
        /// Places markers left to right at a fixed pitch of arrowDim, all on the same y.
        /// </summary>
        private static void AddMarkerRow(int arrowDim, int px, int py, Color[] colorArCol1, List<HexagonMarker> arrowList)
        {
            int index = 0;
            while (index < colorArCol1.Length)
            {
                HexagonMarker.AddMarker(new System.Drawing.Point(px, py), colorArCol1[index], 0.85f, arrowList);
                px += arrowDim;
                ++index;
            }
        }

        /// <summary>
        /// Lays out a hexagon-shaped honeycomb with 2*tokens-1 rows. Row lengths grow from tokens
        /// to 2*tokens-1 and then shrink back. For tokens 7 and start (2,2), row 0 holds 7 markers
        /// from x 37 and the middle row holds 13 from x 7. Rows step 9 pixels while each 0.85-scale
        /// hexagon is 12 tall, so the slanted edges interlock.
        /// </summary>
        private static void AddHexagonGrid(Color[] color, int tokens, System.Drawing.Point startPoint, List<HexagonMarker> arrows)
        {
            int colorIndex = 0;
            int offset = 0;
            // Each extra marker in a row moves the row start left by half the 10-pixel pitch,
            // keeping the rows centered.
            int px = startPoint.X + 5 * (tokens - offset);
            int py = startPoint.Y;
            for (int row = 0; row < tokens * 2 - 1; ++row)
            {
                int count = tokens + offset;
                for (int index = 0; index < count; ++index)
                {
                    HexagonMarker.AddMarker(new System.Drawing.Point(px, py), color[colorIndex++], 0.85f, arrows);
                    px += 10;
                }
                // Up to the middle row the offset grows. From the middle row on it shrinks, so the
                // last row again has tokens markers.
                if (row >= tokens - 1)
                    --offset;
                else
                    ++offset;
                px = startPoint.X + 5 * (tokens - offset);
                py += 9;
            }
        }

        private static void AddMarker(System.Drawing.Point point, Color color, float sizeFactor, List<HexagonMarker> arrowList)
        {
            HexagonMarker arrow = new HexagonMarker(sizeFactor, color, point);
            arrowList.Add(arrow);
        }

        public System.Drawing.Point[] GetVertices()
        {
            return this.vertices;
        }

        private void SetVertices(System.Drawing.Point[] value)
        {
            this.vertices = value;
        }

        public Color GetColor()
        {
            return this.color;
        }

        public void SetColor(Color value)
        {
            this.color = value;
        }

        public float GetSize()
        {
            return this.size;
        }

        public void SetSize(float value)
        {
            this.size = value;
        }

        public System.Drawing.Point GetLocation()
        {
            return this.location;
        }

        public void SetLocation(System.Drawing.Point value)
        {
            this.location = value;
        }

        public bool GetHighlighted()
        {
            return this.highlighted;
        }

        public void SetHighlighted(bool value)
        {
            this.highlighted = value;
        }

        public bool GetFilled()
        {
            return this.filled;
        }

        public void SetFilled(bool value)
        {
            this.filled = value;
        }

        /// <summary>
        /// Returns six vertices clockwise on screen, starting at the upper-left corner. For factor
        /// 1, gap 0 and point (0,0), they are (0,4), (7,0), (14,4), (14,11), (7,15), (0,11). A
        /// positive gap pulls the right and bottom edges in by gap and the left and upper sides in
        /// by gap-1.
        /// </summary>
        public System.Drawing.Point[] ComputeVertices(float factor, System.Drawing.Point point, int gap)
        {
            int num1 = 0;
            if (gap > 0)
                num1 = gap - 1;
            int num2 = num1;
            System.Drawing.Point[] pointArray = new System.Drawing.Point[6];
            // Each scaled offset is truncated to int before point is added. At factor 0.85 this
            // gives 3, 5, 11, 9 and 12.
            pointArray[0] = new System.Drawing.Point(point.X + num2, (int)(4f * factor) + point.Y + num2);
            pointArray[1] = new System.Drawing.Point((int)(7f * factor) + point.X, point.Y);
            pointArray[2] = new System.Drawing.Point((int)(14f * factor) - gap + point.X, (int)(4f * factor) + point.Y + num2);
            pointArray[3] = new System.Drawing.Point((int)(14f * factor) - gap + point.X, (int)(11f * factor) + point.Y - num2);
            pointArray[4] = new System.Drawing.Point((int)(7f * factor) + point.X, (int)(15f * factor) + point.Y - gap);
            pointArray[5] = new System.Drawing.Point(point.X + num2, (int)(11f * factor) + point.Y - num2);
            return pointArray;
        }

        /// <summary>
        /// Requires the vertices set in the constructor. For each edge, a negative cross product
        /// between the edge and the vector to the point means the point lies outside. Points on an
        /// edge give 0 and count as inside. For the unscaled hexagon at (0,0), the center (7,7)
        /// gives 49 on the first edge.
        /// </summary>
        public bool ContainsPoint(System.Drawing.Point point)
        {
            for (int index = 0; index < 6; ++index)
            {
                if ((point.Y - this.GetVertices()[index].Y) * (this.GetVertices()[(index + 1) % 6].X - this.GetVertices()[index].X) - (point.X - this.GetVertices()[index].X) * (this.GetVertices()[(index + 1) % 6].Y - this.GetVertices()[index].Y) < 0)
                    return false;
            }
            return true;
        }
    }
}
