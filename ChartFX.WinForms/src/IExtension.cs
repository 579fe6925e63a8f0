namespace ChartFX.WinForms
{
	/// <summary>
	/// An object that extends the chart (a gallery type or another add-on) and is kept in its
	/// Extensions collection.
	/// </summary>
	public interface IExtension
	{
	}
}
