using System;
namespace ChartFX.WinForms.Internal {

	[Flags]
		public enum GalleryAttrFlag {

		/// <summary>
		/// Unused spans the whole low byte, so the meaningful flags start at 0x0100.
		/// </summary>
		None = 0,
		Unused   = 0x00FF,
		XData    = 0x0100, // use X axis links instead of data
		IniData  = 0x0200  // Horizontal gallery that uses unique horz axis

	}
}
