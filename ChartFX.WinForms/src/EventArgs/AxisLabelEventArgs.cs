using System;

namespace ChartFX.WinForms
{
	/// <summary>
	/// Lets a handler replace the text of an axis label; TextChanged tells whether it did.
	/// </summary>
	public class AxisLabelEventArgs : AxisEventArgs
	{
		private string text;
		private bool textChanged;

		public AxisLabelEventArgs(Axis axis, string text) : base(axis)
		{
			this.text = text;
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
	}
}
