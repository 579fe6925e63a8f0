/*
 * Static helpers for a vector-drawing layer. They parse colours, rectangles, point lists and
 * compact path strings into GDI+ objects, and also provide small geometry, brush and pen, and
 * timing routines. ParsePath drives ReadPoint and ReadNumber through one index passed by ref; each
 * reader moves it past what it consumed, so the next one starts where the last stopped. All text
 * numbers go through ParseFloat or ParseDouble with the invariant culture, so '.' is the decimal
 * separator on every locale. TimerStop relies on the static constructor having stored the counter
 * frequency before it divides by it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace SysaVo.WinForms.Internal.Vector
{
	public class VectorUtils
	{
		/// <summary>
		/// Ticks per second of the performance counter, set once by the static constructor and used
		/// as the divisor in TimerStop.
		/// </summary>
		static long lv;

		[SecurityPermissionAttribute(SecurityAction.Assert, Flags=SecurityPermissionFlag.UnmanagedCode)]
		[DllImport("kernel32.dll")]
		private extern static void QueryPerformanceFrequency(out long frequency);

		[SecurityPermissionAttribute(SecurityAction.Assert, Flags=SecurityPermissionFlag.UnmanagedCode)]
		[DllImport("kernel32.dll")]
		private extern static void QueryPerformanceCounter(out long counter);

		static VectorUtils()
		{
			QueryPerformanceFrequency(out lv);
		}

		/// <summary>
		/// Null gives black, and a leading '#' goes to the HTML colour translator. "transparent"
		/// matches in any letter case; anything else is looked up by Color.FromName as a colour
		/// name.
		/// </summary>
		public static Color ParseColor(string colorString)
		{
			if (colorString == null)
				return Color.Black;

			if (colorString.StartsWith("#"))
				return ColorTranslator.FromHtml(colorString);
			
			if (colorString.ToLower() == "transparent")
				return Color.Transparent;

			return Color.FromName(colorString);
		}

		/// <summary>
		/// Works on a clone, so the caller's brush is left unchanged and the caller owns the
		/// returned one. Only solid brushes get their alpha scaled; other brush types come back as
		/// plain clones.
		/// </summary>
		public static Brush CloneBrush(Brush brush, float opacity)
		{
			Brush clonedBrush = (Brush)brush.Clone();

			SolidBrush solidBrush = clonedBrush as SolidBrush;

			if (solidBrush != null)
			{
				// The cast truncates: opacity 0.5 on alpha 255 gives (int)127.5 = 127. For opacity
				// from 0 to 1 the result stays inside the 0..255 alpha range.
				solidBrush.Color = Color.FromArgb((int)(opacity * solidBrush.Color.A), solidBrush.Color);
				return solidBrush;
			}

			return clonedBrush;
		}

		/// <summary>
		/// A MiterLimit of -1 means unset and leaves the pen's value alone. The join is compared
		/// first so an equal value is not reassigned.
		/// </summary>
		public static void ApplyStrokeAttributes(Pen pen, StrokeAttributes strokeAttr)
		{
			if (pen.LineJoin != (LineJoin)strokeAttr.LineJoin)
				pen.LineJoin = (LineJoin)strokeAttr.LineJoin;

			if (strokeAttr.MiterLimit != -1)
				pen.MiterLimit = strokeAttr.MiterLimit;
		}

		/// <summary>
		/// True when ApplyStrokeAttributes would change something: a set miter limit that differs
		/// from the pen's, or a different line join.
		/// </summary>
		public static bool ShouldApplyStrokeAttributes(StrokeAttributes strokeAttr, Pen pen)
		{
			if ((strokeAttr.MiterLimit != -1) &&
				(strokeAttr.MiterLimit != pen.MiterLimit))
				return true;

			if (pen.LineJoin != (LineJoin)strokeAttr.LineJoin)
				return true;

			return false;
		}


		/// <summary>
		/// Takes one, two or four comma-separated numbers. "5" fills all four fields with 5, and
		/// "3,4" gives 3,4,3,4 because X and Y are reused as the size. With three or more parts,
		/// the third and fourth are read as width and height.
		/// </summary>
		public static RectangleF ParseRectangleF(string value)
		{
			string[] parsed = value.Split(new Char[] {','});
			RectangleF rect = new RectangleF();
			rect.X = ParseFloat(parsed[0]);

			if (parsed.Length == 1)
			{
				rect.Y = rect.X;
				rect.Width = rect.X;
				rect.Height = rect.X;
			}
			else
			{
				rect.Y = ParseFloat(parsed[1]);
				if (parsed.Length == 2)
				{
					rect.Width = rect.X;
					rect.Height = rect.Y;
				}
				else
				{
					rect.Width = ParseFloat(parsed[2]);
					rect.Height = ParseFloat(parsed[3]);
				}
			}

			return rect;
		}
		/// <summary>
		/// Skips leading spaces and tabs, then scans digits, '.', 'e' and a sign; ParseFloat
		/// converts the run. Afterwards i points past the number plus one trailing comma or space.
		/// Example: in "10-5", reading from 0 stops at '-', returns 10 and leaves i at 2, so "-5"
		/// is read next.
		/// </summary>
		public static float ReadNumber(string path, ref int i)
		{
			for (; ; )
			{
				if (i >= path.Length)
					break;

				char chrT = path[i];
				if ((chrT != ' ') && (chrT != '\t'))
					break;

				i++;
			}

			int end = i;
			for (; ; )
			{
				if (end >= path.Length)
					break;

				char currChar = path[end];
				if ((currChar >= '0') && (currChar <= '9'))
				{
					end++;
					continue;
				}

				if ((currChar == '.') || (currChar == 'e'))
				{
					end++;
					continue;
				}

				if (currChar != '-')
					break;

				// A '-' belongs to this number only as its first character or right after 'e'. So
				// "1e-3" stays one token but "1-3" splits into two.
				if ((end != i) && (path[end - 1] != 'e'))
					break;

				end++;
			}

			string strNum = path.Substring(i, end - i);
			float num = VectorUtils.ParseFloat(strNum);

			i = end;
			if ((i < path.Length) && ((path[i] == ',') || (path[i] == ' ')))
				i++;

			return num;
		}

		/// <summary>
		/// Reads x, skips separators until y can start (a digit, '.', or a '-' directly after x),
		/// then reads y. An uppercase marker means absolute; any other marker adds ptCurr, so the
		/// point is an offset from the current one.
		/// </summary>
		public static PointF ReadPointF(string path, ref int i, char cMarker, PointF ptCurr)
		{
			float x = ReadNumber(path, ref i);
			int ir1 = i;
			for (; ; )
			{
				if (i >= path.Length)
					break;

				char ch = path[i];
				if ((ch >= '0') && (ch <= '9'))
					break;

				if (ch == '.')
					break;

				// ReadNumber already ate one separator, so in "3,-4" i lands on '-' right away and
				// it starts y.
				if ((ch == '-') && (i == ir1))
					break;

				i++;
			}
			float y = ReadNumber(path, ref i);

			if ((cMarker >= 'A') && (cMarker <= 'Z'))
				return new PointF(x, y);

			return new PointF(x + ptCurr.X, y + ptCurr.Y);
		}

		/// <summary>
		/// Same scan as ReadPointF, but the result is truncated to integers after the offset is
		/// added. For example, x 2.7 plus ptCurr.X 1.5 gives (int)4.2 = 4.
		/// </summary>
		public static Point ReadPoint(string path, ref int i, char cMarker, PointF ptCurr)
		{
			float x = ReadNumber(path, ref i);
			int ir1 = i;
			for (; ; )
			{
				if (i >= path.Length)
					break;

				char ch = path[i];
				if ((ch >= '0') && (ch <= '9'))
					break;

				if (ch == '.')
					break;

				if ((ch == '-') && (i == ir1))
					break;

				i++;
			}
			float y = ReadNumber(path, ref i);

			if ((cMarker >= 'A') && (cMarker <= 'Z'))
				return new Point((int)x, (int)y);

			return new Point((int)(x + ptCurr.X), (int)(y + ptCurr.Y));
		}

		/// <summary>
		/// The margins rectangle carries left, top, right and bottom in its X, Y, Width and Height.
		/// Left and top move the origin and shrink the size; right and bottom only shrink it.
		/// Example: 0,0,100,50 with margins 10,5,20,5 becomes 10,5,70,40.
		/// </summary>
		public static RectangleF ApplyMargin(RectangleF target, RectangleF margins)
		{
			if (margins.Left != 0)
			{
				target.X += margins.Left;
				target.Width -= margins.Left;
			}
			if (margins.Top != 0)
			{
				target.Y += margins.Top;
				target.Height -= margins.Top;
			}
			if (margins.Width != 0)
				target.Width -= margins.Width;

			if (margins.Height != 0)
				target.Height -= margins.Height;

			return target;
		}

		/// <summary>
		/// Builds a GraphicsPath from a compact command string. M/m moves, L/l draws lines, C/c
		/// cubics, S/s smooth cubics, H/h and V/v axis lines, Z/z closes and B/b draws arcs. lastPt
		/// is the current point, and controlPt2 survives between commands so S can reflect it.
		/// Coordinates are read through ReadPoint, so points are truncated to integers.
		/// </summary>
		public static GraphicsPath ParsePath(string text)
		{
			GraphicsPath _gp = new GraphicsPath();
			bool startOfFigure = true;

			PointF lastPt = new PointF();
			PointF targetPt = new PointF();
			PointF controlPt1;
			PointF controlPt2 = new PointF();
			int length = text.Length;

			char lastMarker = '\0';
			char marker;
			for (int i = 0; i < length; )
			{
				marker = text[i];

				// A number without a marker repeats the last marker
				if ((marker >= '0') && (marker <= '9') && (lastMarker != '\0'))
					marker = lastMarker;
				else
					i++;

				// Whitespace only advances; any character not listed throws NotSupportedException,
				// showing the character and its code.
				switch (marker)
				{
					case '\t':
					case '\n':
					case '\r':
					case ' ':
						continue;

					case 'M':
					case 'm':
						// The first move opens the initial figure; later moves call StartFigure so
						// the new segment is not joined to the previous figure.
						if (!startOfFigure)
							_gp.StartFigure();

						lastPt = (PointF)ReadPoint(text, ref i, marker, lastPt);
						startOfFigure = false;
						break;

					case 'L' :					
					case 'l' :
						targetPt = (PointF)ReadPoint(text, ref i, marker, lastPt);
						_gp.AddLine(lastPt, targetPt);
						lastPt = targetPt;
						break;

					case 'S' :
					case 's' :
						// controlPt1 mirrors the previous controlPt2 about lastPt. For example,
						// lastPt 10,10 and controlPt2 8,6 give 12,14. Before any C or S,
						// controlPt2 is still (0,0).
						float deltaX = controlPt2.X - lastPt.X;
						float deltaY = controlPt2.Y - lastPt.Y;
						controlPt1 = new PointF(lastPt.X - deltaX, lastPt.Y - deltaY);
						// For the lowercase form, both points are offsets from lastPt, the
						// segment's start, not from each other.
						controlPt2 = (PointF)ReadPoint(text, ref i, marker, lastPt);
						targetPt = (PointF)ReadPoint(text, ref i, marker, lastPt);
						_gp.AddBezier(lastPt, controlPt1, controlPt2, targetPt);
						lastPt = targetPt; 
						break;

					case 'C' :
					case 'c' :
						controlPt1 = (PointF)ReadPoint(text, ref i, marker, lastPt);
						controlPt2 = (PointF)ReadPoint(text, ref i, marker, lastPt);
						targetPt = (PointF)ReadPoint(text, ref i, marker, lastPt);
						_gp.AddBezier(lastPt, controlPt1, controlPt2, targetPt);
						lastPt = targetPt;							
						break;

					case 'V':
					case 'v':
						targetPt.X = lastPt.X;
						// ReadNumber returns the raw number; the lowercase form adds lastPt.Y here
						// by hand.
						targetPt.Y = ReadNumber(text, ref i); 
						if (marker == 'v')
							targetPt.Y += lastPt.Y;

						_gp.AddLine(lastPt, targetPt);
						lastPt = targetPt; 
						break;

					case 'H':
					case 'h':
						targetPt.Y = lastPt.Y;
						targetPt.X = ReadNumber(text, ref i); 
						if (marker == 'h')
							targetPt.X += lastPt.X;

						_gp.AddLine(lastPt, targetPt);
						lastPt = targetPt; 
						break;

					case 'Z':
					case 'z':
						_gp.CloseFigure();

						// Skips spaces after a close so the next character is read as a marker.
						while ((i < length) && (text[i] == ' '))
							i++;
						break;

					case 'B':
					case 'b':
						// Reads x,y and a size pair used as the arc's bounding box, then start and
						// sweep angles in degrees. In the lowercase form the size pair is offset
						// by lastPt as well.
						PointF pt1 = (PointF)ReadPoint(text, ref i, marker, lastPt);
						PointF pt2 = (PointF)ReadPoint(text, ref i, marker, lastPt);
						float startAngle = ReadNumber(text, ref i);
						float sweepAngle = ReadNumber(text, ref i);

						_gp.AddArc(new RectangleF(pt1.X,pt1.Y,pt2.X,pt2.Y), startAngle, sweepAngle);

						// The end point assumes a circle of diameter pt2.X centred at pt1 plus
						// half of it. Example: pt1 0,0, pt2 20,20, start 0, sweep 90 gives centre
						// 10,10 and lastPt 10,20.
						float d1 = pt2.X/2.0f;
						float x_rad = pt1.X + d1;
						float y_rad = pt1.Y + d1;
						
						float	rad = startAngle + sweepAngle;
						rad = (float)VectorUtils2.DegreesToRadians(rad);
		
						lastPt.X = x_rad + (float)(d1*Math.Cos(rad)); 
						lastPt.Y = y_rad + (float)(d1*Math.Sin(rad)); 
						break;

					default :  
						throw new NotSupportedException(string.Format("Invalid Path Marker [{0}] [{1}]", marker, (int)marker));
				}

				// Whitespace reaches continue before this line, so only a real command becomes the
				// marker that a bare number repeats.
				lastMarker = marker;
			}

			return _gp;
		}


		/// <summary>
		/// Reads "x,y x,y ..." pairs as absolute points; the uppercase 'A' keeps ptCurr from being
		/// added.
		/// </summary>
		public static PointF[] ParsePointsF(string text)
		{
			int length = text.Length;

			List<PointF> pts = new List<PointF>();

			PointF ptCurr = new PointF();

			for (int i = 0; i < length; )
			{
				ptCurr = ReadPointF(text, ref i, 'A', ptCurr);
				pts.Add(ptCurr);
			}
			return pts.ToArray();
		}

		/// <summary>
		/// Same as ParsePointsF, with each point truncated to integers.
		/// </summary>
		public static Point[] ParsePoints(string text)
		{
			int length = text.Length;

			List<Point> pts = new List<Point>();

			Point ptCurr = new Point();

			for (int i = 0; i < length; )
			{
				ptCurr = ReadPoint(text, ref i, 'A', ptCurr);
				pts.Add(ptCurr);
			}
			return pts.ToArray();
		}

		public static void Swap(ref int n1, ref int n2)
		{
			int iTemp = n1;
			n1 = n2;
			n2 = iTemp;
		}

		public static void Swap(ref double d1, ref double d2)
		{
			double iTemp = d1;
			d1 = d2;
			d2 = iTemp;
		}

		public static void Swap(ref System.Drawing.PointF pf1, ref System.Drawing.PointF pf2)
		{
			System.Drawing.PointF pfTemp = pf1;
			pf1 = pf2;
			pf2 = pfTemp;
		}

		public static void Swap(ref Point p1, ref Point p2)
		{
			Point pTemp = p1;
			p1 = p2;
			p2 = pTemp;
		}

		public static void Swap(ref Color clr1, ref Color clr2)
		{
			Color clr = clr1;
			clr1 = clr2;
			clr2 = clr;
		}

		public static float Distance(PointF pt1, PointF pt2)
		{
			return (float)Math.Sqrt((pt1.X-pt2.X)*(pt1.X-pt2.X) + (pt1.Y-pt2.Y)*(pt1.Y-pt2.Y));
		}

		/// <summary>
		/// The largest distance from center to the rectangle's four corners, which is the radius of
		/// the smallest circle about center that covers it.
		/// </summary>
		public static float FindFarCorner(PointF center, RectangleF rect)
		{
			float rad = 0;
			rad = Math.Max(rad, Distance(center, new PointF(rect.Left, rect.Top)));
			rad = Math.Max(rad, Distance(center, new PointF(rect.Left, rect.Bottom)));
			rad = Math.Max(rad, Distance(center, new PointF(rect.Right, rect.Top)));
			rad = Math.Max(rad, Distance(center, new PointF(rect.Right, rect.Bottom)));

			return rad;
		}

		/// <summary>
		/// Uses Atan2, but a point straight left returns -π where Atan2 gives π. A point equal to
		/// center throws ArgumentException.
		/// </summary>
		public static double Angle(PointF center, PointF p)
		{
			if (p.Y == center.Y)
			{
				if (p.X < center.X)
					return -Math.PI;
				if (p.X > center.X)
					return 0;
				throw new ArgumentException();
			}

			if (p.X == center.X)
				return p.Y < center.Y ? -Math.PI/2 : Math.PI/2;

			double alfa = Math.Atan2(p.Y - center.Y, p.X - center.X);
			return alfa;
		}

		/// <summary>
		/// The offset that pulls the rectangle back along angle by the overshoot dist - radius, or
		/// (0,0) if it already fits. Example: dist 12, radius 10, angle 0 gives (-2,0).
		/// </summary>
		public static PointF FitRectangleInCircle(RectangleF rect, PointF center, float radius, double angle)
		{
			float dist = FindFarCorner(center, rect);

			PointF nuC = new PointF();
			if (dist > radius) 
			{
				nuC.X = (float)(-(Math.Cos(angle) * (dist - radius)));
				nuC.Y = (float)(-(Math.Sin(angle) * (dist - radius)));
			} 
			return nuC;
		}
		public static long TimerStart()
		{
			long lS;
			QueryPerformanceCounter(out lS);
			return lS;
		}

		public static string TimerStop(long lStart)
		{
			long lS;
			QueryPerformanceCounter(out lS);
		
			// Multiplies by 1000 before dividing, so short spans are not truncated to zero. For
			// example, 3,000,000 ticks at 10,000,000 per second gives 300 ms.
			long lElapsed = ((lS - lStart) * 1000) / lv;

			return string.Format("{0} ms", lElapsed);
		}



		/// <summary>
		/// Widens to long so value times multiplier cannot overflow int before the divide; the
		/// quotient truncates toward zero.
		/// </summary>
		internal static int MultiplyThenDivide(int value, int multiplier, int divisor)
		{
			long lValue = (long)value * multiplier;
			lValue /= divisor;
			return (int)lValue;
		}

		/// <summary>
		/// Expects "x,y"; any parts after the second are ignored.
		/// </summary>
		internal static PointF ParseCoordinatePair(string value)
		{
			string[] coords = value.Split(new Char[] {','});
			PointF point = new PointF(VectorUtils.ParseFloat(coords[0]), VectorUtils.ParseFloat(coords[1]));
			return point;
		}

		/// <summary>
		/// Can trim the longer side to a square centred in the original box. Then it rounds width
		/// and height down to multiples of 4, which shrinks from the right and bottom. Example:
		/// 10,0,110,50 squared gives x 40 and 50x50, then 48x48, radius 24 and centre 64,24.
		/// </summary>
		internal static void MakeSquareAndCenter(ref Rectangle rect, out int centerX, out int centerY, out int radiusX, out int radiusY, bool makeSquare)
		{
			if (makeSquare)
			{
				if (rect.Width >= rect.Height)
				{
					int iDiff = (rect.Width - rect.Height) / 2;
					rect.Width = rect.Height;
					rect.X = rect.X + iDiff;
				}
				else
				{
					int iDiff = (rect.Height - rect.Width) / 2;
					rect.Height = rect.Width;
					rect.Y = rect.Y + iDiff;
				}
			}

			rect.Width = rect.Width - (rect.Width % 4);
			rect.Height = rect.Height - (rect.Height % 4);
			radiusX = rect.Width / 2;
			radiusY = rect.Height / 2;
			centerX = (rect.Right + rect.Left) / 2;
			centerY = (rect.Top + rect.Bottom) / 2;
		}

		internal static double NaNToZero(double value)
		{
			if (!double.IsNaN(value))
			{
				return value;
			}

			return 0.0;
		}

		/// <summary>
		/// Returns the value after the first '=' at or after startIndex. A braced value keeps its
		/// braces, as "K={a,b}" gives "{a,b}"; otherwise it runs to the next ',' or '}', as
		/// "Key=Abc,X=1" gives "Abc".
		/// </summary>
		internal static string ExtractMarkupValue(string text, int startIndex)
		{
			int iStart = text.IndexOf('=', startIndex) + 1;
			int iEnd;
			if (text[iStart] == '{')
				iEnd = text.IndexOf('}', iStart) + 1;
			else
				iEnd = text.IndexOfAny(new char[] { ',', '}' }, iStart);
			return text.Substring(iStart, iEnd - iStart);
		}

		/// <summary>
		/// Axis-aligned bounds of the points; null gives RectangleF.Empty. For thickness above 1,
		/// the minimum edges move out by half the thickness and the maximum edges by the full
		/// thickness.
		/// </summary>
		public static RectangleF Bounds(Point[] points, float strokeThickness)
		{
			if (points == null)
				return RectangleF.Empty;

			float minX = float.MaxValue;
			float minY = float.MaxValue;
			float maxX = float.MinValue;
			float maxY = float.MinValue;

			for (int i = 0; i < points.Length; i++)
			{
				Point point = points[i];
				minX = Math.Min(minX, point.X); 
				minY = Math.Min(minY, point.Y); 

				maxX = Math.Max(maxX, point.X); 
				maxY = Math.Max(maxY, point.Y); 
			}

			if (strokeThickness > 1)
			{
				minX -= strokeThickness/2;
				minY -= strokeThickness/2;
				maxX += strokeThickness;
				maxY += strokeThickness;		
			}

			return new RectangleF(minX, minY, maxX - minX, maxY - minY);
		}

		/// <summary>
		/// Same as the Point overload, without the null check.
		/// </summary>
		public static RectangleF Bounds(PointF[] points, float strokeThickness)
		{
			float minX = float.MaxValue;
			float minY = float.MaxValue;
			float maxX = float.MinValue;
			float maxY = float.MinValue;

			for (int i = 0; i < points.Length; i++)
			{
				PointF point = points[i];
				minX = Math.Min(minX, point.X); 
				minY = Math.Min(minY, point.Y); 

				maxX = Math.Max(maxX, point.X); 
				maxY = Math.Max(maxY, point.Y); 
			}

			if (strokeThickness > 1)
			{
				minX -= strokeThickness/2;
				minY -= strokeThickness/2;
				maxX += strokeThickness;
				maxY += strokeThickness;		
			}

			return new RectangleF(minX, minY, maxX - minX, maxY - minY);
		}

		public static float ParseFloat(string value)
		{
			return float.Parse(value, CultureInfo.InvariantCulture);
		}

		public static double ParseDouble(string value)
		{
			return double.Parse(value, CultureInfo.InvariantCulture);
		}
	}
}
