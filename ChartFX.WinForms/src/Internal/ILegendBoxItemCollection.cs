namespace ChartFX.WinForms.Internal
{
	/// <summary>
	/// A collection whose items show in the legend box; legend item attributes are kept per such
	/// collection.
	/// </summary>
	public interface ILegendBoxItemCollection
	{
	}
}
