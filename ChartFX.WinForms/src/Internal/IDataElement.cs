using System.Runtime.InteropServices;

namespace ChartFX.WinForms.Internal
{
	/// <summary>
	/// IDataElement is an interface that offers the caller ways of accessing Chart's native data container.
	/// </summary>
	[ComVisible(false)]
	public interface IDataElement
	{
		/// <summary>
		/// Returns a double value given a 2d point (series, point) specification.
		/// </summary>
		/// <param name="series">Series index.</param>
		/// <param name="point">Point index.</param>
		/// <returns>The obtained value or Core.NoValue, if the point falls outside.</returns>
		double this[int series, int point]
		{ get;set;}


		/// <summary>
		/// Returns a double value given a one dimensional point specification.
		/// </summary>
		/// <param name="point">Em.. point index.</param>
		/// <returns>The obtained value or Core.NoValue, if the point falls outside.</returns>
		double this[int point]
		{ get;set;}

		/// <summary>
		/// Deletes all the data.
		/// </summary>
		void Clear();

		/// <summary>
		/// Indicates whether any point or series has been loaded or added.
		/// </summary>
		bool HasData
		{
			// False until a point or series has been loaded or added.
			get;
		}

		/// <summary>
		/// If this is true, SamplingDlg will not trim unused portion of array
		/// </summary>
		bool Shared
		{ get; set; }

		/// <summary>
		/// If operations are made to this matrix that result in the change of value in another one,
		/// this event is called for such event, you need only assign a delegate, that receives two
		/// double's.
		/// </summary>
		CompactFormulaHandler CompactFormula
		{ get; set; }

		/// <summary>
		/// x index of the point &lt;= y of the series that has the lowest value.
		/// </summary>
		int GetMinIndex(int series);

		/// <summary>
		/// x index of the point &lt;= y of the series that has the highest value.
		/// </summary>
		int GetMaxIndex(int series);
	}
}
