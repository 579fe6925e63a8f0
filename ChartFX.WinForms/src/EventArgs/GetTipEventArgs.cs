using System;

namespace ChartFX.WinForms
{
	/// <summary>
	/// Lets a handler change the text of a tooltip before it is shown.
	/// </summary>
	public class GetTipEventArgs : EventArgs
	{
		private readonly object source;
		private string text;

		public GetTipEventArgs(object source, string text)
		{
			this.source = source;
			this.text = text;
		}

		public object Source
		{
			get { return source; }
		}

		public string Text
		{
			get { return text; }
			set { text = value; }
		}
	}
}
