/*
 * Byte-sized bit flags naming the sides on which clipping applies; they combine.
 */
using System;
namespace ChartFX.WinForms.Internal {
	[Flags]
	public enum ClippingZones : byte	{
		None = 0, 
		Top = 1, 
		Bottom = 2, 
		Left = 4, 
		Right = 8
	} 
}
