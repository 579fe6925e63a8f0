/*
 * Extended data container: clearing, scale recalculation, random data on demand, size adjustment,
 * series reordering and shifting, and a compacted view with its unit.
 */
namespace ChartFX.WinForms.Internal
{
	public interface IDataEx : IData
	{
		void Clear();
		void RecalculateScale();

		bool RandomIfNeeded(bool forceNew);

		void AdjustSize(IDataElementEx dataArray, int seriesIndex, int pointIndex);
		void ScaleChanged();

		bool CommitChanges();

		bool Compacted
		{get;}

		DataUnit CompactedBy
		{get;}
		IDataEx CompactedData
		{get;}
		void ReorderSeries(int[] order);
		
		void ShiftData(int offset);
	}
}
