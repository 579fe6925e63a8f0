using System.Collections.Generic;
using System.Diagnostics;

namespace ChartFX.WinForms
{
	/// <summary>
	/// One entry of the debugger view of a PointAttributesCollection: its key and attributes.
	/// </summary>
	[DebuggerDisplay("[{Key.series}, {Key.point}]")]
	internal sealed class PointAttributesDebugItem
	{
		public SeriesPointIndex Key;

		public PointAttributes Value;

		public PointAttributesDebugItem(Dictionary<SeriesPointIndex, PointAttributes> items, SeriesPointIndex key, PointAttributes value)
		{
			Key = key;
			Value = value;
		}
	}
}
