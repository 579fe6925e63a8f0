/*
 * Frame-level ambient services: margin updates by RepaintFlags, margin sizes written into ref Size
 * pairs, serialization state and the hosting control.
 */
using System.Drawing;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms.Internal 
{
	public interface IFrameAmbient : IDisplayAmbient 
	{

		void UpdateMargin(RepaintFlags margins);
		void GetMargins(IGraphicsEx gx, ref Size szLeftTop, ref Size szRightBottom);

		bool IsSerializing
		{ get; }

		object Control
		{ get; }
	}
}
