using System;

namespace ChartFX.WinForms.Internal 
{
	/// <summary>
	/// Supplies sample data shown at design time.
	/// </summary>
	public interface IGalleryDesign {

		/// <summary>
		/// Fills dataArray for pointCount points starting at pointIndex.
		/// </summary>
		void GetRandomData(double[] dataArray, Random random, int seriesCount, int pointIndex, int pointCount);

		//this and the reset virtual method are doing the same job.
		void SetRange(double min, double max);

		/// <summary>
		/// Cannot be greather than "MaxRandomSeries" 100;
		/// </summary>
		int DesiredSeries
		{ get; }
		/// <summary>
		/// Number of sample points the gallery would like.
		/// </summary>
		int DesiredPoints
		{ get; }
		string GetLabel(int pointIndex);
	}
}
