/*
 * Static integer helpers for drawing: setting or clearing flag masks, inflating rectangles that
 * may be inverted, clipping a line segment to a rectangle and scaling a rectangle by a ratio. The
 * clipping method relies on two private intersection helpers, which signal no crossing by
 * returning Point.Empty.
 */
namespace ChartFX.WinForms.Annotation
{
using System.Drawing;
    internal class GeometryHelper
{
        internal static AnnotationFlags SetFlags(AnnotationFlags flags, AnnotationFlags mask, bool set) {
            // Example: flags 0101 with mask 0010 gives 0111 when set; clearing mask 0100 gives
            // 0001.
            return (set ? flags | mask : flags & ~mask);
        }

        internal static void InflateRectangle(ref Rectangle rect, int dx, int dy) {
            // An inverted side gets the negated amount so the rectangle still grows: X 20, Width
            // -10 with dx 2 inflates by -2, giving X 22, Width -14, spanning 8 to 22 instead of 10
            // to 20.
            rect.Inflate((rect.Left <= (rect.Right) ? dx : -dx), (rect.Top <= (rect.Bottom) ? dy : -dy));
        }

        internal static bool IsZeroSize(Rectangle rect)
        {
            return ((rect.Width == 0) || (rect.Height == 0));
        }

        internal static bool ClipLineToRectangle(ref Point start, ref Point end, ref Rectangle bounds)
        {
            Point clipped;
            // Only a segment with neither end inside is rejected, even one that crosses the
            // rectangle; Contains excludes the right and bottom edges.
            if(!bounds.Contains(start) && !bounds.Contains(end)) {
                return false;
            }
            // Each edge replaces the endpoint on its outer side. With bounds 0,0,100,100, start
            // (-10,20) and end (50,80) meet x 0 at y 20 + 60*10/60 = 30, so start becomes (0,30).
            if((start.X < bounds.Left) || (end.X < bounds.Left)) {
                clipped = IntersectVertical(ref start, ref end, ref bounds, bounds.Left);
                if(!clipped.IsEmpty) {
                    if(start.X < end.X) {
                        start = clipped;
                    } else {
                        end = clipped;
                    }
                }
            }
            if((start.X > bounds.Right) || (end.X > bounds.Right)) {
                clipped = IntersectVertical(ref start, ref end, ref bounds, bounds.Right);
                if(!clipped.IsEmpty) {
                    if(start.X < end.X) {
                        end = clipped;
                    } else {
                        start = clipped;
                    }
                }
            }
            if((start.Y < bounds.Top) || (end.Y < bounds.Top)) {
                clipped = IntersectHorizontal(ref start, ref end, ref bounds, bounds.Top);
                if(!clipped.IsEmpty) {
                    if(start.Y < end.Y) {
                        start = clipped;
                    } else {
                        end = clipped;
                    }
                }
            }
            if((start.Y > bounds.Bottom) || (end.Y > bounds.Bottom)) {
                clipped = IntersectHorizontal(ref start, ref end, ref bounds, bounds.Bottom);
                if(!clipped.IsEmpty) {
                    if(start.Y < end.Y) {
                        end = clipped;
                    } else {
                        start = clipped;
                    }
                }
            }
            return true;
        }

        private static Point IntersectVertical(ref Point start, ref Point end, ref Rectangle bounds, int x) {
            if(end.X == start.X) {
                return Point.Empty;
            }
            int y = start.Y + (((end.Y - start.Y) * (x - start.X)) / (end.X - start.X));
            if((y >= bounds.Top) && (y <= bounds.Bottom)) {
                return new Point(x, y);
            }
            return Point.Empty;
        }

        private static Point IntersectHorizontal(ref Point start, ref Point end, ref Rectangle bounds, int y) {
            if(end.Y == start.Y) {
                return Point.Empty;
            }
            int x = start.X + (((end.X - start.X) * (y - start.Y)) / (end.Y - start.Y));
            if((x >= bounds.Left) && (x <= bounds.Right)) {
                return new Point(x, y);
            }
            return Point.Empty;
        }

        internal static void ScaleRectangle(ref Rectangle rect, Point numerator, Point denominator) {
            // Skipped only when a whole point is (0,0); a denominator with just one zero component
            // still divides and throws DivideByZeroException. Example: rect 10,20,30,40 scaled by
            // 3,1 over 2,1 becomes 15,20,45,40.
            if(!numerator.IsEmpty) {
                if(!denominator.IsEmpty) {
                    rect.X = (rect.X * numerator.X) / denominator.X;
                    rect.Width = (rect.Width * numerator.X) / denominator.X;
                    rect.Y = (rect.Y * numerator.Y) / denominator.Y;
                    rect.Height = (rect.Height * numerator.Y) / denominator.Y;
                }
            }
        }
}

}
