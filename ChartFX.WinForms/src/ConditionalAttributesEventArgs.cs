using System;

using ChartFX.WinForms;
using ChartFX.WinForms.Internal;

namespace ChartFX.WinForms
{
	/// <summary>
	/// Raised per data point; handlers set Attributes to choose attributes for that point.
	/// </summary>
	public sealed class ConditionalAttributesEventArgs: EventArgs
	{
		#region Fields

		private int m_series;
		private int m_point;
		private int m_attributes;
		#endregion Fields

		#region Internal constructor

		internal ConditionalAttributesEventArgs (int series, int point)
		{
			// -1 means no attributes have been chosen by the handler.
			this.Attributes = -1;
			this.Series     = series;
			this.Point      = point;
		}

		#endregion Internal constructor

		#region Public members

		/// <summary>
		/// Gets or sets the index of the series.
		/// </summary>
		/// <value>Index of the series.</value>
		public Int32 Series 
		{ 
			get
			{
				return this.m_series; 
			}
			set
			{
				this.m_series = value;
			}
		}

		/// <summary>
		/// Gets or sets the index of the point within the series.
		/// </summary>
		/// <value>Index of the point.</value>
		public Int32 Point 
		{
			get
			{
				return this.m_point;
			}
			set
			{
				this.m_point = value;
			}
		}

		public int Attributes
		{
			get
			{
				return this.m_attributes;
			}

			set
			{
				this.m_attributes = value;
			}
		}

		#endregion Public members
	}
}
