/*
 * Frame that holds the dockable bars around a client area. It adds and removes bars, lays them
 * out, and paints to a graphics, a bitmap or a metafile. It routes mouse messages and bar events,
 * and exposes border, background, margins, rectangles and title. It is IDisposable, so it must be
 * disposed when no longer needed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using ChartFX.WinForms.Adornments.Internal;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms.Internal 
{

	public interface IFrame : IDisposable 
	{

		void SetClientMouse(IDockableBarMouse clientMouse);
		void DispatchMouseMessage(DockableBarMouseMessage message, MouseEventArgs args);
		/// <summary>
		/// Returns the mouse handler under p and reports its bounds through the out rectangle.
		/// </summary>
		IDockableBarMouse GetBarFromPoint(Point p, out Rectangle bounds);

		void RecalcLayout(IGraphicsEx gx, LayoutFlag flags);
		PaintBar Paint(IGraphicsEx gx, ref Rectangle r, PaintBar paintBarBase, Rectangle rClip);
		IAdornment GetAdornmentInfo(ref AdornmentInfo info);
		void SendBarEvent(BarEvent barEvent, object objParam);

		void AddBar(IDockableBar bar, bool designMode);
		void RemoveBar(IDockableBar barImpl);
		void RemoveAll(bool disposing);

		Bitmap PaintToBitmap(Size size, PaintBar paintBar);
		void PaintToGraphics(IGraphicsEx gx, ref Rectangle r, PaintBar paintBar);
		void PaintToMetafile(Metafile mf, Size size);

		/// <summary>
		/// Paint runs in three steps: BeginPaint produces two LayoutFlag values, DoPaint takes
		/// layoutPaint and EndPaint takes layoutReset. Call them in that order and pass
		/// BeginPaint's outputs along.
		/// </summary>
		void BeginPaint(IGraphicsEx gx, ref Rectangle r, PaintBar paintBar, out LayoutFlag layoutPaint, out LayoutFlag layoutReset);
		void DoPaint(IGraphicsEx gx, ref Rectangle r, PaintBar paintBar, LayoutFlag layoutPaint);
		void EndPaint(IGraphicsEx gx, LayoutFlag layoutReset);

		IAdornment Border
		{ get; set; }

		IAdornment Background
		{ get; set; }

		bool FullBorder
		{ get; }

		IFrameAmbient Ambient
		{ get; }

		int IgnoreLayout
		{ get; set; }

		bool HasSize
		{ get; set; }

		Point Origin
		{ get; }

		Rectangle InsideRectangle
		{ get; }

		Rectangle OutsideRectangle
		{ get; set; }

		AreaMargins Margins
		{ get; }

		IEnumerable<IDockableBar> Bars
		{ get; }

		Title Title
		{ get; set; }
	}
}
