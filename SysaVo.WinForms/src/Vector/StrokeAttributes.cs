/*
 * Holds pen stroke settings; caps and join default to Flat and Miter.
 */
using System.Drawing.Drawing2D;

namespace SysaVo.WinForms.Internal.Vector
{
	public class StrokeAttributes
	{
		public float MiterLimit;
		public PenLineCap StartLineCap;
		public PenLineCap EndLineCap;
		public PenLineJoin LineJoin;

		public StrokeAttributes()
		{
			MiterLimit = -1;
		}
	}

}
