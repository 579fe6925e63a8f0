/*
 * Attribute option bits spread across the 32-bit range; None (0) means no option is set.
 */
using System;
namespace ChartFX.WinForms.Internal {

	 [Flags]
		public enum AttributesFlags {
			None = 0,
			UseBorderForLines = 0x00000001,
			Show3D = 0x00000100,
			Horizontal = 0x00000200,
			HideSeries = 0x00002000,
			EachBar = 0x00010000,
			Cluster = 0x00020000,
			InternalBorder = 0x02000000,
			NoBorders = 0x04000000
		}
}
