/*
 * Gallery hit test at mouse coordinates, given paint state and per-series attributes.
 */
using System.Windows.Forms;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms.Internal 
{
	public interface IGalleryTypeHitTest 
	{

		IHitTestElement HitTest(PaintMarkBase pms, AttributesBase[] seriesAttributes, int xMouse, int yMouse);
	}

}
