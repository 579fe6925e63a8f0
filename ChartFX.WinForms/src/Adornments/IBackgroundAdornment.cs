namespace ChartFX.WinForms.Adornments
{
	/// <summary>
	/// An adornment that can be set as a background of the chart or of a pane.
	/// </summary>
	public interface IBackgroundAdornment
	{
	}
}
