/*
 * Internal flag set in which every member is a single power of two from 0x1 up to 0x10000000, so
 * members combine with OR without overlapping.
 */
namespace SysaVo.WinForms.Internal {
	using System;

	[
		Flags
	]
	internal enum GraphicsOptions {
		First = 0x00000001,
		Second = 0x00000002,
		Third = 0x00000004,
		Bit4 = 0x00000008,
		Fifth = 0x00000010,
		Sixth = 0x00000020,
		Seventh = 0x00000040,
		Eighth = 0x00000080,
		Ninth = 0x00000100,
		Tenth = 0x00000200,
		Eleventh = 0x00000400,
		Twelfth = 0x00000800,
		Thirteenth = 0x00001000,
		Fourteenth = 0x00002000,
		Fifteenth = 0x00004000,
		Sixteenth = 0x00008000,
		Seventeenth = 0x00010000,
		Eighteenth = 0x00020000,
		Nineteenth = 0x00040000,
		Twentieth = 0x00080000,
		TwentyFirst = 0x00100000,
		TwentySecond = 0x00200000,
		/// <summary>
		/// TwentyThird through TwentySeventh take bits 24 to 28.
		/// </summary>
		TwentyThird = 0x01000000,
		TwentyFourth = 0x02000000,
		TwentyFifth = 0x04000000,
		TwentySixth = 0x08000000,
		TwentySeventh = 0x10000000
	}
}
