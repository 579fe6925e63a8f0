/*
 * Indexes the themed color slots of chart parts; IDisplayAmbient.GetElementColor takes one of
 * these. Values count up from 0, so NumElements equals the number of real slots (33) and can size
 * a color array.
 */
namespace ChartFX.WinForms.Internal {


	public enum ElementColor {

		Background,
		AlternateBackground,
		PlotArea2D, 
		Border,
		AxesAndGridlines,
		AxesAlternate,
		CustomGridLines,
		AxisSections,
		AxisLabels,
		PointLabels,
		MarkerBorder,
		TitlesFore,
		TitlesBack,
		LegendText,
		LegendBackground,
		DataBack,
		DataFore,
		DataBackAlternate,
		DataForeAlternate,
		DataTitlesBack,
		DataTitlesFore,
		DataGridlines,
		DataBackground,
		HighlightBorder,
		HighlightText,
		HighlightBackText,
		BorderLight,
		BorderVivid,
		TooltipForeground,
		TooltipBackground,
		ToolbarBackground,
		PlotArea3D,
		ScrollBar,
		NumElements // should be always last
	}
}
