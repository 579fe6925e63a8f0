/*
 * Identifies a point within a series, with equality based on the series and point numbers. The
 * inBetween flag takes no part in equality or hashing.
 */
using System;

namespace ChartFX.WinForms {
	/// <summary>
	/// Represents point index within series
	/// </summary>
	public sealed class SeriesPointIndex : IEquatable<SeriesPointIndex> {

		public enum InternalEnum {
			All,
		}

		/// <summary>
		/// Series index. Negative value means all series.
		/// </summary>
		public int series;

		public int point;

		public bool inBetween;

		public SeriesPointIndex(int series, int point) {
			this.series = series;
			this.point = point;
		}

		public override int GetHashCode() {
			// Combines both indexes: for example, series 1 and point 2 give 1 * 65535 + 2 = 65537.
			return series * 65535 + point;
		}

		public object SeriesInternal {
			get { return series < 0 ? (object)InternalEnum.All : (object)series; }
		}

		#region IEquatable<SeriesPointIndex> Members

		/// <summary>
		/// This is an explicit implementation, so it is reached only through the IEquatable
		/// interface, as generic collections use it.
		/// </summary>
		bool IEquatable<SeriesPointIndex>.Equals(SeriesPointIndex other) {
			if (other == null || other.series != series)
				return false;
			return other.point == point;
		}

		#endregion
	}
}
