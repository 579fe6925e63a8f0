using System.Drawing;

namespace ChartFX.WinForms.Internal
{
	/// <summary>
	/// How one y value of a logical item lies against the plot area: the zones it falls outside
	/// of and, for connected galleries, the points where the segment from the previous item
	/// crosses the border.
	/// </summary>
	internal sealed class ClippingInfo
	{
		public ClippingZones zones;

		public Point[] breaks;

		public bool IsClipped
		{
			get { return zones != ClippingZones.None; }
		}
	}
}
