using System;
namespace ChartFX.WinForms.Internal {
	/// <summary>
	/// Backed by a byte, so at most eight distinct zone bits fit; None means no clipping.
	/// </summary>
	[Flags]
	public enum ClippingZones : byte	{
		None = 0, 
		Over = 1, 
		Under = 2, 
		Before = 4, 
		After = 8
	} 
}
