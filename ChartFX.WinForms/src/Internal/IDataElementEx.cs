/*
 * A data element that can be resized and linked to an IDataEx.
 */
namespace ChartFX.WinForms.Internal
{
	public interface IDataElementEx : IDataElement
	{
		void SetSize(int seriesCount, int pointCount, bool allocHidden);
		IDataEx Data
		{get; set;}
	}
}
