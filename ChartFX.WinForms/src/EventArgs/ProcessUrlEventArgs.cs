using System;

namespace ChartFX.WinForms
{
	/// <summary>
	/// Raised when a link of a chart element is followed; set Handled to follow it yourself.
	/// </summary>
	public class ProcessUrlEventArgs : EventArgs
	{
		private readonly string url;
		private bool handled;

		public ProcessUrlEventArgs(string url)
		{
			this.url = url;
		}

		public string Url
		{
			get { return url; }
		}

		public bool Handled
		{
			get { return handled; }
			set { handled = value; }
		}
	}
}
