/*
 * Internal flag set; First through Nineteenth are consecutive single bits from 0x1 to 0x40000.
 */
namespace SysaVo.WinForms.Internal {
	using System;
	
	[
		Flags
	]
	internal enum RenderFlags {
		First = 0x00000001,
		Second = 0x00000002,
		Third = 0x00000004,
		Fourth = 0x00000008,
		Fifth = 0x0000010,
		Sixth = 0x0000020,
		Seventh = 0x0000040,
		Eighth = 0x0000080,
		Ninth = 0x0000100,
		Option10 = 0x0000200,
		Eleventh = 0x0000400,
		Twelfth = 0x0000800,
		Thirteenth = 0x0000000001000,
		Fourteenth = 0x00000002000,
		Fifteenth = 0x00000004000,
		Sixteenth = 0x00000008000,
		Seventeenth = 0x00000010000,
		Eighteenth = 0x00000020000,
		Nineteenth = 0x00000040000,
		/// <summary>
		/// Twentieth is 0x70000000, bits 28 to 30 together.
		/// </summary>
		Twentieth = 0x70000000
	}
}
