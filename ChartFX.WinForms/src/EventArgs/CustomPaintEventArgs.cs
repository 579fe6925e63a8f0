using System;
using System.Drawing;

namespace ChartFX.WinForms
{
	/// <summary>
	/// Handed to the pre-paint and post-paint handlers: the graphics being painted and the size of
	/// the chart area. A pre-paint handler that sets Handled takes over the painting.
	/// </summary>
	public class CustomPaintEventArgs : EventArgs
	{
		private readonly Graphics graphics;
		private readonly int width;
		private readonly int height;
		private bool handled;

		public CustomPaintEventArgs(Graphics graphics, int width, int height)
		{
			this.graphics = graphics;
			this.width = width;
			this.height = height;
		}

		public Graphics Graphics
		{
			get { return graphics; }
		}

		public int Width
		{
			get { return width; }
		}

		public int Height
		{
			get { return height; }
		}

		public bool Handled
		{
			get { return handled; }
			set { handled = value; }
		}
	}
}
