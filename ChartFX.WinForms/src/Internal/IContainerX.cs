/*
 * Host services a chart container gives to bars and extensions: graphics and invalidation, fonts
 * and palettes, commands, license, frame, gallery objects, per-series and per-point attributes,
 * and coordinate conversion.
 */
using System;
using System.Drawing;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms.Internal {

	public interface IContainerX {

		IGraphicsEx CreateGraphics();
		void Invalidate(Rectangle r);

		object Window
		{ get; }

		Font DefaultFont();
		/// <summary>
		/// Converts in place between the int x/y pair and the double dx/dy pair against the given
		/// axes; the AttachOperation value picks the direction.
		/// </summary>
		bool SolveAttach(
			AttachOperation operation, 
			ref int x, 
			ref int y, 
			ref double dx,
			ref double dy, 
			AxisX axisX, 
			AxisY axisY
		);

		void AddBar(IDockableBar bar, bool known);
		SysaVo.WinForms.CommandCollection Commands
		{ get; }
		Color[] GetPaletteColors();
		ContainerFlags Flags
		{ get; }
		void RemoveBar(IDockableBar bar);
		void NavigateToHyperlink(ILink link, bool displayOnly);
			
		ILicense License
		{ get; }
			
		IFrame Frame
		{ get; }

		IGalleryType GetGalleryObj(Gallery nGallery);
		Rectangle PlotArea
		{ get; }

		AttributesBase GetAttributesBase(int series, int point, PointAttributes pointAttributes);
		string[] PaletteNames
		{ get; set; }

		bool ValidateSeriesGallery
		{ get; set; }

		string GetExtensionUIIdPrefix(IExtension extension);
	}
}
