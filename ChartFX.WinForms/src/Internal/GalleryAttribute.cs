/*
 * Keys for IGalleryType.GetAttr that name which gallery attribute is queried.
 */
namespace ChartFX.WinForms.Internal {





	public enum GalleryAttribute {

		DesignObject,
		Reset,
		GalleryBitmap,
		ToolTipFormat,
		GalleryName,
		Highlight,
		NumSeriesPaint,
		DesignString
	}
}
