/*
 * Resolves a pair of Units to a point, treating percentages as parts of a size and other units as
 * literal values.
 */
using System.Drawing;
using System.Drawing.Drawing2D;


namespace SysaVo.WinForms.Internal.Vector
{
	internal struct UnitPosition
	{
		public Unit X;
		public Unit Y;

		public PointF Resolve(RectangleF bounds)
		{
			float x, y;
			x = this.X.Value;
			if (this.X.UnitType == UnitType.Percentage)
				x = x * bounds.Width / 100f;
			// Offsets by the bounds origin: X=50% with bounds X 10 and width 200 gives 110.
			x += bounds.X;
			y = this.Y.Value;
			if (this.Y.UnitType == UnitType.Percentage)
				y = y * bounds.Height / 100f;
			y += bounds.Y;
			return new PointF(x, y);
		}

		/// <summary>
		/// Same, but relative to (0,0) with no origin offset.
		/// </summary>
		public PointF Resolve(SizeF totalSize)
		{
			float x, y;
			x = this.X.Value;
			if (this.X.UnitType == UnitType.Percentage)
				x = x * totalSize.Width / 100f;
			y = this.Y.Value;
			if (this.Y.UnitType == UnitType.Percentage)
				y = y * totalSize.Height / 100f;
			return new PointF(x, y);
		}
	}
}
