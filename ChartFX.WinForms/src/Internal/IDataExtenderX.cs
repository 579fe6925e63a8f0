using SysaVo.WinForms.Data.Internal;

namespace ChartFX.WinForms.Internal {
	/// <summary>
	/// Exposes the properties and current item of a bound data source.
	/// </summary>
	public interface IDataExtenderX	{


		/// <summary>
		/// Describes the fields available on the current item.
		/// </summary>
		ItemProperties GetItemProperties();

	    /// <summary>
	    /// Gets the current data item
	    /// </summary>
	    object GetDataItem();
	}
}
