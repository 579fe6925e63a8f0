using System;
using System.Windows.Forms;

namespace ChartFX.WinForms
{
	/// <summary>
	/// Describes what lies under the mouse: the kind of element, the series and point, the object
	/// hit (Context) and the mouse button.
	/// </summary>
	public class HitTestEventArgs : EventArgs
	{
		private HitType hitType;
		private int series;
		private int point;
		private object context;
		private MouseButtons button;

		public HitTestEventArgs(HitType hitType, int series, int point, object context, MouseButtons button)
		{
			this.hitType = hitType;
			this.series = series;
			this.point = point;
			this.context = context;
			this.button = button;
		}

		public HitType HitType
		{
			get { return hitType; }
		}

		public int Series
		{
			get { return series; }
		}

		public int Point
		{
			get { return point; }
		}

		public object Context
		{
			get { return context; }
		}

		public MouseButtons Button
		{
			get { return button; }
		}
	}
}
