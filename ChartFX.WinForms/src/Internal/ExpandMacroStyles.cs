/*
 * Macro expansion bits: Title and Url sit in the low nibble, and four encoding options start at
 * 0x0010.
 */
using System;
namespace ChartFX.WinForms.Internal {
	[Flags]
	public enum ExpandMacroStyles {
		None		= 0x0000  ,
		Title		= 0x0001  ,
		Url			= 0x0002	,
		EncodeNewLine = 0x0010,
		EncodeWhite = 0x0020,
		EncodeChar = 0x0040,
		EncodeTag = 0x0080
	}

}
