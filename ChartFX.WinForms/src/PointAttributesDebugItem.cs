using System.Collections.Generic;
using System.Diagnostics;

namespace ChartFX.WinForms
{
	/// <summary>
	/// One entry of the debugger view of a PointAttributesCollection: its key and attributes.
	/// </summary>
	[DebuggerDisplay("[{Key.series}, {Key.point}]")]
	internal sealed class ag
	{
		public SeriesPointIndex Key;

		public PointAttributes Value;

		public ag(Dictionary<SeriesPointIndex, PointAttributes> items, SeriesPointIndex key, PointAttributes value)
		{
			Key = key;
			Value = value;
		}
	}
}
