/*
 * 3D drawing engine used for chart solids. It exposes the view rotation (AngleX, AngleY) and
 * shadow, maps Point3D values to screen points, and draws planes, lines, cuboids, cylinders,
 * cones, pyramids, spheres and pie slices onto an IGraphicsEx with caller-supplied brushes and
 * pens.
 */
using System.Windows.Forms;
using System.Drawing;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms.Internal 
{
	using Accessiblity = System.Windows.Forms.AccessibleStates;
	using Keys = System.Windows.Forms.Keys;
	using Accessibility = System.Windows.Forms.AccessibleStates;


	public interface IEngine3D {

		int AngleX{ get; }
		int AngleY{ get; }
		bool Rotated{ get; }
		Shadow Shadow{ get; }

		/// <summary>
		/// Both rectangles are passed by ref, so the call can rewrite the world and scene bounds.
		/// </summary>
		void SelectView(ref Rectangle rWorld, ref Rectangle rScene, int z, int zf);
		/// <summary>
		/// The 3D point is passed by ref, so it can be changed in place while it is mapped to 2D.
		/// </summary>
		Point Project(ref Point3D p3D);
		void Transform(ref Point3D p3D);
		void Resize(ref Rectangle r, int z, int zf, int nViews);
		/// <summary>
		/// Reports visibility and returns the surface normal through the out parameter.
		/// </summary>
		bool IsVisible(int x, int y, int z, out Point3D p3DNormal);
		bool IsPlaneVisible(Point3D[] pPlane, out Point3D p3DNormal);
		void BeginPaint();
		void EndPaint();
		void SelectColor(IGraphicsEx gx, Brush brush, Color clr, BorderEffect borderEffect);
		void Plane(IGraphicsEx gx, Point3D[] p,  int n, bool paintIfNegativeNormal, Brush brush, Pen pen);
		void PlaneSequence(IGraphicsEx gx, Point[] p, int count, int z, int depth, bool useFrontColor, Brush brush, Pen pen);
		void DrawLine(IGraphicsEx gx, Pen pen, int x1, int y1, int z1, int x2, int y2, int z2);
		/// <summary>
		/// LineTo3D takes only an end point, so its start comes from the position MoveTo3D sets;
		/// call MoveTo3D first.
		/// </summary>
		void MoveTo3D(IGraphicsEx gx, int x1, int y1, int z1);
		void LineTo3D(IGraphicsEx gx, Pen pen, int x2, int y2, int z2);
		/// <summary>
		/// Solids span two corner points; wFace selects Face bits and flag3D adds options such as
		/// Horizontal or NoShadow.
		/// </summary>
		void Cuboid(IGraphicsEx gx, Point3D p3D1, Point3D p3D2, Brush brush, Pen pen, Brush brushClip, Face wFace, Flag3D flag3D);
		void Cylinder(IGraphicsEx gx, Point3D p3D1, Point3D p3D2, Brush brush, Pen pen, Brush brushClip, Face wFace, Flag3D flag3D);
		void Cone(IGraphicsEx gx, Point3D p3D1, Point3D p3D2, Brush brush, Pen pen, Brush brushClip, Face wFace, Flag3D flag3D, int nVirtualHeight, int cyVirtualOffset);
		void Pyramid(IGraphicsEx gx, Point3D p3D1, Point3D p3D2, Brush brush, Pen pen, Brush brushClip, Face wFace, Flag3D flag3D, int nVirtualHeight, int cyVirtualOffset, int faceCount);
		/// <summary>
		/// Both rectangles are passed by ref; rHole goes with Flag3D.PieHole.
		/// </summary>
		void PieSlice(IGraphicsEx gx, ref Rectangle r, double dStartAngle, double dSweepAngle, Brush brush, Pen pen, Flag3D flag3D, int nThick, ref Rectangle rHole, bool bSides, bool b2DShadows);
		void EraseBkgnd(IGraphicsEx gx, Color clr);

		void Sphere(IGraphicsEx gx, Point3D p3DCenter, int nRadius, Brush brush, Pen pen);
		
		void Polygon3D(IGraphicsEx gx, Point3D[] p3D, int nPoints, Brush brush, Pen pen);
		IEngine3D GetMonochrome();
		/// <summary>
		/// Returns the top and lateral shadow brushes and pens through out parameters.
		/// </summary>
		void GetShadowGDIObjects(out Brush topBrush, out Brush lateralBrush, out Pen topPen, out Pen lateralPen);
	}
}
