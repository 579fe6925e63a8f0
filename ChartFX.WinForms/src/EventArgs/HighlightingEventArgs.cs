using System;

namespace ChartFX.WinForms
{
	/// <summary>
	/// Carries the chart element (axis, axis section, grid line, point ...) being highlighted.
	/// </summary>
	public class HighlightingEventArgs : EventArgs
	{
		private readonly object item;
		private bool handled;

		public HighlightingEventArgs(object item)
		{
			this.item = item;
		}

		public object Item
		{
			get { return item; }
		}

		public bool Handled
		{
			get { return handled; }
			set { handled = value; }
		}
	}
}
