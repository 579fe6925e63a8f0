namespace ChartFX.WinForms.Internal
{
	/// <summary>
	/// A gallery: an object that knows how to paint series of a chart type.
	/// </summary>
	public interface IGallery
	{
	}
}
