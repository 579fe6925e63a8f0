using System;
namespace ChartFX.WinForms.Internal {

	
	/// <summary>
	/// Backed by long because the flags pass 32 bits; NoCrossTab is already 0x80000000 and the two
	/// flags after it need 64 bits.
	/// </summary>
	[Flags]
	public enum GalleryProp : long {
		OneSeries = 1, // one series (pie)
		NeedPen = 2, // Requires a pen
		Connected = 4,
		MustCluster = 8,
		
		Stacked = 0x10,
		Horz = 0x20,
		
		Marker = 0x40, // has markers
		SideBySide = 0x80,
		
		NoDetect = 0x100,
		XY = 0x200,
		Centered = 0x400,
		
		Cylinder = 0x800,
		Axis = 0x1000,
		No3D = 0x2000,
		No3DView = 0x4000,
		
		MarkerAlternate = 0x8000,
		NoMulti = 0x10000,
		
		Percentage = 0x20000,
		
		UseIniValues = 0x40000,
		
		InfoString = 0x80000,
		NoValueClipping = 0x100000,
		AcumScale = 0x200000,
		ConnectedZAxis = 0x400000,
		NoCluster = 0x800000,
		
		ClipStraight = 0x1000000,
		
		ForcesZoom = 0x2000000,
		
		ForcePointLabel = 0x4000000,
		AcumSeries = 0x8000000,
		AlwaysHorz = 0x10000000,
		NoTransparency = 0x20000000,
		CustomLegend = 0x40000000,
		NoCrossTab = 0x80000000,
		
		// Global functionality
		ForceClippingRegion = 0x100000000, 	// if this type has a clipping region it should be set, 
		//   currently the RenderTarget with creation flag Clip3D does not solve this cases 
		
		HideMarkersOnChart = 0x200000000, //sign that this Gallery Object must hide the markers of the series in the plot area
		Multi = 0x400000000,
		MultiPane = 0x800000000,
		Radar = 0x1000000000,
	}
}
