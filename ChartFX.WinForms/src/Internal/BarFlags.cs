/*
 * Bar option bits; the ten values 0x0001 through 0x0200 combine with bitwise OR and are tested
 * with AND.
 */
using System;

namespace ChartFX.WinForms.Internal 
{

	[Flags]
	public enum BarFlags 
	{

		//one bit = one flag
		PaintBackground			=	0x0001 ,
		AdornmentGrabber		=	0x0002 ,
		SupportTitles			=	0x0004 ,
		InteractiveOnly			=	0x0008 ,
		InternalLine			=	0x0010 ,
		Compact					=	0x0020 ,
		CompactPaint			=	0x0040 ,
		PlotAreaOnly			=	0x0080 ,
		Resizeable				=	0x0100 ,
		New						=	0x0200
	}

}
