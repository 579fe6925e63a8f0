/*
 * Text drawing option bits; None is 0 and the other bits start at 0x0100.
 */
using System;
namespace ChartFX.WinForms.Internal {

	[Flags]
	public enum DrawTextStyles {

		None				= 0x0000,
		SingleLine			= 0x0100,
		NoClipping			= 0x0200,
		WordBreak			= 0x0400,
		RightAlignBug		= 0x0800	,
		RichText			= 0x1000	//richText
	}

}
