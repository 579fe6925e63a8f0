using System;

namespace ChartFX.WinForms
{
	/// <summary>
	/// Carries the text of a point label or of a value the user typed, with the point and axis it
	/// belongs to. A handler may replace Text or set Handled to refuse a user change.
	/// </summary>
	public class PointLabelEventArgs : EventArgs
	{
		private string text;
		private bool textChanged;
		private bool handled;
		private readonly int series;
		private readonly int point;
		private readonly Axis axis;

		public PointLabelEventArgs(string text, int series, int point, Axis axis)
		{
			this.text = text;
			this.series = series;
			this.point = point;
			this.axis = axis;
		}

		public string Text
		{
			get { return text; }
			set
			{
				text = value;
				textChanged = true;
			}
		}

		public bool TextChanged
		{
			get { return textChanged; }
		}

		public bool Handled
		{
			get { return handled; }
			set { handled = value; }
		}

		public int Series
		{
			get { return series; }
		}

		public int Point
		{
			get { return point; }
		}

		public Axis Axis
		{
			get { return axis; }
		}
	}
}
