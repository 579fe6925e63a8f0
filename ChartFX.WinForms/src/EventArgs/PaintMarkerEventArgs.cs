using System;

namespace ChartFX.WinForms
{
	/// <summary>
	/// Raised before and after a marker is painted.
	/// </summary>
	public class PaintMarkerEventArgs : EventArgs
	{
	}
}
