/*
 * Bit flags stored in an int; each member is a single bit between 0x40 and 0x4000, and no member
 * stands for zero.
 */
namespace ChartFX.WinForms.Internal
{
    using System;

	[
	Flags
    ]
    public enum ScaleFlags
    {
        Print=0x00000040,
        Floor=0x00000080,
        AutoLoaded=0x00000400,
      	PersLoading=0x00000800,
        IgnoreInvalDraw=0x00001000,
        InvalidGallery=0x00002000,
        Measured=0x00004000
    }
}
