using System.Windows.Forms;
using ChartFX.WinForms;

namespace ChartFX.WinForms.Internal.UI
{
	/// <summary>
	/// The COLOUR AND STYLE Sub Control
	/// </summary>
	class SeriesColorAndStyleCtrl : MenuContainer<SeriesColorAndStyleOption>
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		public SeriesColorAndStyleCtrl ( )
		{
		}
	}
}
