using ChartFX.WinForms.Internal;

namespace ChartFX.WinForms.Galleries
{
	public sealed partial class Line
	{
		/// <summary>
		/// The y a 3D line plane has at the point: the value's y, or the base's y for the lower
		/// edge. A plane stays flat only while this does not change.
		/// </summary>
		private static int GetSegmentY(IEngine3D engine, LogicalItem[] values, int index, bool yFromValues)
		{
			return yFromValues ? values[index].yFromValuePixel : values[index].yValuePixel;
		}
	}
}
