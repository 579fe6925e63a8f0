/*
 * Projects 3D chart coordinates onto the 2D plot and paints shaded solids through an IGraphicsEx:
 * planes, ribbons, cuboids, cylinders, cones, pyramids, spheres and pie slices. SelectView has to
 * run before any projection, because it works out the depth range, scale and offset that Transform
 * applies to every point. SelectColor then caches the pens and brushes for one base color: a side
 * shade, a top shade and a back shade. The painting methods pick one of these per face by testing
 * that face's normal, and the cache lives until the color changes, EndPaint runs or the engine is
 * disposed. When the attributes are not rotated, a fixed oblique projection replaces the rotate,
 * perspective, scale and offset steps.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

using SysaVo.WinForms.Internal;
using ChartFX.WinForms.Internal;

using Rectangle = System.Drawing.Rectangle;
using Math = System.Math;
namespace ChartFX.WinForms
{
	/// <summary>
	/// One instance keeps view state written by SelectView and GDI objects cached by SelectColor,
	/// and every drawing call reads both, so the order of those calls matters.
	/// </summary>
	internal sealed class Engine3D : IEngine3D, IDisposable
	{
		/// <summary>
		/// Both skews apply to z in the non-rotated projection, where depth moves a point right and
		/// up. For example, z = 100 shifts x by +35 and y by -35.
		/// </summary>
		internal const double ProjectionSkewX = 0.35355;
		internal const double ProjectionSkewY = 0.35355;
		/// <summary>
		/// Upper bound on ring points for Pyramid; the ring arrays are allocated at this size and
		/// BuildRing clamps slice counts to it.
		/// </summary>
		private const int maxSlices = 32;

		/// <summary>
		/// Shared with the caller and never copied, so later changes to angles, perspective or
		/// shadow affect the next projection.
		/// </summary>
		private Attributes3D attributes;

		/// <summary>
		/// Screen center of the plot rectangle, set by SelectView; the rotated projection rotates
		/// points about it.
		/// </summary>
		private int screenCenterX;
		private int screenCenterY;
		/// <summary>
		/// Shrink ratios, at most 1, that make the projected box fit the plot. They stay 1 until
		/// SelectView computes them.
		/// </summary>
		private double scaleX;
		private double scaleY;
		/// <summary>
		/// Pixel shifts that center the scaled projection inside the plot; they are added last in
		/// Transform.
		/// </summary>
		private int offsetX;
		private int offsetY;
		/// <summary>
		/// Range of transformed z over the eight plot box corners, used by ApplyPerspective to turn
		/// depth into a 0..1 fraction.
		/// </summary>
		private int maxDepth;
		private int minDepth;
		/// <summary>
		/// Set only on engines built by GetMonochrome; it forces the Shadow property to report
		/// None.
		/// </summary>
		private bool monochromeShading;
		/// <summary>
		/// Color of the last SelectColor call, compared to skip rebuilding the cache.
		/// ReleaseGdiObjects resets it to Empty so the next call always rebuilds.
		/// </summary>
		private Color baseColor;
		/// <summary>
		/// Shaded face brushes. bottomBrush stays null whenever SelectColor picks no top shade, and
		/// Plane, PlaneSequence and Sphere take that as "draw unshaded".
		/// </summary>
		private Brush backBrush;
		private Brush bottomBrush;
		private Brush leftBrush;
		/// <summary>
		/// Created only for flat drawing with a raised border; PaintFace draws a raised edge only
		/// when shadowPen is set.
		/// </summary>
		private Pen highlightPen;
		private Pen shadowPen;
		private Pen borderPen;
		private Pen bottomPen;
		private Pen leftPen;
		private Pen backPen;
		/// <summary>
		/// Screen position left by MoveTo3D or the previous LineTo3D, the start of the next
		/// LineTo3D segment.
		/// </summary>
		private Point current;
		/// <summary>
		/// Built on first use and kept, because its shade, base, shade profile never changes.
		/// </summary>
		private Blend sideBlend;

		/// <summary>
		/// The engine is constructed before the angles are set. It holds the same Attributes3D
		/// object, so the zero angles and the reset flags apply to it.
		/// </summary>
		internal static Engine3D CreateDefault()
		{
			Attributes3D attr = new Attributes3D(null);
			Engine3D engine = new Engine3D(attr);
			attr.AngleX = 0;
			attr.AngleY = 0;
			attr.ResetRotated();
			attr.ResetEnabled();
			return engine;
		}

		public Engine3D(Attributes3D attributes)
		{
			this.attributes = attributes;
			scaleX = 1.0;
			scaleY = 1.0;
		}

		/// <summary>
		/// Returns this when shadows are already off. Otherwise the copy shares the view geometry
		/// but none of the cached pens or brushes, so SelectColor must be called on it before
		/// painting.
		/// </summary>
		public IEngine3D GetMonochrome()
		{
			if (((IEngine3D) this).Shadow == Shadow.None)
				return this;

			Engine3D engine = new Engine3D(attributes.CloneWithoutShadow());
			engine.screenCenterX = screenCenterX;
			engine.screenCenterY = screenCenterY;
			engine.scaleX = scaleX;
			engine.scaleY = scaleY;
			engine.offsetX = offsetX;
			engine.offsetY = offsetY;
			engine.maxDepth = maxDepth;
			engine.minDepth = minDepth;
			engine.monochromeShading = true;
			return engine;
		}

		void IDisposable.Dispose()
		{
			// Releases only the pens and brushes cached by SelectColor.
			ReleaseGdiObjects();
		}

		int IEngine3D.AngleX
		{
			get
			{
				return attributes.AngleX;
			}
		}

		int IEngine3D.AngleY
		{
			get
			{
				return attributes.AngleY;
			}
		}

		bool IEngine3D.Rotated
		{
			get
			{
				return attributes.Rotated;
			}
		}

		Shadow IEngine3D.Shadow
		{
			// A monochrome engine reports no shadow whatever its attributes hold, which keeps
			// SelectColor and the solids on their unshaded paths.
			get
			{
				if (monochromeShading)
					return Shadow.None;

				return attributes.Shadow;
			}
		}

		/// <summary>
		/// Projects a copy, so the caller's point is left unchanged even though it is passed by
		/// ref. With the engine disabled, z is dropped and x and y pass through as they are.
		/// </summary>
		public Point Project(ref Point3D point)
		{
			if (!attributes.Enabled)
				return new Point(point.x, point.y);

			Point3D projected = point;
			Transform(ref projected);
			return new Point(projected.x, projected.y);
		}

		/// <summary>
		/// Projects only the first count points; count must not exceed the array length.
		/// </summary>
		public Point[] ProjectPoints(Point3D[] points, int count)
		{
			Point[] result = new Point[count];
			for (int i = 0; i < count; i++)
				result[i] = Project(ref points[i]);

			return result;
		}

		/// <summary>
		/// Transforms in place. The rotated path moves the origin to the screen center with y
		/// pointing up, rotates and applies perspective, moves back, then scales and offsets. The
		/// oblique path shifts x and y by depth; point (100,50,40) becomes (114,36).
		/// </summary>
		public void Transform(ref Point3D point)
		{
			if (attributes.Rotated)
			{
				// Centering first makes the rotation and perspective shrink act about the middle
				// of the plot, not the device origin.
				point.x = point.x - screenCenterX;
				point.y = screenCenterY - point.y;
				attributes.RotatePoint(ref point);
				ApplyPerspective(ref point);
				point.x = point.x + screenCenterX;
				point.y = screenCenterY - point.y;
				ApplyScale(ref point);
				point.x = point.x + offsetX;
				point.y = point.y + offsetY;
			}
			else
			{
				int z = point.z;
				// The two skew products cancel exactly, so z keeps its value; only x and y take
				// the skew.
				point.z = point.z + (int) (- point.x * ProjectionSkewX + point.x * ProjectionSkewY);
				point.x = point.x + (int) (z * ProjectionSkewX);
				point.y = point.y - (int) (z * ProjectionSkewY);
			}
		}

		/// <summary>
		/// Does nothing; view setup happens entirely in SelectView.
		/// </summary>
		public void Resize(ref Rectangle bounds, int depth, int front, int back)
		{
		}

		/// <summary>
		/// Fits the projected plot box into plot. It projects the box's eight corners with unit
		/// scale and zero offset, measures their extent, then stores a shrink ratio and a centering
		/// offset for later Transform calls.
		/// </summary>
		public void SelectView(ref Rectangle outer, ref Rectangle plot, int front, int back)
		{
			Point3D[] points = new Point3D[8];

			double ratioX = 0;
			double ratioY = 0;
			// Scale and offset are reset before projecting, so the measured extent is the raw
			// projection and not the result of the previous view.
			scaleY = scaleX = 1;
			offsetY = offsetX = 0;
			screenCenterX = (plot.Right + plot.Left) / 2;
			screenCenterY = (plot.Top + plot.Bottom) / 2;
			// Corners 0-3 form the top face (0 left-front, 1 left-back, 2 right-back, 3
			// right-front); the loop below copies them to plot.Bottom as corners 4-7.
			points[0].x = points[1].x = plot.Left;
			points[0].y = points[1].y = points[2].y = points[3].y = plot.Top;
			points[0].z = points[3].z = front;
			points[1].z = points[2].z = back;
			points[2].x = points[3].x = plot.Right;
			for (int i = 4; i < 8; i++)
			{
				points[i].x = points[i - 4].x;
				points[i].z = points[i - 4].z;
				points[i].y = plot.Bottom;
			}

			// The first corner seeds every extreme, which is what lets the loop use else-if for
			// each min/max pair.
			Transform(ref points[0]);

			maxDepth = minDepth = points[0].z;

			int left = points[0].x;
			int right = points[0].x;
			int top = points[0].y;
			int bottom = points[0].y;

			for (int i = 1; i < 8; i++)
			{
				Transform(ref points[i]);

				if (points[i].x > right)
					right = points[i].x;
				else if (points[i].x < left)
					left = points[i].x;

				if (points[i].y > bottom)
					bottom = points[i].y;
				else if (points[i].y < top)
					top = points[i].y;

				if (points[i].z > maxDepth)
					maxDepth = points[i].z;
				else if (points[i].z < minDepth)
					minDepth = points[i].z;
			}

			// The ratio is plot size over projected size. For example, a 400 px wide plot whose
			// box projects 500 px wide gives 0.8.
			if (left != right)
				ratioX = (double) plot.Width / (double) (right - left);

			if (top != bottom)
				ratioY = (double) plot.Height / (double) (bottom - top);

			// Capped at 1, so a projection that already fits is never enlarged.
			ratioX = Math.Min(ratioX, 1.0);
			ratioY = Math.Min(ratioY, 1.0);
			left = (int) (ratioX * left);
			right = (int) (ratioX * right);
			top = (int) (ratioY * top);
			bottom = (int) (ratioY * bottom);
			// Averages the left and right gaps left by the scaled extent. For plot 0..400 with
			// scaled extent -20..380, offsetX = (20 + 20) / 2 = 20.
			offsetX = (plot.Left - left + plot.Right - right) / 2;
			offsetY = (plot.Bottom - bottom + plot.Top - top) / 2;
			scaleX = ratioX;
			scaleY = ratioY;
		}

		/// <summary>
		/// Transforms a direction vector with no centering, scaling or offset, and reports whether
		/// its z faces the viewer (negative). Non-rotated example: (100,0,0) gives z = -50,
		/// visible; (0,-100,0) gives z = +75, hidden.
		/// </summary>
		public bool IsVisible(int x, int y, int z, out Point3D result)
		{
			if (!attributes.Rotated)
			{
				result.x = (int) (x * ProjectionSkewX);
				result.y = (int) (y * ProjectionSkewY);
				result.z = - x / 2 + z - y * 3 / 4;
			}
			else
			{
				result.x = x; result.y = y; result.z = z;
				attributes.RotatePoint(ref result);
				ApplyPerspective(ref result);
			}

			return result.z < 0;
		}

		/// <summary>
		/// Projects the first three points and takes the normal of the triangle they span. The sign
		/// of normal.z depends on their winding, so callers must list face vertices in a consistent
		/// order. Plane and PlaneSequence also use normal.x to choose between two shades.
		/// </summary>
		public bool IsPlaneVisible(Point3D[] points, out Point3D normal)
		{
			Point3D[] transformed = new Point3D[3];
			for (int i = 0; i < 3; i++)
			{
				transformed[i] = points[i];
				Transform(ref transformed[i]);
			}

			normal.x =
				transformed[0].y * (transformed[1].z - transformed[2].z) +
				transformed[1].y * (transformed[2].z - transformed[0].z) +
				transformed[2].y * (transformed[0].z - transformed[1].z);
			normal.y =
				transformed[0].z * (transformed[1].x - transformed[2].x) +
				transformed[1].z * (transformed[2].x - transformed[0].x) +
				transformed[2].z * (transformed[0].x - transformed[1].x);
			normal.z =
				transformed[0].x * (transformed[2].y - transformed[1].y) +
				transformed[1].x * (transformed[0].y - transformed[2].y) +
				transformed[2].x * (transformed[1].y - transformed[0].y);

			return normal.z < 0;
		}

		public void BeginPaint()
		{
		}

		/// <summary>
		/// Emptying the cache here means the next paint must call SelectColor again; the reset
		/// baseColor guarantees it rebuilds.
		/// </summary>
		public void EndPaint()
		{
			ReleaseGdiObjects();
		}

		/// <summary>
		/// Builds the pens and brushes for color. Every mode gets a border pen; the rest depends on
		/// whether 3D is enabled, the shadow mode and rotation. Whichever brushes stay null tell
		/// the painting methods to fall back to the caller's brush.
		/// </summary>
		public void SelectColor(IGraphicsEx graphics, Brush brush, Color color, BorderEffect border)
		{
			// Returns before looking at brush or border, so a repeated color keeps the objects
			// made for the earlier call's brush and border.
			if (baseColor == color)
			{
				return;
			}

			ReleaseGdiObjects();

			baseColor = color;
			borderPen = null;

			if (brush == null)
				borderPen = new Pen(color);
			else
				borderPen = new Pen(brush);

			// Flat drawing without a raised border needs nothing beyond the border pen.
			if (!attributes.Enabled && border != BorderEffect.Raised)
				return;

			// 3D with shadows off gets a single side shade in the plain color. bottomBrush stays
			// null, so faces are drawn with the caller's brush.
			if (attributes.Enabled && ((IEngine3D) this).Shadow == Shadow.None)
			{
				leftBrush = new SolidBrush(color);
				leftPen = new Pen(leftBrush);
				return;
			}

			// Flat raised borders use a light and a dark edge pen from the face shades, and no
			// face brushes.
			if (!attributes.Enabled)
			{
				if (border != BorderEffect.Raised)
					return;

				Color lightColor, shadeColor, darkColor, brightColor;
				BorderColors.GetFaceShades(color, out lightColor, out shadeColor, out darkColor, out brightColor);
				highlightPen = new Pen(lightColor);
				shadowPen = new Pen(darkColor);
				return;
			}

			// Fixed shadows, and the unrotated oblique view, use a fixed light top shade and a
			// dark side shade. backBrush stays null here.
			if (((IEngine3D) this).Shadow == Shadow.Fixed || !attributes.Rotated)
			{
				Color topColor, sideColor;
				BorderColors.GetLightAndDark(color, out topColor, out sideColor);
				leftBrush = new SolidBrush(sideColor);
				bottomBrush = new SolidBrush(topColor);
			}
			else
			{
				// calculate dark colors
				int red = color.R;
				int green = color.G;
				int blue = color.B;
				int alpha = color.A;

				Point3D tpoint;

				IsVisible(50, 0, 0, out tpoint);
				tpoint.z = Math.Abs(tpoint.z) + 50;
				leftBrush = new SolidBrush(Color.FromArgb(alpha, red*tpoint.z/100, green*tpoint.z/100, blue*tpoint.z/100));

				IsVisible(0, -50, 0, out tpoint);
				tpoint.z = Math.Abs(tpoint.z) + 50;
				bottomBrush = new SolidBrush(Color.FromArgb(alpha, red*tpoint.z/100, green*tpoint.z/100, blue*tpoint.z/100));

				IsVisible(0, 0, -50, out tpoint);
				tpoint.z = Math.Abs(tpoint.z) + 50;
				backBrush = new SolidBrush(Color.FromArgb(alpha, red*tpoint.z/100, green*tpoint.z/100, blue*tpoint.z/100));
				backPen = new Pen(backBrush);
			}

			// Reached only by the shaded branches above, after both brushes exist.
			leftPen = new Pen(leftBrush);
			bottomPen = new Pen(bottomBrush);
		}

		/// <summary>
		/// Fills one polygon. When shading is on, it tests the face normal: a hidden face is
		/// skipped unless back is set, and then takes the side shade. A visible face with negative
		/// normal.x takes the top shade, and any other visible face takes the side shade.
		/// </summary>
		public void Plane(IGraphicsEx graphics, Point3D[] points, int count, bool back, Brush brush, Pen pen)
		{
			Brush faceBrush;
			Pen facePen;

			if (bottomBrush == null)
			{
				faceBrush = brush;
				facePen = borderPen;
			}
			else
			{
				Point3D normal;
				if (!IsPlaneVisible(points, out normal))
				{
					if (!back)
						return;

					faceBrush = leftBrush;
					facePen = leftPen;
				}
				else if (normal.x < 0)
				{
					faceBrush = bottomBrush;
					facePen = backPen;
				}
				else
				{
					faceBrush = leftBrush;
					facePen = bottomPen;
				}

				// A shade that SelectColor did not create falls back to the caller's brush and the
				// border pen.
				if (faceBrush == null)
				{
					faceBrush = brush;
					facePen = borderPen;
				}
			}

			// The caller's pen goes to PaintFace as its outline, and the default Face carries no
			// raised border.
			PaintFace(graphics, points, count, faceBrush, facePen, pen, default(Face));
		}

		/// <summary>
		/// Extrudes a polyline of screen intersections by depth into a closed ribbon between z and
		/// z + depth, choosing one shade for the whole ribbon from a test triangle on its first
		/// segment.
		/// </summary>
		public void PlaneSequence(
			IGraphicsEx graphics,
			Point[] intersections,
			int numIntersections,
			int z,
			int depth,
			bool back,
			Brush brush, Pen pen)
		{
			Brush faceBrush;
			Pen facePen;

			if (bottomBrush == null)
			{
				faceBrush = brush;
				facePen = borderPen;
			}
			else
			{
				// The test triangle uses the first two intersections. The vertex that gets the
				// depth depends on their x order, which keeps the winding, and so the meaning of
				// the normal's sign, consistent.
				Point3D[] plane = new Point3D[3];
				plane[0] = new Point3D(intersections[1].X, intersections[1].Y, z);
				plane[1] = new Point3D(intersections[0].X, intersections[0].Y, z);
				plane[2] = plane[1];

				if (intersections[1].X <= intersections[0].X)
					plane[1].z = plane[1].z + depth;
				else
					plane[2].z = plane[2].z + depth;

				Point3D normal;
				if (!IsPlaneVisible(plane, out normal))
				{
					faceBrush = leftBrush;
					facePen = leftPen;
				}
				else if (normal.x < 0)
				{
					faceBrush = back ? backBrush : bottomBrush;
					facePen = backPen;
				}
				else
				{
					faceBrush = back ? bottomBrush : leftBrush;
					facePen = bottomPen;
				}

				if (faceBrush == null)
				{
					faceBrush = brush;
					facePen = borderPen;
				}
			}

			// Front edge forward, back edge reversed, so the outline closes without crossing. With
			// three intersections the order is 0,1,2 at z, then 2,1,0 at z + depth.
			Point3D[] polygon = new Point3D[numIntersections * 2];
			int length = 0;
			for (int i = 0; i < numIntersections; i++)
				polygon[length++] = new Point3D(intersections[i].X, intersections[i].Y, z);

			for (int i = numIntersections - 1; i >= 0; i--)
				polygon[length++] = new Point3D(intersections[i].X, intersections[i].Y, z + depth);

			PaintFace(graphics, polygon, length, faceBrush, facePen, pen, default(Face));
		}

		public void Polygon3D(IGraphicsEx graphics, Point3D[] points, int count, Brush brush, Pen pen)
		{
			Point[] screen = ProjectPoints(points, count);
			graphics.PaintPolygon(brush, pen, screen);
		}

		/// <summary>
		/// Projects the face, then fills or outlines it. The low 16 bits of face carry a
		/// BorderEffect; when it is Raised and a shadow pen was cached, the first edge is redrawn
		/// one pixel down-right as a shadow line.
		/// </summary>
		public void PaintFace(IGraphicsEx graphics, Point3D[] points, int count, Brush brush, Pen pen, Pen outline, Face face)
		{
			Point[] screen = new Point[count];
			BorderEffect border = (BorderEffect) ((int) face & 0xFFFF);
			for (int i = 0; i < count; i++)
			{
				screen[i] = Project(ref points[i]);
			}

			// Without an outline, the fill uses the face pen, and only when the graphics has fill
			// smoothing turned on.
			if ((graphics.Smooth & SmoothFlags.Fill) != 0 && outline == null)
			{
				graphics.PaintPolygon(brush, pen, screen);
			}

			if (border != BorderEffect.Raised)
			{
				if (outline != null)
					graphics.PaintPolygon(brush, outline, screen);
				return;
			}

			if (shadowPen == null)
				return;

			Point[] edge = new Point[2];
			edge[0] = screen[0];
			edge[1] = screen[1];
			// The shadow line is skipped when the first edge rises on screen (its first point is
			// above its second).
			if (screen[0].Y < screen[1].Y)
				return;

			edge[0].Offset(1, 1);
			edge[1].Offset(1, 1);
			graphics.DrawPolygonBorder(shadowPen, edge);
		}

		public void DrawLine(IGraphicsEx graphics, Pen pen, int x1, int y1, int z1, int x2, int y2, int z2)
		{
			Point3D point;
			point.x = x1; point.y = y1; point.z = z1;
			Point screen1 = Project(ref point);
			Point3D point2;
			point2.x = x2; point2.y = y2; point2.z = z2;
			Point screen2 = Project(ref point2);
			graphics.DrawLine(pen, screen1.X, screen1.Y, screen2.X, screen2.Y);
		}

		/// <summary>
		/// Only moves the pen position; nothing is drawn until LineTo3D.
		/// </summary>
		public void MoveTo3D(IGraphicsEx graphics, int x, int y, int z)
		{
			Point3D point;
			point.x = x;
			point.y = y;
			point.z = z;

			current = Project(ref point);
		}

		/// <summary>
		/// Draws from the stored position and then advances it, so successive calls draw a
		/// connected polyline.
		/// </summary>
		public void LineTo3D(IGraphicsEx graphics, Pen pen, int x, int y, int z)
		{
			Point3D point;
			point.x = x;
			point.y = y;
			point.z = z;

			Point screen = Project(ref point);

			graphics.DrawLine(pen, current.X, current.Y, screen.X, screen.Y);

			current = screen;
		}

		/// <summary>
		/// Paints the requested faces of an axis-aligned box. Front and back are tested by
		/// normal.z, the others by IsPlaneVisible, so only faces turned toward the viewer are
		/// drawn. A fill brush, when given, replaces the top shade for vertical bars and the side
		/// shade for horizontal ones.
		/// </summary>
		public void Cuboid(IGraphicsEx graphics, Point3D from, Point3D to, Brush brush, Pen pen, Brush fill, Face faces, Flag3D flags)
		{
			Point3D[] face = new Point3D[4];
			Point3D normal;
			Brush faceBrush;
			Pen facePen;

			if ((flags & Flag3D.Horizontal) != 0)
			{
				// For horizontal bars the Top/Bottom bits move down two places and the Left/Right
				// bits move up two, swapping the pairs. This relies on each pair sitting two bit
				// positions from the other in Face.
				faces = (faces & ~(Face.Left | Face.Right | Face.Top | Face.Bottom)) |
					(Face) (((int) (faces & (Face.Top | Face.Bottom)) >> 2) | ((int) (faces & (Face.Left | Face.Right)) << 2));
			}

			// After normalizing, from is the minimum corner on every axis, which the face vertex
			// orders below rely on.
			if (from.x > to.x)
				BorderColors.Swap(ref from.x, ref to.x);
			if (from.z > to.z)
				BorderColors.Swap(ref from.z, ref to.z);
			if (from.y > to.y)
				BorderColors.Swap(ref from.y, ref to.y);

			int bottom = to.y;
			int top = from.y;
			Pen outline = pen;
			Brush sideBrush = leftBrush;
			Pen sidePen = leftPen;
			Brush topBrush = bottomBrush;
			Pen topPen = bottomPen;
			Pen fillPen = null;

			// The pen made here is owned by this call and disposed at the end.
			if (fill != null)
			{
				fillPen = new Pen(fill);
				if ((flags & Flag3D.Horizontal) == 0)
				{
					topBrush = fill;
					topPen = fillPen;
				}
				else
				{
					sideBrush = fill;
					sidePen = fillPen;
				}
			}

			// A box with zero width skips the front, back, top and bottom faces; only the side
			// faces can still be drawn.
			if (from.x != to.x)
			{
				if (backBrush == null)
				{
					faceBrush = brush;
					facePen = borderPen;
				}
				else
				{
					faceBrush = backBrush;
					facePen = backPen;
				}

				// draw front and back faces

				face[0].x = face[3].x = from.x;
				face[1].x = face[2].x = to.x;
				face[0].y = from.y;
				face[1].y = top;
				face[2].y = to.y;
				face[3].y = bottom;

				if ((faces & Face.Front) != 0)
				{
					for (int i = 0; i < 4; i++)
						face[i].z = from.z;

					IsPlaneVisible(face, out normal);
					// Front faces use normal.z <= 0 and back faces > 0, so a face seen exactly
					// edge-on is drawn as the front.
					if (normal.z <= 0)
						PaintFace(graphics, face, 4, faceBrush, facePen, outline, faces);
				}

				if ((faces & Face.Back) != 0)
				{
					for (int i = 0; i < 4; i++)
						face[i].z = to.z;

					IsPlaneVisible(face, out normal);
					if (normal.z > 0)
						PaintFace(graphics, face, 4, faceBrush, facePen, outline, faces);
				}

				// draw top and bottom faces

				if (attributes.Enabled && from.z != to.z)
				{
					if (topBrush == null)
					{
						faceBrush = brush;
						facePen = borderPen;
					}
					else
					{
						faceBrush = topBrush;
						facePen = topPen;
					}

					face[0].x = face[1].x = from.x;
					face[2].x = face[3].x = to.x;

					if ((faces & Face.Top) != 0)
					{
						face[0].z = face[3].z = from.z;
						face[1].z = face[2].z = to.z;
						face[0].y = face[1].y = from.y;
						face[2].y = face[3].y = top;

						if (IsPlaneVisible(face, out normal))
							PaintFace(graphics, face, 4, faceBrush, facePen, outline, faces);
					}

					if ((faces & Face.Bottom) != 0)
					{
						face[0].z = face[3].z = to.z;
						face[1].z = face[2].z = from.z;
						face[0].y = face[1].y = bottom;
						face[2].y = face[3].y = to.y;

						if (IsPlaneVisible(face, out normal))
							PaintFace(graphics, face, 4, faceBrush, facePen, outline, faces);
					}
				}
			}

			// draw right and left faces

			if (attributes.Enabled && from.z != to.z)
			{
				if (sideBrush == null)
				{
					faceBrush = brush;
					facePen = borderPen;
				}
				else
				{
					faceBrush = sideBrush;
					facePen = sidePen;
				}

				face[0].z = face[3].z = from.z;
				face[1].z = face[2].z = to.z;

				if ((faces & Face.Right) != 0)
				{
					for (int i = 0; i < 4; i++)
						face[i].x = to.x;

					face[0].y = face[1].y = top;
					face[2].y = face[3].y = to.y;

					if (IsPlaneVisible(face, out normal))
						PaintFace(graphics, face, 4, faceBrush, facePen, outline, faces);
				}

				if ((faces & Face.Left) != 0)
				{
					for (int i = 0; i < 4; i++)
						face[i].x = from.x;

					face[0].y = face[1].y = from.y;
					face[2].y = face[3].y = bottom;

					IsPlaneVisible(face, out normal);
					if (normal.z > 0)
						PaintFace(graphics, face, 4, faceBrush, facePen, outline, faces);
				}
			}

			if (fill != null)
			{
				fillPen.Dispose();
			}
		}

		public void EraseBkgnd(IGraphicsEx graphics, Color color)
		{
		}

		/// <summary>
		/// Turns the point a quarter turn about the center in the x-y plane. With center (10,10),
		/// point (12,10) becomes (10,12). Pyramid uses it to build horizontal solids as vertical
		/// ones and turn them back.
		/// </summary>
		static void RotateX(ref Point3D point, int centerX, int centerY)
		{
			int b = point.x;
			int c = point.y;

			point.x = centerX + (centerY - c);
			point.y = centerY - (centerX - b);
		}

		static void RotateX(ref Point point, int centerX, int centerY)
		{
			int b = point.X;
			int c = point.Y;

			point.X = centerX + (centerY - c);
			point.Y = centerY - (centerX - b);
		}

		/// <summary>
		/// Shrinks x and y toward the origin in proportion to depth. The factor falls from 1 at
		/// minDepth to 1 - Perspective/200 at maxDepth; Perspective 40 at maxDepth gives 0.8.
		/// Transform calls this while coordinates are centered, so the shrink pulls toward the plot
		/// center.
		/// </summary>
		internal void ApplyPerspective(ref Point3D point)
		{
			if (attributes.Perspective == 0)
				return;

			// A flat depth range would divide by zero, so perspective is skipped.
			if (maxDepth - minDepth != 0)
			{
				double changeSize = attributes.Perspective / 200.0;
				double factor = 1 - (point.z - minDepth) * changeSize / (maxDepth - minDepth);

				point.x = (int) (point.x * factor);
				point.y = (int) (point.y * factor);
			}
		}

		internal void ApplyScale(ref Point3D point)
		{
			point.x = (int) (point.x * scaleX);
			point.y = (int) (point.y * scaleY);
		}

		/// <summary>
		/// Disposes and nulls each cached pen and brush. A second call finds them all null and only
		/// resets the color.
		/// </summary>
		internal void ReleaseGdiObjects()
		{
			if (borderPen != null)
			{
				borderPen.Dispose();
				borderPen = null;
			}

			if (leftPen != null)
			{
				leftPen.Dispose();
				leftPen = null;
			}

			if (bottomPen != null)
			{
				bottomPen.Dispose();
				bottomPen = null;
			}

			if (backPen != null)
			{
				backPen.Dispose();
				backPen = null;
			}

			if (highlightPen != null)
			{
				highlightPen.Dispose();
				highlightPen = null;
			}

			if (shadowPen != null)
			{
				shadowPen.Dispose();
				shadowPen = null;
			}

			if (bottomBrush != null)
			{
				bottomBrush.Dispose();
				bottomBrush = null;
			}

			if (backBrush != null)
			{
				backBrush.Dispose();
				backBrush = null;
			}

			if (leftBrush != null)
			{
				leftBrush.Dispose();
				leftBrush = null;
			}

			baseColor = Color.Empty;
		}

		private static bool IsBetween(int value, int bound1, int bound2)
		{
			if (value < bound1)
				return value >= bound2;

			return value <= bound2 || value <= bound1;
		}

		/// <summary>
		/// Clips a polygon to the band minY..maxY and returns the new vertex count. It returns 0
		/// when every vertex is above minY or every vertex is below maxY. Result must have room for
		/// up to twice count points.
		/// </summary>
		internal static int ClipPolygon(Point3D[] source, Point3D[] result, int minY, int maxY, int count)
		{
			bool allAbove = true;
			bool allBelow = true;

			for (int i = 0; i < count; i++)
			{
				if (source[i].y >= minY)
					allAbove = false;

				if (source[i].y <= maxY)
					allBelow = false;
			}

			if (allAbove || allBelow)
				return 0;

			int numVisible = 0;

			for (int i = 0; i < count; i++)
			{
				// Vertices inside the band are copied unchanged.
				if (source[i].y <= maxY && source[i].y >= minY)
				{
					result[numVisible] = source[i];
					numVisible++;
					continue;
				}

				// An outside vertex is replaced by where its edges to the previous and next
				// vertices cross the nearer limit. With prev (0,0), this vertex (10,20) and limit
				// 10, x = 10*10/20 + 0 = 5; z is interpolated the same way.
				int limit = (source[i].y > maxY) ? maxY : minY;
				int prev = i - 1;
				if (prev < 0)
					prev = count - 1;

				int next = (i + 1) % count;

				// Horizontal edges have no crossing and would divide by zero, so they are skipped.
				if (source[i].y - source[prev].y != 0)
				{
					result[numVisible].x = (limit - source[prev].y) * (source[i].x - source[prev].x) / (source[i].y - source[prev].y) + source[prev].x;
					result[numVisible].y = limit;
					result[numVisible].z = (limit - source[prev].y) * (source[i].z - source[prev].z) / (source[i].y - source[prev].y) + source[prev].z;

					if (IsBetween(result[numVisible].x, source[prev].x, source[i].x) &&
						IsBetween(result[numVisible].z, source[prev].z, source[i].z))
						numVisible++;
				}

				if (source[i].y - source[next].y != 0)
				{
					result[numVisible].x = (limit - source[next].y) * (source[i].x - source[next].x) / (source[i].y - source[next].y) + source[next].x;
					result[numVisible].y = limit;
					result[numVisible].z = (limit - source[next].y) * (source[i].z - source[next].z) / (source[i].y - source[next].y) + source[next].z;

					if (IsBetween(result[numVisible].x, source[next].x, source[i].x) &&
						IsBetween(result[numVisible].z, source[next].z, source[i].z))
						numVisible++;
				}
			}

			return numVisible;
		}

		/// <summary>
		/// Paints a 3-pixel hatched strip along the right edge, or along the bottom edge when
		/// horizontal, and disposes its brush.
		/// </summary>
		private static void PaintDropShadow(IGraphicsEx graphics, int x, int y, int width, int height, bool horizontal)
		{
			HatchBrush hatch = new HatchBrush(HatchStyle.Percent50, Color.FromArgb(64, 0, 0, 0), Color.FromArgb(128, 0, 0, 0));

			if (!horizontal)
				graphics.PaintRectangle(hatch, (Pen) null, x + width, y + 3, 3, height - 3);
			else
				graphics.PaintRectangle(hatch, (Pen) null, x, y + height, width - 3, 3);

			hatch.Dispose();
		}

		/// <summary>
		/// A cylinder is the round-solid path with no taper.
		/// </summary>
		public void Cylinder(IGraphicsEx graphics,
			Point3D from,
			Point3D to,
			Brush brush,
			Pen pen,
			Brush fill,
			Face faces,
			Flag3D flags)
		{
			PaintRoundSolid(graphics, from, to, brush, pen, fill, false, faces, flags, 0, 0);
		}

		/// <summary>
		/// topWidth and offset describe the taper; see GetSolidCorners for how they become insets.
		/// </summary>
		public void Cone(IGraphicsEx graphics,
			Point3D from,
			Point3D to,
			Brush brush,
			Pen pen,
			Brush fill,
			Face faces,
			Flag3D flags, int topWidth, int offset)
		{
			PaintRoundSolid(graphics, from, to, brush, pen, fill, true, faces, flags, topWidth, offset);
		}

		/// <summary>
		/// Builds the side silhouette as a path: an arc of the base ellipse, then the top ellipse
		/// arc run backwards (or the apex point), closed. It fills that path with a side gradient,
		/// then draws whichever end cap faces the viewer. Each ellipse is drawn in its own
		/// axis-aligned bounds and warped by a Matrix into the projected parallelogram.
		/// </summary>
		private void PaintRoundSolid(IGraphicsEx graphics,
			Point3D from,
			Point3D to,
			Brush brush,
			Pen pen,
			Brush fill,
			bool cone,
			Face faces,
			Flag3D flags, int topWidth, int offset)
		{
			bool horizontal = (flags & Flag3D.Horizontal) != 0;
			Point3D[] corners = GetSolidCorners(ref from, ref to, topWidth, offset, horizontal, cone);

			if (!attributes.Enabled)
			{
				PaintFlatSolid(graphics, ref from, ref to, brush, pen, horizontal, cone, corners);
				return;
			}

			bool pointed;
			// topWidth 0 means a full taper to a point. Otherwise the cone has an apex only when
			// topWidth minus offset equals the solid's length along its axis.
			if (!cone)
				pointed = false;
			else if (topWidth == 0)
				pointed = true;
			else if (horizontal)
				pointed = topWidth - offset == to.x - from.x;
			else
				pointed = topWidth - offset == to.y - from.y;

			bool shaded;
			if (bottomBrush != null || (!attributes.Enabled && ((IEngine3D) this).Shadow != Shadow.None))
				shaded = (faces & Face.NoShadows) == 0;
			else
				shaded = false;

			GraphicsPath path = new GraphicsPath();
			Rectangle baseBounds, topBounds;
			// Each outline is three projected points that map its bounds rectangle onto the
			// screen, as the Matrix(Rectangle, Point[]) constructor needs.
			Point[] baseOutline = GetPolygonOutline(corners, horizontal, out baseBounds);
			Point[] topOutline = GetPolygonOutlineAlt(corners, horizontal, out topBounds);

			float angle;
			if (attributes.Rotated)
				angle = horizontal ? (float) attributes.CombinedAngle : -attributes.AngleY;
			else
				angle = horizontal ? 112.5f : -22.5f;

			// The start angle is chosen so that the 180-degree arc covers the half of the ellipse
			// facing the viewer; the unrotated view uses fixed angles that match the oblique skew.
			angle = (float) GeometryHelper.ResolveEllipseAngle(angle, baseBounds.Width / 2, baseBounds.Height / 2, horizontal);
			float sweep = 180f;

			if (cone && !pointed)
				AdjustConeArc(from, to, topWidth, offset, baseOutline, horizontal, ref angle, ref sweep);

			Point start, end;
			Matrix baseMatrix = AddEllipseArc(path, baseBounds, baseOutline, angle, sweep, out start, out end);
			Matrix topMatrix = null;

			if (!pointed)
			{
				Point topStart, topEnd;
				// Starting where the base arc ended and sweeping backwards makes the two arcs join
				// into one outline.
				topMatrix = AddEllipseArc(path, topBounds, topOutline, angle + sweep, -sweep, out topStart, out topEnd);
			}
			else
			{
				path.AddLine(topOutline[0], topOutline[0]);
			}

			path.CloseFigure();

			// start and end become the axis of the side gradient, laid across the solid. The
			// extent is flattened onto one screen axis in the simpler cases, and for a rotated
			// horizontal solid it is turned perpendicular to the projected bar direction while
			// keeping its length.
			if (!horizontal)
			{
				end.Y = start.Y;
			}
			else if (!attributes.Rotated)
			{
				end.X = start.X;
			}
			else
			{
				Point3D axisStart = new Point3D(from.x, from.y, from.z);
				Point3D axisEnd = new Point3D(to.x, from.y, from.z);
				Point screenStart = Project(ref axisStart);
				Point screenEnd = Project(ref axisEnd);
				float direction = (float) Math.Atan2(-(screenEnd.Y - screenStart.Y), screenEnd.X - screenStart.X);
				double length = Math.Sqrt((end.Y - start.Y) * (end.Y - start.Y) + (end.X - start.X) * (end.X - start.X));
				start.X = (int) (end.X + length * Math.Sin(-direction));
				start.Y = (int) (end.Y - length * Math.Cos(-direction));
			}

			if ((faces & (Face.Front | Face.Back | Face.Right | Face.Left)) != 0)
			{
				Brush sideBrush = CreateSideBrush(start, end, brush);
				graphics.PaintPath(sideBrush, pen, path);
				if (sideBrush != brush)
					sideBrush.Dispose();
			}

			path.Dispose();

			// Whether the solid runs against its axis decides which end is near and which is far,
			// and which direction vector is probed for cap visibility.
			bool reversed = horizontal ? from.x > to.x : from.y > to.y;
			bool capVisible;
			Point3D normal;

			if (horizontal)
				capVisible = IsVisible(reversed ? -100 : 100, 0, 0, out normal);
			else
				capVisible = IsVisible(0, reversed ? -100 : 100, 0, out normal);

			Face nearFace = reversed ? Face.Bottom : Face.Top;
			Face farFace = reversed ? Face.Top : Face.Bottom;

			// A zero z means the axis lies in the screen plane and both caps are seen edge-on, so
			// neither is drawn.
			if (normal.z != 0)
			{
				Brush capBrush;
				if (shaded)
					capBrush = (fill != null) ? fill : bottomBrush;
				else
					capBrush = brush;

				if (capVisible)
				{
					// A pointed cone has no top ellipse and so no near cap.
					if ((faces & nearFace) != 0 && !pointed)
						PaintTransformedEllipse(graphics, topMatrix, capBrush, pen, topBounds);
				}
				else if ((faces & farFace) != 0)
				{
					PaintTransformedEllipse(graphics, baseMatrix, capBrush, pen, baseBounds);
				}
			}

			if (baseMatrix != null)
				baseMatrix.Dispose();

			if (topMatrix != null)
				topMatrix.Dispose();
		}

		/// <summary>
		/// Returns four corners, two per end, inset toward the axis for cones. The insets come from
		/// MulDiv of the distance along the axis (offset for one end, offset plus length for the
		/// other), the radius and topWidth. With topWidth 0, one end is inset by the full radius so
		/// it collapses to the apex.
		/// </summary>
		private static Point3D[] GetSolidCorners(ref Point3D from, ref Point3D to, int topWidth, int offset, bool horizontal, bool cone)
		{
			Point3D[] corners;
			int insetEnd = 0;
			int insetStart = 0;
			int depthInsetEnd = 0;
			int depthInsetStart = 0;

			if (cone)
			{
				int radius = horizontal ? (to.y - from.y) / 2 : (to.x - from.x) / 2;
				int depthRadius = (to.z - from.z) / 2;

				if (topWidth != 0)
				{
					int length = horizontal ? to.x - from.x : to.y - from.y;
					depthInsetEnd = BorderColors.MulDiv(offset + length, depthRadius, topWidth);
					depthInsetStart = BorderColors.MulDiv(offset, depthRadius, topWidth);
					insetEnd = BorderColors.MulDiv(offset + length, radius, topWidth);
					insetStart = BorderColors.MulDiv(offset, radius, topWidth);
				}
				else
				{
					depthInsetEnd = depthRadius;
					insetEnd = radius;
				}
			}

			// In vertical solids the from.y end (corners 0 and 1) takes insetEnd. In horizontal
			// solids the to.x end (corners 1 and 2) takes it.
			if (!horizontal)
			{
				corners = new Point3D[4];
				corners[0] = new Point3D(from.x + insetEnd, from.y, from.z + depthInsetEnd);
				corners[1] = new Point3D(to.x - insetEnd, from.y, to.z - depthInsetEnd);
				corners[2] = new Point3D(to.x - insetStart, to.y, from.z + depthInsetStart);
				corners[3] = new Point3D(from.x + insetStart, to.y, to.z - depthInsetStart);
			}
			else
			{
				corners = new Point3D[4];
				corners[0] = new Point3D(from.x, from.y + insetStart, from.z + depthInsetStart);
				corners[1] = new Point3D(to.x, from.y + insetEnd, to.z - depthInsetEnd);
				corners[2] = new Point3D(to.x, to.y - insetEnd, from.z + depthInsetEnd);
				corners[3] = new Point3D(from.x, to.y - insetStart, to.z - depthInsetStart);
			}

			return corners;
		}

		/// <summary>
		/// Flat fallback: a rectangle for a cylinder or the projected corner trapezoid for a cone,
		/// filled with the side gradient laid across the solid's width.
		/// </summary>
		private void PaintFlatSolid(IGraphicsEx graphics, ref Point3D from, ref Point3D to, Brush brush, Pen pen, bool horizontal, bool cone, Point3D[] corners)
		{
			Point start, end;

			if (!horizontal)
			{
				start = new Point(from.x, from.y);
				end = new Point(to.x, from.y);
			}
			else
			{
				start = new Point(from.x, from.y);
				end = new Point(from.x, to.y);
			}

			Brush sideBrush = CreateSideBrush(start, end, brush);

			if (!cone)
			{
				Rectangle rect = new Rectangle(Math.Min(from.x, to.x), Math.Min(from.y, to.y), Math.Abs(to.x - from.x), Math.Abs(to.y - from.y));
				graphics.PaintRectangle(sideBrush, pen, rect);
			}
			else
			{
				Polygon3D(graphics, corners, corners.Length, sideBrush, pen);
			}

			if (sideBrush != brush)
				sideBrush.Dispose();
		}

		/// <summary>
		/// Base-end ellipse. The bounds lie in the z-y plane for horizontal solids and the x-z
		/// plane for vertical ones; the three points are that rectangle's upper-left, upper-right
		/// and lower-left corners after projection.
		/// </summary>
		public Point[] GetPolygonOutline(Point3D[] corners, bool horizontal, out Rectangle bounds)
		{
			Point3D[] outline = new Point3D[3];

			if (horizontal)
			{
				outline[0] = new Point3D(corners[0].x, corners[0].y, corners[0].z);
				outline[1] = new Point3D(corners[0].x, corners[0].y, corners[3].z);
				outline[2] = new Point3D(corners[0].x, corners[3].y, corners[0].z);
				bounds = new Rectangle(corners[0].z, corners[0].y, corners[3].z - corners[0].z, corners[3].y - corners[0].y);
			}
			else
			{
				outline[0] = new Point3D(corners[3].x, corners[2].y, corners[3].z);
				outline[1] = new Point3D(corners[2].x, corners[2].y, corners[3].z);
				outline[2] = new Point3D(corners[3].x, corners[2].y, corners[2].z);
				bounds = new Rectangle(corners[3].x, corners[2].z, corners[2].x - corners[3].x, corners[3].z - corners[2].z);
			}

			return ProjectPoints(outline, 3);
		}

		/// <summary>
		/// Same mapping for the opposite end. The vertical case pads width and height by one pixel
		/// and takes the absolute depth.
		/// </summary>
		public Point[] GetPolygonOutlineAlt(Point3D[] corners, bool horizontal, out Rectangle bounds)
		{
			Point3D[] outline = new Point3D[3];

			if (horizontal)
			{
				outline[0] = new Point3D(corners[1].x, corners[1].y, corners[2].z);
				outline[1] = new Point3D(corners[1].x, corners[1].y, corners[1].z);
				outline[2] = new Point3D(corners[1].x, corners[2].y, corners[2].z);
				bounds = new Rectangle(corners[2].z, corners[1].y, corners[1].z - corners[2].z, corners[2].y - corners[1].y);
			}
			else
			{
				outline[0] = new Point3D(corners[0].x, corners[0].y, corners[1].z);
				outline[1] = new Point3D(corners[1].x, corners[0].y, corners[1].z);
				outline[2] = new Point3D(corners[0].x, corners[0].y, corners[0].z);
				bounds = new Rectangle(corners[0].x, corners[0].z, corners[1].x - corners[0].x + 1, Math.Abs(corners[1].z - corners[0].z) + 1);
			}

			return ProjectPoints(outline, 3);
		}

		/// <summary>
		/// For a rotated truncated cone, widens the base arc so the silhouette reaches the lines
		/// from the apex that touch the base ellipse. A tangent from a point at distance d on an
		/// axis touches an ellipse of that semi-axis r at r²/d, and the extra half-angle is added
		/// on both sides. If the projected apex falls within the base outline's span, the whole
		/// ellipse is used instead.
		/// </summary>
		private void AdjustConeArc(Point3D from, Point3D to, int topWidth, int offset, Point[] outline, bool horizontal, ref float startAngle, ref float sweepAngle)
		{
			if (!attributes.Rotated)
				return;

			if (outline[2].Y == outline[0].Y)
				return;

			double radiusX = Math.Abs(outline[1].X - outline[2].X) / 2;
			double radiusY = Math.Abs(outline[0].Y - outline[2].Y) / 2;
			double centerX = (outline[0].X + outline[1].X) / 2;
			double centerY = (outline[1].Y + outline[2].Y) / 2;
			double deltaA = 0;
			double deltaB = 0;
			bool inside;

			if (!horizontal)
			{
				int x = (from.x + to.x) / 2;
				int y = (topWidth != 0) ? to.y - topWidth + offset : from.y;
				Point3D apex = new Point3D(x, y, (from.z + to.z) / 2);
				Point tip = Project(ref apex);
				deltaA = tip.X - centerY;
				deltaB = centerY - tip.Y;

				if (tip.Y < Math.Min(outline[0].Y, Math.Min(outline[1].Y, outline[2].Y)))
					inside = false;
				else
					inside = tip.Y <= Math.Max(outline[0].Y, Math.Max(outline[1].Y, outline[2].Y));
			}
			else
			{
				int x = (topWidth != 0) ? from.x + topWidth - offset : to.x;
				Point3D apex = new Point3D(x, (from.y + to.y) / 2, (from.z + to.z) / 2);
				Point tip = Project(ref apex);
				deltaB = tip.X - centerX;
				deltaA = centerY - tip.Y;

				if (tip.X < Math.Min(outline[0].X, Math.Min(outline[1].X, outline[2].X)))
					inside = false;
				else
					inside = tip.X <= Math.Max(outline[0].X, Math.Max(outline[1].X, outline[2].X));
			}

			if (inside)
			{
				startAngle = 0f;
				sweepAngle = 360f;
				return;
			}

			// A flat ellipse has no tangents to widen toward, so the angles stay as they are.
			if (radiusX == 0 || radiusY == 0)
				return;

			double tangentX, tangentY;

			if (horizontal)
			{
				tangentY = radiusY * Math.Sqrt((deltaA * deltaA - radiusX * radiusX) / (deltaA * deltaA));
				tangentX = radiusX * radiusX / deltaA;
				tangentX *= radiusX / radiusY;
			}
			else
			{
				tangentY = radiusX * Math.Sqrt((deltaB * deltaB - radiusY * radiusY) / (deltaB * deltaB));
				tangentX = radiusY * radiusY / deltaB;
				tangentY *= radiusY / radiusX;
			}

			double angle = GeometryHelper.ToDegrees(Math.Atan2(tangentX, tangentY));
			angle = GeometryHelper.ResolveEllipseAngle(angle, radiusX, radiusY, horizontal);

			if (attributes.AngleX > 90)
				angle = -angle * 2.0;

			startAngle = startAngle - (float) angle;
			sweepAngle = sweepAngle + (float) (angle * 2.0);
			// Clamped so the widened arc never covers the ellipse more than once.
			sweepAngle = Math.Min(sweepAngle, 360f);
		}

		/// <summary>
		/// Appends an elliptical arc warped by a Matrix built from bounds and outline, and returns
		/// that matrix so the cap can reuse it. Bounds of 2 px or less get a straight line between
		/// the first two outline points and a null matrix, which suppresses the cap. first and last
		/// are the corners of the whole path's bounds so far, not just of this arc.
		/// </summary>
		private static Matrix AddEllipseArc(GraphicsPath path, Rectangle bounds, Point[] outline, float startAngle, float sweepAngle, out Point first, out Point last)
		{
			Matrix matrix = null;

			if (bounds.Width > 2 && bounds.Height > 2)
			{
				GraphicsPath arc = new GraphicsPath();
				arc.AddArc(bounds, startAngle, sweepAngle);
				matrix = new Matrix(bounds, outline);
				arc.Transform(matrix);
				path.AddPath(arc, true);
				arc.Dispose();
			}
			else if (startAngle > 0f)
			{
				path.AddLine(outline[0].X, outline[0].Y, outline[1].X, outline[1].Y);
			}
			else
			{
				path.AddLine(outline[1].X, outline[1].Y, outline[0].X, outline[0].Y);
			}

			RectangleF extent = path.GetBounds();
			first = new Point((int) extent.X, (int) extent.Y);
			last = new Point((int) extent.Right, (int) extent.Bottom);
			return matrix;
		}

		/// <summary>
		/// Returns a gradient that is dark at both edges and base color at the middle, or the
		/// caller's brush when shadows are off or the axis is 2 px or shorter. Callers dispose the
		/// result only when it is not their own brush.
		/// </summary>
		private Brush CreateSideBrush(Point start, Point end, Brush brush)
		{
			bool shadow = ((IEngine3D) this).Shadow != Shadow.None;
			if (!shadow)
				return brush;

			if (GeometryHelper.GetDistance(start, end) <= 2.0)
				return brush;

			Color lightColor, shadeColor, darkColor, brightColor;
			BorderColors.GetFaceShades(baseColor, out lightColor, out shadeColor, out darkColor, out brightColor);

			if (sideBlend == null)
			{
				sideBlend = new Blend(3);
				sideBlend.Factors[0] = 0.0f;
				sideBlend.Factors[1] = 1.0f;
				sideBlend.Factors[2] = 0.0f;
				sideBlend.Positions[0] = 0.0f;
				sideBlend.Positions[1] = 0.5f;
				sideBlend.Positions[2] = 1.0f;
			}

			LinearGradientBrush gradient = new LinearGradientBrush(start, end, shadeColor, baseColor);
			gradient.Blend = sideBlend;
			return gradient;
		}

		/// <summary>
		/// Prepends the arc's matrix so an ellipse drawn in bounds space lands exactly on the
		/// projected cap, then restores the previous transform. If the combined transform cannot be
		/// set, the cap is skipped.
		/// </summary>
		private static void PaintTransformedEllipse(IGraphicsEx graphics, Matrix matrix, Brush brush, Pen pen, Rectangle bounds)
		{
			if (matrix == null)
				return;

			Matrix original = graphics.Graphics.Transform;

			try
			{
				Matrix combined = original.Clone();
				combined.Multiply(matrix, MatrixOrder.Prepend);
				graphics.Graphics.Transform = combined;
			}
			catch
			{
				return;
			}

			graphics.PaintEllipse(brush, pen, bounds.X, bounds.Y, bounds.Width, bounds.Height);
			graphics.Graphics.Transform = original;
		}

		/// <summary>
		/// Builds a faceted solid from rings of up to 32 points at both ends, shades each visible
		/// facet by its position around the ring, then draws the visible cap. Horizontal solids are
		/// built upright by turning from and to a quarter turn, and each facet is turned back
		/// before its visibility test.
		/// </summary>
		public void Pyramid(IGraphicsEx graphics, Point3D from, Point3D to, Brush brush, Pen pen, Brush fill, Face faces, Flag3D flags, int topWidth, int offset, int slices)
		{
			BorderEffect border = (BorderEffect) ((int) faces & 0xFFFF);
			Pen outline;

			if ((flags & Flag3D.InternalBorder) == 0)
				outline = null;
			else
				outline = pen;

			Point3D[] lowerRing = new Point3D[maxSlices];
			Point3D[] upperRing = new Point3D[maxSlices];
			Point3D[] face = new Point3D[4];
			int centerX = (from.x + to.x) / 2;
			int centerY = (from.y + to.y) / 2;
			int centerZ = (from.z + to.z) / 2;
			bool horizontal = (flags & Flag3D.Horizontal) != 0;
			// Checked before rotating: when from.x + to.x is odd, the center truncates, and after
			// the turn to.y is pulled in by one.
			bool odd = ((from.x + to.x) & 1) != 0;

			if (horizontal)
			{
				RotateX(ref from, centerX, centerY);
				RotateX(ref to, centerX, centerY);

				if (from.x > to.x)
					BorderColors.Swap(ref from.x, ref to.x);

				if (odd)
					to.y = to.y - 1;
			}

			bool reversed = from.y > to.y;
			int height = to.y - from.y;
			int width = to.x - from.x;
			int depth = to.z - from.z;
			int radiusX = width / 2;
			int radiusZ = depth / 2;
			bool pointed = true;
			int count;
			double step;

			if (topWidth == 0)
			{
				// A full taper: the base ring sits at to.y, and its rightmost points are clamped
				// to to.x so the facets meet the box edge.
				count = BuildRing(slices, centerX, to.y, centerZ, radiusX, radiusZ, lowerRing, out step, to.x);

				for (int i = 0; i < count; i++)
					upperRing[i] = lowerRing[i];

				for (int i = 0; i < count; i++)
					upperRing[i].y = from.y;
			}
			else
			{
				// A truncated taper: both rings are inset by MulDiv of distance along the axis,
				// radius and topWidth. The top ring is built only when the taper does not reach an
				// apex.
				int insetX = BorderColors.MulDiv(offset, radiusX, topWidth);
				int insetZ = BorderColors.MulDiv(offset, radiusZ, topWidth);
				count = BuildRing(slices, centerX, to.y, centerZ, radiusX - insetX, radiusZ - insetZ, lowerRing, out step, -1);
				insetX = BorderColors.MulDiv(offset + height, radiusX, topWidth);
				insetZ = BorderColors.MulDiv(offset + height, radiusZ, topWidth);

				if (horizontal)
					pointed = topWidth - offset == to.x - from.x;
				else
					pointed = topWidth - offset == to.y - from.y;

				if (!pointed)
					BuildRing(slices, centerX, from.y, centerZ, radiusX - insetX, radiusZ - insetZ, upperRing, out step, -1);
			}

			// Painting starts near the middle of the ring. When rotated, it moves by AngleY in
			// ring steps; with 8 slices (45° each) and AngleY 90, it starts at 3 + 2 = 5.
			int startIndex = (count - 1) / 2;

			if (attributes.Rotated)
			{
				startIndex += (int) Math.Floor(GeometryHelper.ToRadians(attributes.AngleY) / step + 0.5);
				startIndex %= count;
			}

			int index = startIndex;
			bool shaded = attributes.Enabled && ((IEngine3D) this).Shadow != Shadow.None && (flags & Flag3D.NoShadow) == 0;
			Color color = baseColor;
			int red, green, blue, alpha, range;

			// Unshaded edges use black from ShadeColor; range 1 only avoids dividing by zero.
			if (!shaded)
			{
				red = green = blue = 0;
				alpha = 255;
				range = 1;
			}
			else
			{
				red = color.R;
				green = color.G;
				blue = color.B;
				alpha = color.A;
				// A larger range gives a gentler darkening; tapered solids darken over three times
				// the count, prisms over twice.
				range = count * ((pointed || topWidth != 0) ? 3 : 2);
			}

			int half = count / 2;
			int points = pointed ? 3 : 4;
			Point[] outlinePoints = null;

			// Flat-mode silhouette: bottom corners from ring points 1 and 3, and a top made of the
			// apex or two top-ring points.
			if (!attributes.Enabled && (topWidth != 0 || pointed))
			{
				outlinePoints = new Point[points];
				outlinePoints[0].X = lowerRing[1].x;
				outlinePoints[0].Y = to.y;
				outlinePoints[1].X = lowerRing[3].x;
				outlinePoints[1].Y = to.y;
				outlinePoints[2].Y = from.y;

				if (pointed)
				{
					outlinePoints[2].X = (from.x + to.x) / 2;
				}
				else
				{
					outlinePoints[2].X = upperRing[3].x;
					outlinePoints[3].X = upperRing[1].x;
					outlinePoints[3].Y = from.y;
				}

				if (horizontal)
				{
					for (int i = 0; i < points; i++)
						RotateX(ref outlinePoints[i], centerX, centerY);
				}
			}

			if (to.y != from.y)
			{
				index = startIndex;

				for (int i = 0; i < count; i++)
				{
					int next = (index + 1) % count;

					// Swapping reverses the facet winding so its normal keeps pointing outward. It
					// also leaves index on the next slot already, which is why the advance below
					// is skipped when reversed.
					if (reversed)
						BorderColors.Swap(ref index, ref next);

					BuildFace(pointed, face, ref from, ref to, lowerRing, upperRing, index, next);

					if (horizontal)
					{
						for (int j = 0; j < points; j++)
							RotateX(ref face[j], centerX, centerY);
					}

					Point3D normal;
					if (IsPlaneVisible(face, out normal))
					{
						if (!shaded)
						{
							// Without an internal border, a temporary pen in the fill brush is
							// made and disposed per facet.
							Pen facePen = (outline != null) ? outline : new Pen(brush);
							Polygon3D(graphics, face, points, brush, facePen);

							if (outline == null)
								facePen.Dispose();
						}
						else
						{
							// The shade depends on the facet's loop position i, not its ring
							// index, so the darkening follows painting order from the start index.
							Color shade = ShadeColor(i, alpha, red, green, blue, count, half, range);
							SolidBrush shadeBrush = new SolidBrush(shade);
							Pen shadePen = new Pen(shade);
							PaintFace(graphics, face, points, shadeBrush, shadePen, outline, default(Face));
							shadePen.Dispose();
							shadeBrush.Dispose();
						}
					}

					if (!reversed)
						index = next;
				}
			}

			// In flat mode the silhouette edges are drawn as lines, with the far edges in the
			// raised-border pen when one is requested.
			if (pen != null && !attributes.Enabled && (flags & Flag3D.InternalBorder) == 0 &&
				(border != BorderEffect.None || pen.Color.A != 0) && outlinePoints != null)
			{
				Pen edgePen;

				if (border == BorderEffect.Raised)
				{
					Color edgeColor = ShadeColor(count / 4, alpha, red, green, blue, count, half, range);
					edgePen = SeriesPainter.CreateBorderPen(pen, edgeColor, border);
				}
				else
				{
					edgePen = pen;
				}

				graphics.DrawLine(pen, outlinePoints[0].X, outlinePoints[0].Y, outlinePoints[points - 1].X, outlinePoints[points - 1].Y);

				if ((faces & Face.Top) != 0 && !pointed)
					graphics.DrawLine(pen, outlinePoints[2].X, outlinePoints[2].Y, outlinePoints[3].X, outlinePoints[3].Y);

				graphics.DrawLine(edgePen, outlinePoints[1].X, outlinePoints[1].Y, outlinePoints[2].X, outlinePoints[2].Y);

				if ((faces & Face.Bottom) != 0)
					graphics.DrawLine(edgePen, outlinePoints[0].X, outlinePoints[0].Y, outlinePoints[1].X, outlinePoints[1].Y);

				if (border == BorderEffect.Raised)
					edgePen.Dispose();
			}

			// Caps exist only in 3D.
			if (!attributes.Enabled)
				return;

			Brush capBrush;
			if (shaded)
				capBrush = (fill != null) ? fill : bottomBrush;
			else
				capBrush = brush;

			Face nearFace = reversed ? Face.Bottom : Face.Top;
			Face farFace = reversed ? Face.Top : Face.Bottom;
			bool capVisible;
			Point3D capNormal;

			if (horizontal)
			{
				capVisible = IsVisible(reversed ? -100 : 100, 0, 0, out capNormal);
				// Only the ring about to be drawn is turned back for horizontal solids; it is
				// changed in place.
				Point3D[] ring = capVisible ? upperRing : lowerRing;

				for (int i = 0; i < count; i++)
					RotateX(ref ring[i], centerX, centerY);
			}
			else
			{
				capVisible = IsVisible(0, reversed ? -100 : 100, 0, out capNormal);
			}

			if (capVisible)
			{
				if ((faces & nearFace) != 0 && !pointed)
					Polygon3D(graphics, upperRing, count, capBrush, outline);
			}
			else if ((faces & farFace) != 0)
			{
				Polygon3D(graphics, lowerRing, count, capBrush, outline);
			}
		}

		/// <summary>
		/// Fills ring with slices points (clamped to 2..32) around the center at height y and
		/// returns the count. Each point comes from rotating the previous (sine, cosine) pair by
		/// -angle instead of calling Sin and Cos per point. For 4 slices the points are (cx,
		/// cz+rZ), (cx-rX, cz), (cx, cz-rZ), (cx+rX, cz).
		/// </summary>
		private static int BuildRing(int slices, int centerX, int y, int centerZ, int radiusX, int radiusZ, Point3D[] ring, out double step, int clampX)
		{
			slices = Math.Max(Math.Abs(slices), 2);
			slices = Math.Min(slices, maxSlices);

			double angle = 2 * Math.PI / slices;

			double sin = Math.Sin(angle);
			double cos = Math.Cos(angle);

			double cosine = 1.0;
			double sine = 0.0;

			for (int i = 0; i < slices; i++)
			{
				ring[i].y = y;
				ring[i].x = centerX + (int) Math.Floor(radiusX * sine + 0.5);
				ring[i].z = centerZ + (int) Math.Floor(radiusZ * cosine + 0.5);

				double rotated = cosine * cos + sine * sin;

				sine = sine * cos - cosine * sin;
				cosine = rotated;
			}

			step = angle;

			// A clampX of -1 means no clamp; otherwise every point at the maximum x is moved to
			// clampX, so an odd width still reaches the edge.
			if (clampX == -1)
				return slices;

			int maxX = int.MinValue;
			int maxIndex = -1;

			for (int i = 0; i < slices; i++)
			{
				if (ring[i].x > maxX)
				{
					maxIndex = i;
					maxX = ring[i].x;
				}
			}

			if (maxIndex == -1)
				return slices;

			for (int i = 0; i < slices; i++)
			{
				if (ring[i].x == maxX)
				{
					ring[i].x = clampX;
				}
			}

			return slices;
		}

		/// <summary>
		/// A pointed facet is a triangle from the apex at the box center on from.y down to the edge
		/// next→index at to.y. Otherwise the facet is a quad between the same edge on both rings.
		/// The order next before index sets the winding that IsPlaneVisible reads.
		/// </summary>
		private static void BuildFace(bool pointed, Point3D[] face, ref Point3D from, ref Point3D to, Point3D[] lower, Point3D[] upper, int index, int next)
		{
			if (pointed)
			{
				face[0].y = from.y;
				face[0].x = (from.x + to.x) / 2;
				face[0].z = (from.z + to.z) / 2;
				face[1].y = face[2].y = to.y;
				face[1].x = lower[next].x;
				face[1].z = lower[next].z;
				face[2].x = lower[index].x;
				face[2].z = lower[index].z;
			}
			else
			{
				face[0].y = from.y; face[1].y = to.y; face[2].y = to.y; face[3].y = from.y;
				face[0].x = upper[next].x; face[1].x = lower[next].x; face[2].x = lower[index].x; face[3].x = upper[index].x;
				face[0].z = upper[next].z; face[1].z = lower[next].z; face[2].z = lower[index].z; face[3].z = upper[index].z;
			}
		}

		/// <summary>
		/// Darkens by distance from ring start, counted both ways round: distance 3 with range 24
		/// gives red - red*12/24, half the red.
		/// </summary>
		static Color ShadeColor
			(int index, int alpha, int red, int green, int blue, int count, int half, int range)
		{
			int distance = (index < half) ? index : count - index;

			return Color.FromArgb(alpha, red - distance * red * 4 / range, green - distance * green * 4 / range, blue - distance * blue * 4 / range);
		}

		/// <summary>
		/// Only the center is projected; the radius is used in screen pixels without perspective or
		/// scale. Shading follows whether SelectColor built a top shade.
		/// </summary>
		public void Sphere(IGraphicsEx graphics, Point3D center, int radius, Brush brush, Pen pen)
		{
			if (radius == 0)
			{
				return;
			}

			Point screen = Project(ref center);
			bool shaded = null != this.bottomBrush;
			PaintSphere(graphics, screen.X - radius, screen.Y - radius, radius * 2, radius * 2, brush, pen, shaded, baseColor);
		}

		/// <summary>
		/// Shaded spheres use a path gradient with a highlight centered horizontally and one third
		/// down, fading to the darker face shade at the rim.
		/// </summary>
		public static void PaintSphere(IGraphicsEx graphics, int x, int y, int width, int height, Brush brush, Pen pen, bool shaded, Color color)
		{
			if (!shaded)
			{
				graphics.PaintEllipse(brush, pen, x, y, width, height);
				return;
			}

			GraphicsPath path = new GraphicsPath();

			path.AddEllipse(x, y, width, height);

			PathGradientBrush gradient = new PathGradientBrush(path);

			path.Dispose();

			Color lightColor, shadeColor, darkColor, brightColor;
			BorderColors.GetFaceShades(color, out lightColor, out shadeColor, out darkColor, out brightColor);
			gradient.CenterColor = brightColor;
			gradient.CenterPoint = new PointF(x + width / 2, y + height / 3);
			gradient.SurroundColors = new Color[] {shadeColor};

			graphics.PaintEllipse(gradient, pen, x, y, width, height);

			gradient.Dispose();
		}

		/// <summary>
		/// Paints the top face of a slice: a pie, or with PieHole a ring segment made of the outer
		/// arc and the inner arc run backwards. Without InternalBorder only the arcs are stroked,
		/// not the radial edges. The path is returned for the caller to inspect and dispose.
		/// </summary>
		private static GraphicsPath PaintPieShape(
			IGraphicsEx graphics,
			ref Rectangle bounds,
			double startAngle, double sweepAngle, Pen pen, Brush brush, Flag3D flags, ref Rectangle innerBounds)
		{
			GraphicsPath path = new GraphicsPath();

			if ((flags & Flag3D.PieHole) != 0)
			{
				path.AddArc(bounds, (float) startAngle, (float) sweepAngle);
				path.AddArc(innerBounds, (float) (startAngle + sweepAngle), (float) (-sweepAngle));
				path.CloseFigure();

				try
				{
					graphics.PaintPath(brush, ((flags & Flag3D.InternalBorder) != 0) ? pen : null, path);

					if ((flags & Flag3D.InternalBorder) == 0)
					{
						graphics.DrawArc(pen, bounds.Left, bounds.Top, bounds.Width, bounds.Height, startAngle, sweepAngle);
						graphics.DrawArc(pen, innerBounds.Left, innerBounds.Top, innerBounds.Width, innerBounds.Height, startAngle + sweepAngle, -sweepAngle);
					}
				}
				catch (System.OutOfMemoryException)
				{
					// if we can't draw we don't care
				}

				return path;
			}

			path.AddPie(bounds, (float) startAngle, (float) sweepAngle);

			try
			{
				graphics.PaintPath(brush, ((flags & Flag3D.InternalBorder) != 0) ? pen : null, path);

				if ((flags & Flag3D.InternalBorder) == 0)
				{
					graphics.DrawArc(pen, bounds.Left, bounds.Top, bounds.Width, bounds.Height, startAngle, sweepAngle);
				}
			}
			catch (System.OutOfMemoryException)
			{
				// if we can't draw we don't care
			}

			return path;
		}

		/// <summary>
		/// Paints a pie slice. Flat mode paints only the top face, plain or with a radial gradient.
		/// 3D mode first paints the visible walls shifted down by height, then the top face over
		/// them, then, if drawSides, the two cut faces.
		/// </summary>
		public void PieSlice(
			IGraphicsEx graphics,
			ref Rectangle bounds,
			double startAngle,
			double sweepAngle,
			Brush brush,
			Pen pen,
			Flag3D flags,
			int height,
			ref Rectangle innerBounds,
			bool drawSides,
			bool gradient)
		{
			GraphicsPath path;
			Blend blend;
			Color lightColor, shadeColor, darkColor, brightColor;

			BorderColors.GetFaceShades(baseColor, out lightColor, out shadeColor, out darkColor, out brightColor);
			// This changes the caller's pen, and the change persists after the call.
			pen.Alignment = PenAlignment.Inset;

			if (!attributes.Enabled)
			{
				if (!gradient)
				{
					path = PaintPieShape(graphics, ref bounds, startAngle, sweepAngle, pen, brush, flags, ref innerBounds);
					path.Dispose();
					return;
				}

				path = new GraphicsPath();
				path.AddEllipse(bounds);
				PathGradientBrush pathBrush = new PathGradientBrush(path);
				path.Dispose();

				if ((flags & Flag3D.PieHole) == 0)
				{
					blend = new Blend(3);
					blend.Factors[0] = 1.0f;
					blend.Factors[1] = 0.0f;
					blend.Factors[2] = 0.0f;
					blend.Positions[0] = 0.0f;
					blend.Positions[1] = 0.2f;
					blend.Positions[2] = 1.0f;
				}
				else
				{
					blend = new Blend(5);

					// Hole gradient positions scale with the ring's thickness; bounds 200 and hole
					// 100 give ratio 0.5, so dark bands fall at 0.2 and about 0.3.
					float ratio = ((float) bounds.Width - (float) innerBounds.Width) / bounds.Width;
					blend.Factors[0] = 1.0f;
					blend.Factors[1] = 0.0f;
					blend.Factors[2] = 0.0f;
					blend.Factors[3] = 1.0f;
					blend.Factors[4] = 1.0f;
					blend.Positions[0] = 0.0f;
					blend.Positions[1] = ratio / 2.5f;
					blend.Positions[2] = ratio / 1.66f;
					blend.Positions[3] = ratio;
					blend.Positions[4] = 1.0f;
				}

				pathBrush.Blend = blend;
				pathBrush.CenterColor = shadeColor;
				pathBrush.SurroundColors = new Color[] {baseColor};

				path = PaintPieShape(graphics, ref bounds, startAngle, sweepAngle, pen, pathBrush, flags, ref innerBounds);
				pathBrush.Dispose();
				path.Dispose();
				return;
			}

			// Angles follow GDI+ with y down, so 0..180 is the lower half of the ellipse, where
			// the outer wall faces the viewer. The inner hole wall shows in the upper half.
			double start = startAngle;
			double end = startAngle + sweepAngle;
			GeometryHelper.NormalizeAngle(ref start);
			GeometryHelper.NormalizeAngle(ref end);

			LinearGradientBrush gradientBrush = null;
			Brush sideBrush;

			if (((IEngine3D) this).Shadow == Shadow.None)
			{
				sideBrush = leftBrush;
			}
			else
			{
				gradientBrush = new LinearGradientBrush(bounds, shadeColor, baseColor, LinearGradientMode.Horizontal);
				sideBrush = gradientBrush;
			}

			// inner side of the hole
			if ((flags & Flag3D.PieHole) != 0 && (start > 180 || end > 180 || Math.Abs(sweepAngle) > 180))
			{
				if (gradientBrush != null)
				{
					blend = new Blend(3);
					blend.Factors[0] = 1.0f;
					blend.Factors[1] = 0.0f;
					blend.Factors[2] = 1.0f;
					blend.Positions[0] = 0.0f;
					blend.Positions[1] = 0.5f;
					blend.Positions[2] = 1.0f;
					gradientBrush.Blend = blend;
				}

				Rectangle innerBottom = new Rectangle(new Point(innerBounds.Left, innerBounds.Top + height), innerBounds.Size);
				path = new GraphicsPath();
				path.AddArc(innerBounds.Left - 1, innerBounds.Top - 1, innerBounds.Width + 2, innerBounds.Height + 2, (float) startAngle, (float) sweepAngle);
				path.AddArc(innerBottom.Left - 1, innerBottom.Top - 1, innerBottom.Width + 2, innerBottom.Height + 2, (float) (startAngle + sweepAngle), (float) (- sweepAngle));
				path.CloseFigure();

				if ((flags & Flag3D.InternalBorder) == 0)
				{
					graphics.DrawArc(pen, innerBounds.Left, innerBounds.Top, innerBounds.Width, innerBounds.Height, startAngle, sweepAngle);
					graphics.DrawArc(pen, innerBounds.Left, innerBounds.Top, innerBounds.Width, innerBounds.Height, startAngle + sweepAngle, - sweepAngle);
				}

				graphics.PaintPath(sideBrush, ((flags & Flag3D.InternalBorder) != 0) ? pen : null, path);
				path.Dispose();
			}

			// outer side
			if (start < 180 || end < 180 || Math.Abs(sweepAngle) > 180)
			{
				if (gradientBrush != null)
				{
					blend = new Blend(3);
					blend.Factors[0] = 0.0f;
					blend.Factors[1] = 1.0f;
					blend.Factors[2] = 0.0f;
					blend.Positions[0] = 0.0f;
					blend.Positions[1] = 0.5f;
					blend.Positions[2] = 1.0f;
					gradientBrush.Blend = blend;
				}

				Rectangle bottom = new Rectangle(new Point(bounds.Left, bounds.Top + height), bounds.Size);

				int hole = 1;
				bool hasHole = false;
				// A sweep over 180 with both ends in the lower half wraps through the back,
				// leaving two separate front wall pieces; the loop draws each one cut at 0 or 180.
				if (Math.Abs(sweepAngle) > 180 && start < 180 && end < 180)
				{
					hole = 2;
					hasHole = true;
				}

				while (hole-- != 0)
				{
					float sliceStart = (float) start;
					float sliceEnd = (float) end;

					if (hasHole)
					{
						if (hole == 1)
						{
							if (sweepAngle > 0)
								sliceEnd = 0;
							else
								sliceStart = 180;
						}
						else
						{
							if (sweepAngle < 0)
								sliceEnd = 0;
							else
								sliceStart = 180;
						}
					}

					// Ends lying in the hidden upper half are pulled to 0 or 180, the rim's left
					// and right extremes, depending on sweep direction.
					if (sliceStart > 180)
						sliceStart = (sweepAngle < 0) ? 180f : 0f;

					if (sliceEnd > 180)
						sliceEnd = (sweepAngle < 0) ? 0f : 180f;

					path = new GraphicsPath();
					path.AddArc(bounds.Left, bounds.Top, bounds.Width, bounds.Height, sliceStart, sliceEnd - sliceStart);
					path.AddArc(bottom.Left, bottom.Top, bottom.Width, bottom.Height, sliceEnd, sliceStart - sliceEnd);
					path.CloseFigure();
					path.FillMode = System.Drawing.Drawing2D.FillMode.Winding;

					graphics.PaintPath(sideBrush, ((flags & Flag3D.InternalBorder) != 0) ? pen : null, path);

					if ((flags & Flag3D.InternalBorder) == 0)
					{
						graphics.DrawArc(pen, bounds.Left, bounds.Top, bounds.Width, bounds.Height, sliceStart, sliceEnd - sliceStart);
						graphics.DrawArc(pen, bottom.Left, bottom.Top, bounds.Width, bounds.Height, sliceEnd, sliceStart - sliceEnd);
						int middle = (bounds.Y + bounds.Bottom) / 2;

						// Where a wall piece reaches the rim extreme, a vertical line closes its
						// silhouette.
						if (sliceEnd == 0 || sliceStart == 0)
							graphics.DrawLine(pen, bounds.Right, middle, bounds.Right, middle + height + 1);

						if (sliceEnd == 180 || sliceStart == 180)
							graphics.DrawLine(pen, bounds.X, middle, bounds.X, middle + height + 1);
					}

					path.Dispose();
				}
			}

			if (gradientBrush != null)
			{
				gradientBrush.Dispose();
			}

			path = PaintPieShape(graphics, ref bounds, startAngle, sweepAngle, pen, brush, flags, ref innerBounds);

			if (drawSides)
			{
				// Collects the path's move, line and closing points into four slots. The cut faces
				// are points[0]-points[3] and points[1]-points[2], each extruded down by height,
				// and each is painted only if its screen x-span exceeds one pixel in the direction
				// of the sweep.
				Point[] points = new Point[4];
				int j = 0;
				int i = 0;
				PointF[] pts = path.PathPoints;
				PointF p;
				for (int t = 0; t < pts.Length; t++)
				{
					p = pts[t];
					if (path.PathTypes[j] == 0)
					{
						// move to
						points[i].X = (int) p.X;
						points[i++].Y = (int) p.Y;
					}
					else if (path.PathTypes[j] == 1)
					{
						// line to
						points[i].X = (int) path.PathPoints[j-1].X;
						points[i++].Y = (int) path.PathPoints[j-1].Y;
						points[i].X = (int) p.X;
						points[i++].Y = (int) p.Y;
					}
					else if ((path.PathTypes[j] & 128) != 0)
					{
						// close figure
						points[i].X = (int) p.X;
						points[i++].Y = (int) p.Y;
					}
					j++;
				}

				Point[] shadow = new Point[4];

				bool paintSide = false;
				if (sweepAngle > 0)
					paintSide = points[0].X + 1 < points[3].X;
				else if (sweepAngle < 0)
					paintSide = points[0].X > points[3].X + 1;

				if (paintSide)
				{
					shadow[0] = points[0];
					shadow[1] = points[3];
					shadow[2] = points[3];
					shadow[2].Y += height;
					shadow[3] = points[0];
					shadow[3].Y += height;
					graphics.PaintPolygon(this.leftBrush, pen, shadow);
				}

				paintSide = false;
				if (sweepAngle > 0)
					paintSide = points[2].X + 1 < points[1].X;
				else if (sweepAngle < 0)
					paintSide = points[2].X > points[1].X + 1;

				if (paintSide)
				{
					shadow[0] = points[1];
					shadow[1] = points[2];
					shadow[2] = points[2];
					shadow[2].Y += height;
					shadow[3] = points[1];
					shadow[3].Y += height;
					graphics.PaintPolygon(this.leftBrush, pen, shadow);
				}
			}

			path.Dispose();
		}

		/// <summary>
		/// Hands out the cached objects themselves. They are released by ReleaseGdiObjects, so
		/// callers should not dispose them or keep them past EndPaint.
		/// </summary>
		public void GetShadowGDIObjects(
			out Brush topBrush,
			out Brush sideBrush,
			out Pen topPen,
			out Pen sidePen)
		{
			topBrush = bottomBrush; sideBrush = leftBrush;
			topPen = bottomPen; sidePen = leftPen;
		}
	}
}
