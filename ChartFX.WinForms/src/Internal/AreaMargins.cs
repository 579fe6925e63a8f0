/*
 * Holds four integer margins as a mutable value type and deflates a rectangle by them in place.
 */
using System.Drawing;

namespace ChartFX.WinForms.Internal
{
	public struct AreaMargins
	{
		int m_left, m_top, m_right, m_bottom;

		public AreaMargins( int left, int top, int right, int bottom )
		{
			m_left = left;
			m_top = top;
			m_right = right;
			m_bottom = bottom;
		}

		public int Left
		{
			get { return m_left; }
			set { m_left = value; }
		}

		public int Top
		{
			get { return m_top; }
			set { m_top = value; }
		}

		public int Right
		{
			get { return m_right; }
			set { m_right = value; }
		}

		public int Bottom
		{
			get { return m_bottom; }
			set { m_bottom = value; }
		}

		/// <summary>
		/// Shifts the origin by left/top and subtracts both opposite margins from the size. For
		/// example, {10,5,10,5} turns (0,0,100,50) into (10,5,80,40).
		/// </summary>
		public void Deflate( ref Rectangle r )
		{
			r.X += m_left;
			r.Y += m_top;
			r.Width -= (m_left + m_right);
			r.Height -= (m_top + m_bottom);
		}

		public override string ToString( )
		{
			return string.Format("{{{0},{1},{2},{3}}}", Left, Top, Right, Bottom);
		}
	}
}
