/*
 * Client area inside a frame: lays itself out from BarLayoutEventArgs and a LayoutClientState,
 * fills adornment info by ref, and paints into a ref rectangle.
 */
using System.Drawing;
using ChartFX.WinForms.Adornments.Internal;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms.Internal 
{
	public interface IFrameClient : IFrameAmbient 
	{

		void LayoutClient(BarLayoutEventArgs args, LayoutClientState layoutState);
		void GetAdornmentInfo(ref AdornmentInfo info);
		void PaintClient(PaintBar paint, IGraphicsEx gx, ref Rectangle r);
	}
}
