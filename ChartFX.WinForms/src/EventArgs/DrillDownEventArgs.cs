using System;

namespace ChartFX.WinForms
{
	/// <summary>
	/// Carries the data item a drill-down goes into (null when going up) and its direction; a
	/// handler that sets Handled takes over the drill-down.
	/// </summary>
	public class DrillDownEventArgs : EventArgs
	{
		private readonly object item;
		private readonly DrillDownDirection direction;
		private bool handled;

		public DrillDownEventArgs(object item, DrillDownDirection direction)
		{
			this.item = item;
			this.direction = direction;
		}

		public object Item
		{
			get { return item; }
		}

		public DrillDownDirection Direction
		{
			get { return direction; }
		}

		public bool Handled
		{
			get { return handled; }
			set { handled = value; }
		}
	}
}
