using System;

namespace ChartFX.WinForms
{
	/// <summary>
	/// Carries the rectangle (in pixels) the user dragged to zoom; a handler that sets Handled
	/// keeps the chart from zooming.
	/// </summary>
	public class UserZoomingEventArgs : EventArgs
	{
		private readonly int x1;
		private readonly int y1;
		private readonly int x2;
		private readonly int y2;
		private bool handled;

		public UserZoomingEventArgs(int x1, int y1, int x2, int y2)
		{
			this.x1 = x1;
			this.y1 = y1;
			this.x2 = x2;
			this.y2 = y2;
		}

		public int X1 { get { return x1; } }

		public int Y1 { get { return y1; } }

		public int X2 { get { return x2; } }

		public int Y2 { get { return y2; } }

		public bool Handled
		{
			get { return handled; }
			set { handled = value; }
		}
	}
}
