using System;

namespace ChartFX.WinForms
{
	/// <summary>
	/// Carries the axis an axis event (such as a user scroll) refers to.
	/// </summary>
	public class AxisEventArgs : EventArgs
	{
		private readonly Axis axis;

		public AxisEventArgs(Axis axis)
		{
			this.axis = axis;
		}

		public Axis Axis
		{
			get { return axis; }
		}
	}
}
