using System;
namespace ChartFX.WinForms.Internal {

	[Flags]
	public enum Flag3D {
		/// <summary>
		/// Single bits meant to be combined; 0x00010 is skipped, so keep that bit unused unless it
		/// is given a meaning.
		/// </summary>
		None			= 0x00000,
		 InternalBorder		= 0x00001,
		 PaintSides		= 0x00002, // only makes sense with DrawCone or DrawPyramid
		 PieHole			= 0x00004, // only makes sense with DrawCone or DrawPyramid
		 Horizontal		= 0x00008,
		 NoShadow		= 0x00020
	}
}
