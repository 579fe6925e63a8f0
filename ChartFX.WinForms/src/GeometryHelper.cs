/*
 * Stateless math helpers for chart drawing: rounding with a tolerance, degree and radian
 * conversion, angle normalization into [0, 360), and ellipse geometry. The ellipse routines share
 * one model, a center plus horizontal and vertical half-axes, with angles in degrees.
 * GetEllipseRadiusDelta feeds OffsetRectangleAlongAngle, and GetEllipsePoint feeds GetEllipseAngle
 * and GetEllipsePointRounded.
 */
using System;
using System.Drawing;

namespace ChartFX.WinForms {

	internal class GeometryHelper {
		/// <summary>
		/// Tolerance of 1e-13 that absorbs floating-point noise before rounding, so
		/// 2.9999999999999996 floors to 3 and 3.0000000000000004 ceils to 3.
		/// </summary>
		public const double Epsilon = 0.0000000000001;

		private GeometryHelper() {
		}

		// Ceiling/Floor to Epsilon precision
		public static double FloorWithTolerance(double d) {
			for(;;) {
				return Math.Floor(d + Epsilon);
			}
		}
		public static double CeilingWithTolerance(double d) {
			for(;;) {
				return Math.Ceiling(d - Epsilon);
			}
		}
		public static double ToRadians(double angle) {
			for(;;) {
				return angle * 3.1415926535897932384626433832795 / 180;
			}
		}
		public static double ToDegrees(double angle) {
			for(;;) {
				return angle * 180 / 3.1415926535897932384626433832795;
			}
		}

		
		/// <summary>
		/// Shifts the point so it is relative to the center, then returns the ellipse radius in
		/// that direction, ab/sqrt(a²sin²+b²cos²), minus the point's distance from the center; a
		/// positive result means the point is inside. Example: half-axes 10 and 10 with a point at
		/// (3,4) from the center give 10 - 5 = 5. Atan of y/x loses the quadrant, but squaring the
		/// sine and cosine makes that irrelevant.
		/// </summary>
		public static double GetEllipseRadiusDelta(int x, int y, int xc, int yc, int width, int height) {
			x = x-xc;
			y = y-yc;

			if (0 == x || 0 == y) {
				return Math.Max(width, height);
			}

			double e2, p;
			e2 = ((double) y / (double) x);
			p = Math.Atan(e2);
			double sin1, cos1;
			sin1 = Math.Sin(p);
			cos1 = Math.Cos(p);
			double a2,b2;
			a2 = (double)width*(double)width;
			b2 = (double)height*(double)height;
			
			double d;
			d = Math.Sqrt(a2 * b2 / (a2 * sin1 * sin1 + b2 * cos1 * cos1));
			
			double d1;
			d1 = Math.Sqrt((double)x * (double)x + (double)y * (double)y);
			return d-d1;
		}
		
		/// <summary>
		/// Treats rect2 as the ellipse inscribed in it and tests each corner of rect1. If any
		/// corner lies outside, the method returns false and leaves rect1 unchanged. Otherwise it
		/// moves rect1 by half the smallest corner margin in direction offset2, which is used as
		/// radians, and truncates the move toward zero. rect2 is never modified.
		/// </summary>
		public static bool OffsetRectangleAlongAngle(ref Rectangle rect1, ref Rectangle rect2, double offset2) {
			int xc2, yc2, width2, height2;

			width2 = rect2.Width / 2;
			height2 = rect2.Height / 2;
			xc2 = (rect2.X + rect2.Right) / 2;
			yc2 = (rect2.Y + rect2.Bottom) / 2;

			double offset1;
			offset1 = GetEllipseRadiusDelta(rect1.Right, rect1.Y, xc2, yc2, width2, height2);
			if (offset1 < 0)
				return false;

			double a;
			a = offset1;

			offset1 = GetEllipseRadiusDelta(rect1.Right, rect1.Bottom, xc2, yc2, width2, height2);
			if (offset1 < 0)
				return false;
			if (offset1 < a)
				a = offset1;

			offset1 = GetEllipseRadiusDelta(rect1.X, rect1.Bottom, xc2, yc2, width2, height2);
			if (offset1 < 0)
				return false;
			if (offset1 < a)
				a = offset1;

			offset1 = GetEllipseRadiusDelta(rect1.X, rect1.Y, xc2, yc2, width2, height2);
			if (offset1 < 0)
				return false;
			if (offset1 < a) 
				a = offset1;

			rect1.X += (int) (a * Math.Cos(offset2) / 2);
			rect1.Y += (int) (a * Math.Sin(offset2) / 2);
			return true;
		}
		
		/// <summary>
		/// Adds or subtracts 360 one step at a time until the angle is in [0, 360), so -30 becomes
		/// 330 and 725 becomes 5.
		/// </summary>
		public static void NormalizeAngle(ref double angle) {
			while(angle >= 360)
				angle = angle - 360;
			while(angle < 0)
				angle = angle + 360;
		}

		public static void NormalizeAngleInt16(ref short angle) {
			while (angle >= 360)
				angle = (short)(angle - 360);
			while(angle < 0)
				angle = (short)(angle + 360);
		}

		public static void NormalizeAngleInt32(ref int angle) {
			while (angle >= 360)
				angle = angle - 360;
			while(angle < 0)
				angle = angle + 360;
		}

		/// <summary>
		/// When the half-axes differ by at most 2, offset is returned unchanged. Otherwise offset
		/// is mapped to the polar angle of the ellipse point at that parameter, and a negative
		/// atan2 result is raised by 360 when offset is positive. Example: A=100, B=50 and offset
		/// 45 give about 26.57.
		/// </summary>
		public static double GetEllipseAngle(double offset, int A, int B) {
			if (Math.Abs(A - B) <= 2) return offset;

			double x, y, newOffset;
			GetEllipsePoint(offset, A, B, 0, 0, out x, out y);
			newOffset = GetPolarAngleDegrees(x, y);
			if (newOffset < 0 && offset > 0)
				newOffset += 360;
			return newOffset;
		}

		public static double GetPolarAngleDegrees(double x, double y) { // arcos in degreee
			for(;;) {
				return ToDegrees(Math.Atan2(y, x));
			}
		}
		
		public static void GetEllipsePointRounded(double angle, int a, int b, int x, int y, out int _x, out int _y) {
			double lx, ly;
			GetEllipsePoint(angle, a, b, x, y, out lx, out ly);
			// Rounds halves up, so 2.5 becomes 3 and -2.5 becomes -2.
			_y = (int)Math.Floor(ly + 0.5);
			_x = (int)Math.Floor(lx + 0.5);
		}

		public static void GetEllipsePoint(double angle, int a, int b, int x, int y, out double cx, out double cy) {
			double ang, ex, ey;
			ang = ToRadians(angle);
			ey = Math.Sin(ang);
			ex = Math.Cos(ang);
			if (ey == 0.0 && ex == 0.0) {
				ey = 0;
				ex = 1;
			}
			cy = y + b * ey;
			cx = x + a * ex;
		}

		public static double ResolveEllipseAngle(double offset, double lSrc, double lDest, bool exact) {
			double x;
			if (Math.Abs(lSrc - lDest) <= 2)
				return offset;
			x = ToRadians(offset);
			double z = Math.Atan2(-(lDest*lDest*Math.Tan(x)), lSrc*lSrc);
			double sz = Math.Sin(z), cz = Math.Cos(z);
			double _x = lSrc*lDest*Math.Cos(z+x)/Math.Sqrt(lSrc*lSrc*sz*sz+lDest*lDest*cz*cz);
			double _y = lSrc*lDest*Math.Sin(z+x)/Math.Sqrt(lSrc*lSrc*sz*sz+lDest*lDest*cz*cz);
			if (exact || (offset < -90 && offset >= -270))
				offset -= 180;
			return offset - GetPolarAngleDegrees(_x, _y);
		}

		public static double GetDistance(Point p1, Point p2)
		{
			for(;;) {
				return Math.Sqrt((double)((p1.X-p2.X)*(p1.X-p2.X)+(p1.Y-p2.Y)*(p1.Y-p2.Y)));
			}
		}
	} // class GeometryHelper
} // namespace
