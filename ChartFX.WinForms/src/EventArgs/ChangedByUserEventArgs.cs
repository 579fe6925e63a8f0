using System;

namespace ChartFX.WinForms
{
	/// <summary>
	/// Raised after the user changed a setting of the chart through its user interface.
	/// </summary>
	public class ChangedByUserEventArgs : EventArgs
	{
	}
}
