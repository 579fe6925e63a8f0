/*
 * Carries layout sizing data as public fields with no behavior: sizes, dock positions, a total
 * rectangle, graphics and a printing flag.
 */
using System.Drawing;
using ChartFX.WinForms.Adornments.Internal;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms.Internal
{
	public sealed class BarBestSize
	{
		public Size size;
		public Size sizeAvail;
		public DockArea nDockPos;
		public DockArea nCurrDockPos;
		public Rectangle rTotal;
		public IGraphicsEx Graphics;
		public bool printing;
	}
}
