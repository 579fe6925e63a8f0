using ChartFX.WinForms.Internal;

namespace ChartFX.WinForms
{
	/// <summary>
	/// The series and labels of the raw data while the chart plots transformed data (dual data):
	/// the raw series attributes and the legends of the raw series, points and keys.
	/// </summary>
	internal sealed class ChartGeometry
	{
		internal SeriesAttributesCollection Series;
		internal ILabelCollection SeriesLabels;
		internal ILabelCollection KeyLabels;
		internal ILabelCollection ValueLabels;
	}
}
