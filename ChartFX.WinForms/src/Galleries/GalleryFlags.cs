/*
 * Gallery style bits; AllStyles (0x29) combines only Style1, Style4 and Style6.
 */
namespace ChartFX.WinForms.Galleries {
	internal enum GalleryFlags {
		Style1 = 0x01,
		Style2 = 0x02,
		Style3 = 0x04,
		Style4 = 0x08,
		Style5 = 0x10,
		Style6 = 0x20,
		AllStyles = 0x29
	}
}
