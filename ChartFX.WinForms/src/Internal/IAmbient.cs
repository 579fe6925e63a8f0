using System;
using System.Windows.Forms;
using System.Drawing;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms.Internal 
{
	using ChartFX.WinForms.Internal.Highlight;

	/// <summary>
	/// IAmbient is an interface that offers chart's lower level objects the ability to interact with all the other
	/// chart objects willing to cooreate.
	/// </summary>
	public interface IAmbient : IFrameAmbient, ILinkHost 
	{

		/// <summary>
		/// Indicates that design mode is activated.
		/// </summary>
		bool DesignMode{ get; }

		/// <summary>
		/// Gives the default color for each one of the series.
		/// </summary>
		/// <param name="index">The series to obtain its default color.</param>
		Color GetDefaultSeriesColor(int index);

		/// <summary>
		/// Gives the color of a certain offset paletted.
		/// </summary>
		/// <param name="index">The palettte offset.</param>
		Color GetPaletteColor(int index);

		/// <summary>
		/// Returns true, if extensions are active.
		/// </summary>
		bool HasExtensions{ get; }

		/// <summary>
		/// If false, chart does not have binding with a DataSource.
		/// </summary>
		bool HasDataSource{ get; }

		/// <summary>
		/// Returns an ICommand instance, to activate command from various places of Chart object.
		/// </summary>
		/// <param name="command">Command to search for.</param>
		ICommand GetCommand(CommandId command);

		/// <summary>
		/// Gives access to the highlight state of the chart.
		/// </summary>
		IHighlightManager HighlightManager{ get; }

		/// <summary>
		/// Returns the chart's ScaleInfo object.
		/// </summary>
		ScaleInfoBase ScaleInfo{	get; }

		/// <summary>
		/// Returns the chart's GlobalAttributes object.
		/// </summary>
		AttributesBase GlobalAttributes{ get; }
		/// <summary>
		/// Calculators that compute values across all series.
		/// </summary>
		AllSeriesCalculator Calculators{ get; }

		/// <summary>
		/// seriesIndex is a zero-based series position.
		/// </summary>
		bool IsSeriesVisible(int seriesIndex);
		bool IsSeriesStacked(int seriesIndex);
		/// <summary>
		/// Both axes come back through out parameters, so callers get them in one call.
		/// </summary>
		void GetSeriesAxes(int seriesIndex, out AxisX axisX, out AxisY axisY);

		/// <summary>
		/// One item collection per legend box.
		/// </summary>
		ILegendItemCollection[] LegendBoxItems{ get; }

		/// <summary>
		/// Removes a series attribute from the collection of Attributes.
		/// </summary>
		/// <param name="series">Series to be removed.</param>
		void RemoveSeriesAttributes(int series);

		/// <summary>
		/// Replaces an axis with another in attributes, links and new, the old gets pined back when replaced again.
		/// </summary>
		/// <param name="axisOld">Axis to replace.</param>
		/// <param name="axisNew">Axis to replace with.</param>
		void ReplaceAxis(Axis axisOld, Axis axisNew);

		/// <summary>
		/// Prepares the graphics object.
		/// </summary>
		void PrepareGraphics(IGraphicsEx gx);

		/// <summary>
		/// Globable repainting method.
		/// </summary>
		/// <param name="flags">Controls the WHAT aspect of things.</param>
		void Repaint(RepaintFlags flags);

		/// <summary>
		/// Sets focus to the chart's window.
		/// </summary>
		void SetFocus();

		/// <summary>
		/// Forces update of legend box.
		/// </summary>
		void ReloadLegendBox();

		/// <summary>
		/// Called when scaleInfo parameters changed to refit all objects to a new scale.
		/// </summary>
		/// <param name="gx">IGraphicsEx instance.</param>
		/// <param name="printing">True if printing, otherwise false.</param>
		/// <param name="rectFull">Whole bounding rectangle of chart.</param>
		void UpdateScaleInfo(IGraphicsEx gx, Boolean printing, Rectangle rectFull);
		/// <summary>
		/// Called when a new data field is added so dependent objects can react.
		/// </summary>
		void OnDataFieldAdded(SysaVo.WinForms.Data.DataField newField);

		/// <summary>
		/// Overlay items must be registered to take part and unregistered when no longer needed;
		/// calls should come in pairs.
		/// </summary>
		void RegisterOverlayItem(IOverlayItem item);
		void UnregisterOverlayItem(IOverlayItem item);
	}
}
