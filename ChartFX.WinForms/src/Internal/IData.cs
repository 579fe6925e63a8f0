using System;
using System.Windows.Forms;
using System.Drawing;
using ChartFX.WinForms.Adornments.Internal;

namespace ChartFX.WinForms.Internal
{
	/// <summary>
	/// Y, X and YFrom are the three data matrices read by series and point index.
	/// </summary>
	public interface IData
	{
		/// <summary>
		/// The main data element.
		/// </summary>
		IDataElement Y{get;}
		
		/// <summary>
		/// Used used for a secondary data set. (Usually X data)
		/// </summary>
		IDataElement X{get;}
		
		/// <summary>
		/// The No. 2 data element. (YFrom)
		/// </summary>
		IDataElement YFrom{get;}
		
		
		/// <summary>
		/// Returns a named list of all the series.
		/// </summary>
		/// <returns>A collection of labels. (strings)</returns>
		ILabelCollection GetSeriesLegend();

		/// <summary>
		/// Returns a named list of all the points.
		/// </summary>
		/// <returns>A collection of labels. (strings)</returns>
		ILabelCollection GetValuesLegend(Boolean keys);

		/// <summary>
		/// Returns the series total and also splits it into its positive and negative parts.
		/// </summary>
		double GetSeriesTotal(int seriesIndex, out double totalPossitive, out double totalNegative);
		/// <summary>
		/// Same as GetSeriesTotal, but totals across one point index of every series.
		/// </summary>
		double GetPointTotal(int pointIndex, out double totalPossitive, out double totalNegative);
		/// <summary>
		/// Reports whether the value at this series and point is hidden.
		/// </summary>
		bool IsHidden(int seriesIndex, int pointIndex);
		
		/// <summary>
		/// Number of series in.
		/// </summary>
		Int32 Series
		{	
			// Setting Series resizes the data along the series dimension.
			get;
			set;
		}
					
		/// <summary>
		/// Number of points.
		/// </summary>
		Int32 Points
		{	
			// Setting Points resizes the data along the point dimension.
			get;
			set;
		}
		
		/// <summary>
		/// Current offset in the data container.
		/// </summary>
		Int32 RealTimeDataOffset{get;}
		
		/// <summary>
		/// Current label offset.
		/// </summary>
		Int32 RealTimeLabelOffset{get;}
		
		/// <summary>
		/// Current head position of the data container.
		/// </summary>
		Int32 RealTimeHeadPosition{get;}
		
		/// <summary>
		/// Gives the point index if data labels would wrap around.
		/// </summary>
		/// <param name="point">Point index.</param>
		/// <returns>An index between 0 and the number of points.</returns>
		Int32 GetPointIndex(int point);
		
		/// <summary>
		/// Point index of the data offset.
		/// </summary>
		/// <param name="offset">Offset in the data container.</param>
		/// <returns>A point index.</returns>
		Int32 GetPointIndexFromOffset(int offset);
		
		/// <summary>
		/// Returns the value of the index parameter
        /// </summary>
		/// <param name="point">The point offset index.</param>
		/// <returns>The value of the point index in the appropriate series.</returns>
		Int32 GetIndexFromPoint(int point);
		
		/// <summary>
		/// Indicates whether the hidden points of a serie must be interpolated
		/// </summary>
		bool InterpolateHidden 
		{ get; }

		/// <summary>
		/// Suspend all updates over the IData instance.
		/// </summary>
		void SuspendUpdate();

		/// <summary>
		/// Resume all updates over the IData instance.
		/// </summary>
		void ResumeUpdate();
	}	
}
