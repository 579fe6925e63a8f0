/*
 * Carries layout data for one adornment: working rectangles seeded from one input rectangle, with
 * FixDraw committing the current rectangle for drawing.
 */
using System.Drawing;
using ChartFX.WinForms.Adornments.Internal;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms.Internal
{
	public sealed class BarLayoutEventArgs : System.EventArgs
	{
		public IAdornment m_adornment = null;

		public IAdornmentHost m_host = null;
		public Rectangle m_rect;
		public Rectangle m_rectBack;
		public Rectangle m_rectFull;
		public Rectangle m_rectDraw;
		public IGraphicsEx Graphics;
		public Rectangle m_rectLastBar;
		public Rectangle m_rectLastBarClient;
		public bool m_bCalcDraw;
		public bool m_bFixDraw;
		public LayoutFlag m_flags;

		public BarLayoutEventArgs( IAdornment adornment, IAdornmentHost host,
			ref Rectangle r, IGraphicsEx gx
			, LayoutFlag flags
			)
		{
			m_adornment = adornment;
			m_host = host;
			m_rectDraw = r;
			m_rect = r;
			m_rectFull = r;
			Graphics = gx;
			// Starts true, so FixDraw runs the border recalculation unless a caller clears this
			// flag first.
			m_bFixDraw = true;
			m_bCalcDraw = true;
			m_flags = flags;
		}

		public void FixDraw()
		{
			// Copied before RecalcLayout runs, so m_rectDraw keeps the rectangle from before the
			// border pass while m_rect may change.
			m_rectDraw = m_rect;
			m_bCalcDraw = false;

			if ( m_bFixDraw )
			{
				if ( m_adornment != null )
				{
					// This is a local copy, so changes made to it are not kept.
					Rectangle rBack = m_rect;
					m_adornment.RecalcLayout( AdornmentItem.Border, ref m_rect, ref rBack,
						1 );
				}
			}
		}
	}
}
