/*
 * Face bits for the IEngine3D solid-drawing calls; All ORs the six faces into 0x003F0000 and
 * leaves out the two option bits.
 */
using System;
namespace ChartFX.WinForms.Internal {
	[Flags]
	public enum Face {
		Front = 0x00010000,
		Back = 0x00020000,
		Right = 0x00040000,
		Left = 0x00080000,
		Top = 0x00100000,
		Bottom = 0x00200000,
		CurveInterpolationInvisible = 0x04000000,
		NoShadows = 0x08000000,//IEngine3D.BeginPaint/EndPaint
		All		  = Front | Back | Right | Left | Top | Bottom,
	}
}
