using System;
using System.Drawing;
using ChartFX.WinForms.Adornments.Internal;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms.Internal
{
	internal sealed partial class DockableFrame
	{
		/// <summary>
		/// Paints the whole frame (border, background, bars and client) into r of another surface
		/// (an image, a printer page): the bars are laid out for r, painted, and laid out again for
		/// the control afterwards.
		/// </summary>
		public void PaintToGraphics(IGraphicsEx gx, ref Rectangle r, PaintBar paintBar)
		{
			bool hadSize = ((IFrame)this).HasSize;
			((IFrame)this).HasSize = true;
			LayoutFlag layoutPaint, layoutReset;
			Rectangle rect = r;
			BeginPaint(gx, ref rect, paintBar, out layoutPaint, out layoutReset);
			DoPaint(gx, ref rect, paintBar, layoutPaint);
			((IFrame)this).HasSize = hadSize;
			if (hadSize)
				EndPaint(gx, layoutReset);
		}

		/// <summary>The frame's background adornment (IFrame.Background).</summary>
		public IAdornment Background
		{
			get { return ((IFrame)this).Background; }
			set { ((IFrame)this).Background = value; }
		}

		/// <summary>The frame's border adornment (IFrame.Border).</summary>
		public IAdornment Border
		{
			get { return ((IFrame)this).Border; }
			set { ((IFrame)this).Border = value; }
		}

		/// <summary>Where the client area starts (IFrame.Origin).</summary>
		public Point Origin
		{
			get { return ((IFrame)this).Origin; }
		}

		/// <summary>The docked bars (IFrame.Bars).</summary>
		public System.Collections.Generic.IEnumerable<IDockableBar> Bars
		{
			get { return ((IFrame)this).Bars; }
		}

		/// <summary>
		/// The title the border draws (frame Title): before the background is painted its
		/// "drawn by the border" marks are cleared; after the border is drawn a title the border
		/// did not draw again is let go.
		/// </summary>
		private void UpdateTitleMarks(bool beforePaint)
		{
			if (title == null)
				return;
			if (beforePaint)
			{
				title.Flags &= ~(DisplayFlags.Option2 | DisplayFlags.Option6);
			}
			else if ((title.Flags & (DisplayFlags.Option2 | DisplayFlags.Option6)) == 0)
			{
				title = null;
			}
		}
	}
}
