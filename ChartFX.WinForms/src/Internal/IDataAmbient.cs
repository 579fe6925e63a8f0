using System;
using System.Windows.Forms;
using System.Drawing;

using ChartFX.WinForms.Adornments.Internal;
using SysaVo.WinForms.Data.Internal;

namespace ChartFX.WinForms.Internal 
{
	/// <summary>
	/// IDataAmbient is an interface that offers chart's lower level objects the ability to interact with all the other
	/// chart objects willing to cooreate.
	/// It's an extended version of IAmbient, adding data related management.
	/// </summary>
	public interface IDataAmbient : IAmbient 
	{

		/// <summary>
		/// Firing this means the current data object is changed, and to be prepared.
		/// </summary>
		/// <param name="data">IData instance, that has all the new data and information.</param>
		void DataChanged(IData data);

		/// <summary>
		/// Whenever the IData becomes at least one point or series smaller or larger than it was: fire's this.
		/// </summary>
		/// <param name="data">IData instance, that contains the new data size.</param>
		void DataSizeChanged(IData data);

		/// <summary>
		/// Adjusts the axes scale (min, max, division, increment).
		/// </summary>
		void AdjustAxesScale();

		/// <summary>
		/// Simulates a complete change from scratch. New scaling options are recalculated.
		/// </summary>
		void ResetAxesScale();

		/// <summary>
		/// Returns a list of series labels.
		/// </summary>
		/// <param name="data">IData instance from which the data is taken.</param>
		ILabelCollection GetSeriesLegend(IData data);

		/// <summary>
		/// Returns a list of X axis values.
		/// </summary>
		/// <param name="data">IData instance.</param>
		/// <param name="keys">Indicates whether it is a secondary axis of not, like X key labels,
		/// as opposed to regular labels.</param>
		ILabelCollection GetValuesLegend(IData data, bool keys);


		/// <summary>
		/// Invalidates (repaints) a point specified by the index.
		/// </summary>
		/// <param name="pointIndex">Point index to repaint</param>
		/// <param name="typeProp">Gallery type properties.</param>
		/// <param name="includeLegend">Indicates if the legend values has been changed.</param>
		/// <param name="extraDistance">Extra pixel distance</param>
		void InvalidatePoint(int pointIndex, GalleryProp typeProp, bool invalidatePrevious, bool includeLegend, int extraDistance);

		/// <summary>
		/// Scrolls left or right the plot area if the real-time mode is activated.
		/// </summary>
		/// <param name="increment">The added labels or points i.e. number of</param>
		void ScrollPlotArea(int increment, Boolean scrollLabels,  Boolean useStep);

		/// <summary>
		/// Sets the data of various matrix. (called basically by all but the LightWeight control because it has
		/// a low-level tight operation with VendorData object directly).
		/// </summary>
		/// <param name="data">Input container.</param>
		void SetData(DataValues data);
        /// <summary>
		/// Clears the current library data binding.
		/// </summary>
		void ClearBindings();

		/// <summary>
		/// Source used when the chart reads bound data.
		/// </summary>
		IDataProvider DataProvider { get;}
		/// <summary>
		/// Loads chart data from the given provider.
		/// </summary>
		void ReadFromDataProvider(IDataProvider dataProvider);

		/// <summary>
		/// Returns the source item bound to the given series and point.
		/// </summary>
		object GetDataItemByIndex(int seriesIndex, int pointIndex);
	}
}
