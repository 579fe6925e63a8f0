using System.Drawing;

namespace ChartFX.WinForms.Internal
{
	/// <summary>
	/// One point of a series as the painter lays it out: its values, their pixel positions, the
	/// slot it takes and how it is clipped. A list of items ends with an item flagged
	/// ItemsEndMarker.
	/// </summary>
	public struct LogicalItem
	{
		public static readonly GetYPixelDelegate GetYValuePixelDelegate = delegate(ref LogicalItem item) { return item.yValuePixel; };

		public static readonly GetYPixelDelegate GetYFromValuePixelDelegate = delegate(ref LogicalItem item) { return item.yFromValuePixel; };

		public LogicalItemFlags flags;
		public int pointIndex;
		public double pointTotal;
		public double xValue;
		public double yValue;
		public double yFromValue;
		public int xValuePixel;
		public int yValuePixel;
		public int yFromValuePixel;
		public int zPixel;
		public int slotWidth;
		public int slotDepth;
		internal ClippingInfo[] clippingInfo;

		public bool IsEndMarker
		{
			get { return (flags & LogicalItemFlags.ItemsEndMarker) != 0; }
		}

		public bool IsHidden
		{
			get { return (flags & LogicalItemFlags.Hidden) != 0; }
		}

		public bool ForceBreak
		{
			get { return (flags & LogicalItemFlags.ForceBreak) != 0; }
		}

		/// <summary>
		/// Where the marker of the item goes: the middle of its slot at its y value (x and y
		/// exchanged for horizontal charts).
		/// </summary>
		public Point GetMarkerLocation(bool horizontal)
		{
			int x = xValuePixel + slotWidth / 2;
			return horizontal ? new Point(yValuePixel, x) : new Point(x, yValuePixel);
		}

		/// <summary>
		/// The clipping of the y or y-from value; an unclipped item gives an empty one.
		/// </summary>
		internal ClippingInfo GetClippingInfo(ClippingMember member)
		{
			if (clippingInfo == null)
				return new ClippingInfo();
			return clippingInfo[(int)member];
		}

		internal bool IsClipped(ClippingMember member)
		{
			return clippingInfo != null && clippingInfo[(int)member].IsClipped;
		}
	}
}
